/*
 * Holds named sets of x and y control-point arrays together with a Name and a Section string.
 * MapParamInfo keeps one pair of arrays, and TintMapParamInfo keeps three pairs, one each for the
 * R, G and B channels. The constructors create every array with 17 elements. The Update methods
 * copy values into those existing arrays in place rather than replacing them, so references handed
 * out earlier see the new values.
 */
namespace Alsaren
{
    public class MapParamInfo
    {
        public double[] GMapSplineCtrlPtX { get; set; }
        public double[] GMapSplineCtrlPtY { get; set; }

        public string Name { get; set; }

        public string Section { get; set; }

        public MapParamInfo()
        {
            GMapSplineCtrlPtX = new double[17];
            GMapSplineCtrlPtY = new double[17];
        }

        /// <summary>
        /// Copies x.Length pairs starting at index 0. With fewer than 17 entries, the remaining
        /// slots keep their old values. With more than 17 entries it throws
        /// IndexOutOfRangeException, and y must hold at least as many entries as x.
        /// </summary>
        public void Update(double[] x, double[] y)
        {
            for (var k = 0; k < x.Length; k++)
            {
                GMapSplineCtrlPtX[k] = x[k];
                GMapSplineCtrlPtY[k] = y[k];
            }
        }
    }

    public class TintMapParamInfo
    {
        public string Name { get; set; }

        public string Section { get; set; }

        /// <summary>
        ///     R图,x数组, Color.R=x gs=1
        /// </summary>
        public double[] R_MapSplineCtrlPtX { get; set; }

        /// <summary>
        ///     R图,y数组, Color.R=y gs =1
        /// </summary>
        public double[] R_MapSplineCtrlPtY { get; set; }

        /// <summary>
        ///     G图,x数组,color.G=x gs =2
        /// </summary>
        public double[] G_MapSplineCtrlPtX { get; set; }

        /// <summary>
        ///     G图,y数组,color.G=y gs=2
        /// </summary>
        public double[] G_MapSplineCtrlPtY { get; set; }

        /// <summary>
        ///     B图,x数组 color.B=x gs =3
        /// </summary>
        public double[] B_MapSplineCtrlPtX { get; set; }

        /// <summary>
        ///     B图,y数组 color.B= y  gs=3
        /// </summary>
        public double[] B_MapSplineCtrlPtY { get; set; }

        public TintMapParamInfo()
        {
            R_MapSplineCtrlPtX = new double[17];
            R_MapSplineCtrlPtY = new double[17];
            G_MapSplineCtrlPtX = new double[17];
            G_MapSplineCtrlPtY = new double[17];
            B_MapSplineCtrlPtX = new double[17];
            B_MapSplineCtrlPtY = new double[17];
        }

        /// <summary>
        /// The loop length comes from rx alone, so all six inputs must hold at least rx.Length
        /// entries, and the 17-element targets cap that length.
        /// </summary>
        public void Update(double[] rx, double[] ry, double[] gx, double[] gy, double[] bx, double[] by)
        {
            for (var k = 0; k < rx.Length; k++)
            {
                R_MapSplineCtrlPtX[k] = rx[k];
                R_MapSplineCtrlPtY[k] = ry[k];

                G_MapSplineCtrlPtX[k] = gx[k];
                G_MapSplineCtrlPtY[k] = gy[k];

                B_MapSplineCtrlPtX[k] = bx[k];
                B_MapSplineCtrlPtY[k] = by[k];
            }
        }

        /// <summary>
        /// UpdateB, UpdateG and UpdateR each change one channel's pair of arrays and leave the
        /// other two channels as they are.
        /// </summary>
        public void UpdateB(double[] x, double[] y)
        {
            for (var k = 0; k < x.Length; k++)
            {
                B_MapSplineCtrlPtX[k] = x[k];
                B_MapSplineCtrlPtY[k] = y[k];
            }
        }

        public void UpdateG(double[] x, double[] y)
        {
            for (var k = 0; k < x.Length; k++)
            {
                G_MapSplineCtrlPtX[k] = x[k];
                G_MapSplineCtrlPtY[k] = y[k];
            }
        }

        public void UpdateR(double[] x, double[] y)
        {
            for (var k = 0; k < x.Length; k++)
            {
                R_MapSplineCtrlPtX[k] = x[k];
                R_MapSplineCtrlPtY[k] = y[k];
            }
        }
    }
}
