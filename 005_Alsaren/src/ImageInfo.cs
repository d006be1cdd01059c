/*
 * Holds a buffer of uint pixel values together with its pixel width and height, and Update sets
 * all three in one call.
 */
using Alsaren.Collections;

namespace Alsaren
{
    public class ImageInfo
    {
        public VList<uint> Buffer { get; set; }

        public int PixHeight { get; set; }

        public int PixWidth { get; set; }

        public void Update(VList<uint> buffer, int pixWidth, int pixHeight)
        {
            Buffer = buffer;
            PixHeight = pixHeight;
            PixWidth = pixWidth;
        }
    }
}
