/*
 * Tests whether a 3D point lies inside a model volume: each coordinate must lie strictly between
 * the NegPrecision constant and the last index plus Precision. The constructor sets the upper
 * limits from the model lengths, and ResetEdge replaces them.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;
using vCloud.Windows.Displayers.CarotidDisplayer.MathTools;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities
{
    public class ModelEdgeChecker
    {
        private readonly double _precision;
        private double _xEdge;
        private double _yEdge;
        private double _zEdge;
        private readonly double _negativeEdge;
        public ModelEdgeChecker(ModelSize modelSize)
        {
            _negativeEdge = MathToolsBasis.NegPrecision;
            _precision = MathToolsBasis.Precision;
            _xEdge = modelSize.ModelLengthX - 1 + _precision;
            _yEdge = modelSize.ModelLengthY - 1 + _precision;
            _zEdge = modelSize.ModelLengthZ - 1 + _precision;
        }
        public bool IsInModel(Vector3D point)
        {
            return point.X > _negativeEdge && point.X < _xEdge && point.Y > _negativeEdge && point.Y < _yEdge && point.Z > _negativeEdge && point.Z < _zEdge;
        }
        /// <summary>
        /// Takes last indices, not lengths: ResetEdge(9, 9, 9) matches a model whose lengths are
        /// 10.
        /// </summary>
        public void ResetEdge(int x, int y, int z)
        {
            _xEdge = x + _precision;
            _yEdge = y + _precision;
            _zEdge = z + _precision;
        }
    }
}
