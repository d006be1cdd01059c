using System;
using System.Runtime.InteropServices;
using Alsaren.DataManager.Render;
using Alsaren.DataManager.Utilities;
using Alsaren.Infrastructure.DataTypes;
using Xunit;

namespace Alsaren.Tests.Foundation
{
    public class ImageTransformerTests
    {
        private readonly ImageTransformer _transformer = new ImageTransformer();

        public ImageTransformerTests()
        {
            FoundationSetup.Run();
        }

        private static NativeArray Image(params byte[] pixels)
        {
            var array = new NativeArray(pixels.Length);
            Marshal.Copy(pixels, 0, array.Start, pixels.Length);
            return array;
        }

        private static byte[] Pixels(NativeArray array)
        {
            var pixels = new byte[array.Length];
            Marshal.Copy(array.Start, pixels, 0, pixels.Length);
            return pixels;
        }

        [Fact]
        public void ResizesByNearestNeighbour()
        {
            using (var src = Image(1, 2, 3, 4))
            using (var dst = new NativeArray(0))
            {
                _transformer.Resize(src, dst, new IntSize(2, 2), new IntSize(4, 4));
                Assert.Equal(new byte[] { 1, 1, 2, 2, 1, 1, 2, 2, 3, 3, 4, 4, 3, 3, 4, 4 }, Pixels(dst));

                _transformer.Resize(src, dst, new IntSize(2, 2), new IntSize(1, 1));
                Assert.Equal(new byte[] { 1 }, Pixels(dst));
            }
        }

        [Fact]
        public void CropsARegionOfTwoBytePixels()
        {
            // 3 x 2 pixels of two bytes each.
            using (var src = Image(1, 10, 2, 20, 3, 30, 4, 40, 5, 50, 6, 60))
            using (var dst = new NativeArray(0))
            {
                _transformer.Crop(src, dst, new IntSize(3, 2), new IntRect(1, 0, 3, 2), 2);
                Assert.Equal(new byte[] { 2, 20, 3, 30, 5, 50, 6, 60 }, Pixels(dst));
            }
        }

        [Fact]
        public void FlipsVerticallyAndLaterally()
        {
            using (var src = Image(1, 2, 3, 4, 5, 6))
            using (var dst = new NativeArray(0))
            {
                var size = new IntSize(3, 2);
                _transformer.Reverse(src, dst, size, true, false);
                Assert.Equal(new byte[] { 4, 5, 6, 1, 2, 3 }, Pixels(dst));

                _transformer.Reverse(src, dst, size, false, true);
                Assert.Equal(new byte[] { 3, 2, 1, 6, 5, 4 }, Pixels(dst));

                _transformer.Reverse(src, dst, size, new IntRect(1, 0, 3, 2), true, true);
                Assert.Equal(new byte[] { 6, 5, 3, 2 }, Pixels(dst));
            }
        }

        [Fact]
        public void RefusesRegionsOutsideTheImageAndUnknownInterpolation()
        {
            using (var src = Image(1, 2, 3, 4))
            using (var dst = new NativeArray(0))
            {
                var size = new IntSize(2, 2);
                Assert.Throws<ArgumentException>(() => _transformer.Crop(src, dst, size, new IntRect(1, 0, 3, 2)));
                Assert.Throws<ArgumentException>(() => _transformer.Reverse(src, dst, size, new IntRect(0, 0, 0, 2), true, false));
                Assert.Throws<ArgumentOutOfRangeException>(() => _transformer.Resize(src, dst, size, new IntSize(3, 3), (InterpolationEnum)1));
            }
        }
    }
}
