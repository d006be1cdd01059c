/*
 * Holds one IMT tracing result per ROI column in three zero-filled native buffers: intima and wall
 * positions as 16-bit values and thickness as 32-bit floats. Intima, Wall and Thickness expose the
 * buffer start addresses for writing, and the typed accessors read the same memory back.
 * FormateValue turns the buffers into a DVector3D array, and Dispose frees all three buffers.
 */
using Alsaren.DataManager.Data;
using Alsaren.DataManager.Infrastructure;
using Alsaren.DataManager.Memory;
using Alsaren.DataManager.Utilities;
using Alsaren.Models.Base.Utilities;
using System;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Model
{
    /// <summary>
    /// IMT追踪结果.
    /// </summary>
    public class IMTTraceLine : IDisposable
    {
        private readonly int _roiWidth;
        private readonly int _viewPortHeight;
        private readonly NativeArray _intima;
        private readonly NativeArray _wall;
        private readonly NativeArray _thickness;
        private readonly ShortAccessor _intimaAccessor;
        private readonly ShortAccessor _wallAccessor;
        private readonly FloatAccessor _thicknessAccessor;
        public float ReliabilityRate;
        public int RoiWidth => _roiWidth;
        public IntPtr Intima => _intima.Start;
        public IntPtr Wall => _wall.Start;
        public IntPtr Thickness => _thickness.Start;

        /// <summary>
        /// Builds one column's entry: intima and wall are divided by the viewport height, thickness
        /// is passed through unchanged, and -1 is kept for any value marked missing; for example,
        /// intima 100 with height 400 gives 0.25.
        /// </summary>
        protected DVector3D this[int index]
        {
            get
            {
                var intimaValue = _intimaAccessor[index];
                var wallValue = _wallAccessor[index];
                var thicknessValue = _thicknessAccessor[index];

                double intima = -1;
                double wall = -1;
                double thickness = -1;

                if (intimaValue != -1)
                {
                    intima = Convert.ToDouble(intimaValue) / _viewPortHeight;
                }

                if (wallValue != -1)
                {
                    wall = Convert.ToDouble(wallValue) / _viewPortHeight;
                }

                // Thickness is a float, so the -1 marker is tested with a tolerance instead of
                // exact equality.
                if (!thicknessValue.AlmostEquals(-1f))
                {
                    thickness = Convert.ToDouble(thicknessValue); 
                }

                return new DVector3D(intima, wall, thickness);
            }
        }


        public IMTTraceLine(int roiWidth, int viewPortHeight)
        {
            _roiWidth = roiWidth;
            _viewPortHeight = viewPortHeight;
            // These are byte sizes: two bytes per column for the short buffers and four for the
            // float buffer, matching the roiWidth elements each accessor reads.
            _intima = new NativeArray(2 * _roiWidth);
            _wall = new NativeArray(2 * _roiWidth);
            _thickness = new NativeArray(4 * _roiWidth);

            _intimaAccessor = new ShortAccessor(_intima.Start, _roiWidth);
            _wallAccessor = new ShortAccessor(_wall.Start, _roiWidth);
            _thicknessAccessor = new FloatAccessor(_thickness.Start, _roiWidth);

            // Zero-filling means columns that are never written read back as 0, not as the -1
            // missing marker.
            NativeMemory.MemZero(_intima.Start, _intima.Length);
            NativeMemory.MemZero(_wall.Start, _wall.Length);
            NativeMemory.MemZero(_thickness.Start, _thickness.Length);
        }

        public void Dispose()
        {
            _intima.Dispose();
            _wall.Dispose();
            _thickness.Dispose();
        }

        public DVector3D[] FormateValue()
        {
            return OnFormateValue();
        }

        protected virtual DVector3D[] OnFormateValue()
        {
            // Two header entries come first, (1, 0, 0) and (RoiWidth, 0, ReliabilityRate), and
            // column i then lands at index i + 2, so a width of 3 yields five entries.
            DVector3D[] values = new DVector3D[RoiWidth + 2];
            values[0] = new DVector3D(1f, 0f, 0);
            values[1] = new DVector3D(RoiWidth, 0f, ReliabilityRate);
            for (int i = 0; i < RoiWidth; i++)
            {
                values[i + 2] = this[i];
            }
            return values;
        }
    }
}
