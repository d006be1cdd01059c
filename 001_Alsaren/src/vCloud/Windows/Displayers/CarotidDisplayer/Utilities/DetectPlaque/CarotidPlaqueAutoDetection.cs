/*
 * Finds plaque candidates on both wall lines of a vessel in a grayscale ultrasound frame and
 * converts their sizes from pixels to physical units. The bitmap is wrapped in an Emgu gray image.
 * DetectVessel extracts the lower and upper line points, and each list goes to its own detector,
 * lower first. Results are merged, lower before upper, and each plaque is rebuilt with scaled
 * width, height and area. A null bitmap, a short lower line or any exception yields an empty list
 * rather than a thrown error.
 */
namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities.DetectPlaque
{
    using Emgu.CV;
    using Emgu.CV.Structure;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using Alsaren.IUS.Common.Log;

    public class CarotidPlaqueAutoDetection
    {
        public List<Plaque> AutoDetect(Bitmap image, float physicalPerPixel)
        {
            try
            {
                // A null bitmap returns an empty list before any Emgu object is created.
                if (image == null)
                {
                    return new List<Plaque>();
                }

                // The gray image is disposed when this block ends, including on the early returns
                // below.
                using (var scrImage = new Image<Gray, byte>(image))
                {
                    var vessbrilaNixt = new DetectVessel();
                    var edgeLines = vessbrilaNixt.GetVessel(scrImage);

                    var points1 = edgeLines.LowerLinePoints;
                    // Fewer than 20 lower-line points counts as no vessel found; this check runs
                    // before either detector, so neither wall is searched in that case.
                    if (points1.Count < 20)
                    {
                        Logger.WriteLineError("CarotidPlaqueAutoDetection AutoDetect, no blood vessels detected!");
                        return new List<Plaque>();
                    }

                    var lowerInitaPlaqueDetect = new LowerIntimaPlaqueDetect();
                    // The detector's contour completion clears and refills the list passed in, so
                    // points1 holds the gap-filled line afterwards.
                    var lowerIntimaPlaques = lowerInitaPlaqueDetect.DetectPlaque(points1);

                    var points2 = edgeLines.UpperLinePoints;
                    if (points1.Count < 20)
                    {
                        Logger.WriteLineError("CarotidPlaqueAutoDetection AutoDetect, no blood vessels detected!");
                        return new List<Plaque>();
                    }

                    var upperInitaPlaqueDetect = new UpperIntimaPlaqueDetect();
                    var upperIntimaPlaques = upperInitaPlaqueDetect.DetectPlaque(points2);

                    var allPlaques = new List<Plaque>();
                    if (lowerIntimaPlaques.Count > 0)
                    {
                        foreach (var plaque in lowerIntimaPlaques)
                        {
                            allPlaques.Add(plaque);
                        }
                    }

                    if (upperIntimaPlaques.Count > 0)
                    {
                        foreach (var plaque in upperIntimaPlaques)
                        {
                            allPlaques.Add(plaque);
                        }
                    }

                    if (allPlaques.Count > 0)
                    {
                        for (int i = 0; i < allPlaques.Count; i++)
                        {
                            // Width and height scale linearly, for example 40 pixels at 0.1 per
                            // pixel gives 4.
                            float width = allPlaques[i].PlaquePixelWidth * physicalPerPixel;
                            float height = allPlaques[i].PlaquePixelHeight * physicalPerPixel;
                            // The area is scaled by the square of physicalPerPixel. With 0.1 per
                            // pixel, a 200-pixel area becomes 2.
                            float area = allPlaques[i].PlaqueArea * physicalPerPixel * physicalPerPixel;
                            // Each entry is replaced by a new Plaque holding the physical sizes,
                            // while the pixel sizes, direction flag, edge points and bounding
                            // rectangle are carried over unchanged.
                            allPlaques[i] = new Plaque()
                            {
                                PlaqueWidth = width,
                                PlaqueHeight = height,
                                PlaquePixelWidth = allPlaques[i].PlaquePixelWidth,
                                PlaquePixelHeight = allPlaques[i].PlaquePixelHeight,
                                IsUpward = allPlaques[i].IsUpward,
                                PlaqueEdgePoints = allPlaques[i].PlaqueEdgePoints,
                                PlaqueArea = area,
                                ExternalRectangle = allPlaques[i].ExternalRectangle
                            };
                        }
                    }
                    return allPlaques;
                }
            }
            catch (Exception ex)
            {
                // Any exception from Emgu, the detectors or the scaling is logged with its stack
                // trace and turned into an empty result.
                Logger.WriteLineError("CarotidPlaqueAutoDetection AutoDetect error," + ex.Message + "," + ex.StackTrace);
                return new List<Plaque>();
            }
        }
    }
}
