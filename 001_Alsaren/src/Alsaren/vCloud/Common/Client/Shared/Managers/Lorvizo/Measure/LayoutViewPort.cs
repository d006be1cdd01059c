/*
 * Reads a viewport's edges and display mode from a configuration section. It matches the keys "l",
 * "r", "t", "b" and "format", ignores any other key, and leaves an edge at 0 when its key is
 * absent.
 */
using System.Collections.Generic;
using Alsaren.IUS.Common.Configuration;
using Alsaren.vCloud.Common.Vid2.Visuals;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo.Measure
{
    public class LayoutViewPort
    {
        public double Left { get; }

        public double Right { get; }

        public double Top { get; }

        public double Bottom { get; }

        public AlsarenDisplayMode DisplayMode { get; }

        public LayoutViewPort(ConfigSection section)
        {
            foreach (KeyValuePair<string, string> kvp in section.Items)
            {
                switch (kvp.Key)
                {
                    case "l":
                        // Invariant-culture parsing reads "12.5" the same way whatever the
                        // machine's locale is; text that is not a number throws.
                        Left = double.Parse(kvp.Value, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "r":
                        Right = double.Parse(kvp.Value, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "t":
                        Top = double.Parse(kvp.Value, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "b":
                        Bottom = double.Parse(kvp.Value, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "format":
                        // Enum.Parse is case-sensitive here and throws on a name that
                        // AlsarenDisplayMode does not define.
                        DisplayMode = (AlsarenDisplayMode)System.Enum.Parse(typeof (AlsarenDisplayMode), kvp.Value);
                        break;
                }

            }
        }
    }
}
