/*
 * Base frame carrying a frame type, index and timestamp, with a process-wide CineWrap setting read
 * lazily from configuration.
 */
using System;

using Alsaren.DataTypes;
using Alsaren.Infrastructure;

namespace Alsaren.Models.Base.Visuals
{
    public class FrameBase : IFrame
    {
        public FrameType FrameType { get; protected set; }

        public int Index { get; protected set; }

        public double Timestamp { get; protected set; }

        public static bool CineWrap
        {
            get
            {
                // Read once on first access and then cached, so later changes to the setting are
                // not seen; the default is false.
                if (!_cineWrap.HasValue)
                {
                    _cineWrap = Convert.ToBoolean(ResourceManager.AppSettings("Cineloop", "CineWrap",
                                                                              "false"));
                }

                return _cineWrap.Value;
            }
        }

        private static bool? _cineWrap;

        public FrameBase(FrameType frameType)
        {
            FrameType = frameType;
        }

        public FrameBase(FrameType frameType, int index, double timestamp)
        {
            FrameType = frameType;
            Index = index;
            Timestamp = timestamp;
        }

        public virtual void Update()
        {

        }

        /// <summary>
        /// Returns a plain FrameBase, so a subclass that does not override this loses its own type
        /// and data in the copy.
        /// </summary>
        public virtual IFrame Clone()
        {
            return new FrameBase(FrameType, Index, Timestamp);
        }
    }
}
