/*
 * Builds the small marker shapes drawn at measurement points. The abstract Calliper turns a centre
 * point and a pixel size into a WPF Geometry, and the static Callipers class holds one shared
 * instance of each shape plus a parser from shape name to instance. Callers use
 * CreateCalliperView, which forwards to the overridable OnCreateCalliperView. Each call builds a
 * new Geometry, while the Calliper instances themselves hold no state and are reused.
 */
using System.Windows;
using System.Windows.Media;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public abstract class Calliper
    {
        /// <summary>
        /// Non-virtual entry point; shapes customise only OnCreateCalliperView, so every caller
        /// goes through this one method.
        /// </summary>
        public Geometry CreateCalliperView(Point point, int size)
        {
            return OnCreateCalliperView(point, size);
        }

        /// <summary>
        /// The base implementation draws nothing and returns null; each shape in Callipers
        /// overrides it.
        /// </summary>
        protected virtual Geometry OnCreateCalliperView(Point point, int size)
        {
            return null;
        }
    }

    public static class Callipers
    {
        /// <summary>
        /// Shared read-only instances; ParseCalliper returns these same objects, so a Calliper can
        /// be compared against them by reference.
        /// </summary>
        public static readonly Calliper None = new CalliperNone();
        public static readonly Calliper Cross = new CalliperCross();
        public static readonly Calliper XCross = new CalliperXCross();
        public static readonly Calliper IBeam = new CalliperIBeam();
        public static readonly Calliper HoriIBeam = new CalliperHoriIBeam();
        public static readonly Calliper StarEight = new CalliperStarEight();
        public static readonly Calliper StarSix = new CalliperStarSix();

        /// <summary>
        /// Matching is exact and case-sensitive. A null or unknown value matches no case and
        /// returns defaultCalliper, so "cross" gives defaultCalliper while "Cross" gives Cross.
        /// </summary>
        public static Calliper ParseCalliper(string value, Calliper defaultCalliper)
        {
            var result = defaultCalliper;
            switch (value)
            {
                case "Cross":
                    result = Cross;
                    break;
                case "XCross":
                    result = XCross;
                    break;
                case "IBeam":
                    result = IBeam;
                    break;
                case "HoriIBeam":
                    result = HoriIBeam;
                    break;
                case "StarEight":
                    result = StarEight;
                    break;
                case "StarSix":
                    result = StarSix;
                    break;
                case "None":
                    result = None;
                    break;
            }

            return result;
        }

        private class CalliperNone : Calliper
        {
            protected override Geometry OnCreateCalliperView(Point point, int size)
            {
                // Returns an empty PathGeometry rather than null, so callers still get a geometry,
                // one that draws nothing.
                return new PathGeometry();
            }
        }

        private class CalliperCross : Calliper
        {
            protected override Geometry OnCreateCalliperView(Point point, int size)
            {
                // Arms reach three quarters of size from the centre, truncated to an int. Size 16
                // gives tmp 12, so each line spans 24 pixels, wider than size itself; size 15
                // gives (int)11.25 = 11.
                var tmp = (int)(size * 0.75);
                var geometry = new PathGeometry();
                geometry.AddGeometry(new LineGeometry(new Point(point.X, point.Y - tmp)
                                                 , new Point(point.X, point.Y + tmp)));
                geometry.AddGeometry(new LineGeometry(new Point(point.X - tmp, point.Y)
                                                          , new Point(point.X + tmp, point.Y)));
                return geometry;
            }
        }

        private class CalliperXCross : Calliper
        {
            protected override Geometry OnCreateCalliperView(Point point, int size)
            {
                // Integer division: size 16 gives 8, so the diagonals run from (X-8, Y-8) to (X+8,
                // Y+8); an odd size 15 gives 7, losing the half pixel.
                var tmp = size / 2;
                var geometry = new PathGeometry();
                geometry.AddGeometry(new LineGeometry(new Point(point.X - tmp, point.Y - tmp)
                                                 , new Point(point.X + tmp, point.Y + tmp)));
                geometry.AddGeometry(new LineGeometry(new Point(point.X + tmp, point.Y - tmp)
                                                          , new Point(point.X - tmp, point.Y + tmp)));
                return geometry;
            }
        }

        private class CalliperIBeam: Calliper
        {
            protected override Geometry OnCreateCalliperView(Point point, int size)
            {
                // Draws one vertical line of length 2*(size/2); for size 16 it runs from Y-8 to
                // Y+8. CalliperHoriIBeam below is the horizontal counterpart.
                var tmp = size/2;
                return new LineGeometry(new Point(point.X, point.Y - tmp),
                                  new Point(point.X, point.Y + tmp));
            }
        }

        private class CalliperHoriIBeam : Calliper
        {
            protected override Geometry OnCreateCalliperView(Point point, int size)
            {
                var tmp = size / 2;
                return new LineGeometry(new Point(point.X - tmp, point.Y),
                                  new Point(point.X + tmp, point.Y));
            }
        }

        private class CalliperStarEight : Calliper
        {
            protected override Geometry OnCreateCalliperView(Point point, int size)
            {
                // The straight arms use the integer half-size and the diagonals reach 0.75 of it
                // on each axis: size 16 gives tmp 8 and dtmp 6, so the diagonals end at (X±6,
                // Y±6).
                var tmp = size / 2;
                var dtmp = (float)(tmp * 0.75);
                var geometry = new PathGeometry();
                geometry.AddGeometry(new LineGeometry(new Point(point.X, point.Y - tmp)
                                                 , new Point(point.X, point.Y + tmp)));
                geometry.AddGeometry(new LineGeometry(new Point(point.X - tmp, point.Y)
                                                          , new Point(point.X + tmp, point.Y)));
                geometry.AddGeometry(new LineGeometry(new Point(point.X - dtmp, point.Y - dtmp)
                                                         , new Point(point.X + dtmp, point.Y + dtmp)));
                geometry.AddGeometry(new LineGeometry(new Point(point.X + dtmp, point.Y - dtmp)
                                                          , new Point(point.X - dtmp, point.Y + dtmp)));
                return geometry;
            }
        }

        private class CalliperStarSix: Calliper
        {
            protected override Geometry OnCreateCalliperView(Point point, int size)
            {
                // Float division keeps the half pixel for odd sizes: size 15 gives dhalf 7.5 and
                // cos30 5.0, and size 16 gives 8 and about 5.33.
                var dhalf = size/2f;
                var cos30 = size/3f;

                var geometry = new PathGeometry();
                geometry.AddGeometry(new LineGeometry(new Point(point.X - dhalf, point.Y)
                                                  , new Point(point.X + dhalf, point.Y)));
                // Two slanted lines cross the horizontal one at the centre, giving six arm ends;
                // for size 16 one runs from (X-5.33, Y-8) to (X+5.33, Y+8).
                geometry.AddGeometry(new LineGeometry(new Point(point.X - cos30, point.Y - dhalf)
                                                         , new Point(point.X + cos30, point.Y + dhalf)));
                geometry.AddGeometry(new LineGeometry(new Point(point.X + cos30, point.Y - dhalf)
                                                          , new Point(point.X - cos30, point.Y + dhalf)));

                return geometry;
            }
        }
    }
}
