/*
 * An immutable record of a viewport's type, integer bounds, centimetres per pixel and index, all
 * set once in the constructor.
 */
using System;
using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.Infrastructure.Interfaces 
{
    public class D3ViewPort {
        public D3ViewPort(ViewPortType type, IntRect bound, float cmPerPixel, int index) {
            Type = type;
            Bound = bound;
            CmPerPixel = cmPerPixel;
            Index = index;
        }

        public ViewPortType Type { get; }
        public IntRect Bound { get; }
        public float CmPerPixel { get; }
        public int Index { get; }
    }
}
