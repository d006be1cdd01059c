/*
 * Round-trips a B-line record through its byte form. The bytes from ToBytes must come out the same
 * after FromBytes, both directly and through the copy constructor.
 */
using System.Collections.Generic;
using Alsaren.DataTypes;
using Alsaren.Infrastructure.DataTypes;
using Xunit;

namespace Alsaren.Tests.Models
{
    public class LungDataTests
    {
        [Fact]
        public void BLinesReadFromBytesAreWrittenBackUnchanged()
        {
            // The three segments sit at different x values (10, 15 and 20), so mixing up Left,
            // Center and Right would change the bytes.
            var line = new BLine { Width = 3 };
            line.Left.StartPoint = new IntPoint(10, 20);
            line.Left.EndPoint = new IntPoint(10, 80);
            line.Center.StartPoint = new IntPoint(15, 20);
            line.Center.EndPoint = new IntPoint(15, 80);
            line.Right.StartPoint = new IntPoint(20, 20);
            line.Right.EndPoint = new IntPoint(20, 80);
            var data = new BLineDataInfo(new List<BLine> { line }) { Bounds = new IntRect(0, 0, 100, 100) };
            var bytes = data.ToBytes();

            var read = BLineDataInfo.FromBytes(bytes);

            Assert.Equal(bytes, read.ToBytes());
            Assert.Equal(bytes, new BLineDataInfo(read).ToBytes());
        }
    }
}
