/*
 * Carries the map matrix, rotated image size, angle and 180-degree flag between rotation steps.
 * The one-argument constructor zeroes the rest and serves as the failure value.
 */
using Emgu.CV;
using System.Drawing;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities
{
    public struct RotateParameter
    {
        public Matrix<double> MapMatrix;
        public Size ImageRotatedSize;
        public double Angle;
        public bool Add180;
        public RotateParameter(Matrix<double> mapMatrix)
        {
            MapMatrix = mapMatrix;
            ImageRotatedSize = new Size(0, 0);
            Angle = 0;
            Add180 = false;
        }
    }
}
