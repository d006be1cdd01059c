/*
 * Checks the command lines built for the push program and the player program, and how frames are
 * read back from a pipe stream. The pipe is a MemoryStream filled with int headers followed by
 * payload bytes. The push side reads width, height and length records. The player side reads
 * status, width, height and length records, raising StatusChanged and FrameReceived as it goes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using vCloud.Windows.Player;
using vCloud.Windows.Utilities;
using Xunit;

namespace vCloud.Windows.Tests.Core
{
    // The push program (PushApp) and the player program (miviVel.WindowsPlayer) write their frames
    // to the client's pipe; the client reads them back as they were written.
    public class LiveProgramsTests
    {
        /// <summary>
        /// Each int becomes 4 bytes from BitConverter, in host byte order, which is the same order
        /// the reader decodes.
        /// </summary>
        private static void Write(Stream stream, params int[] values)
        {
            foreach (var value in values)
            {
                stream.Write(BitConverter.GetBytes(value), 0, 4);
            }
        }

        [Fact]
        public void PushedFramesComeBackForThePreviewUntilThePipeEnds()
        {
            var configuration = new CameraPushConfiguration("usb#cam", new DeviceResolution(30, 720, 1280));
            var arguments = PushAppProcess.GetArguments(configuration, "rtmp://127.0.0.1/live/a");
            Assert.Equal("rtmp://127.0.0.1/live/a /p:m=Camera /p:vr=30;720;1280 /p:adp=\"\" /p:pid=" + configuration.Pid
                         + " /p:pinename=" + configuration.PineName + " /p:vdp=\"usb#cam\"", arguments);

            var pipe = new MemoryStream();
            // Header for a 2x1 frame of 8 bytes, since 2 × 1 × 4 bytes per pixel is 8.
            Write(pipe, 2, 1, 8);
            pipe.Write(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, 0, 8);
            // This header announces 4 bytes, but only 2 follow.
            Write(pipe, 1, 1, 4);
            pipe.Write(new byte[] { 9, 9 }, 0, 2); // the program ended mid-frame
            // Rewind, so that reading starts at the first header.
            pipe.Position = 0;

            var frame = PushAppProcess.ReadFrame(pipe);
            Assert.Equal(new[] { 2, 1 }, new[] { frame.Width, frame.Height });
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, frame.Data);
            // A frame whose data ends early gives null, not a partial frame.
            Assert.Null(PushAppProcess.ReadFrame(pipe));
        }

        [Fact]
        public void PlayerStatusesAndFramesReachTheLiveView()
        {
            Assert.Equal("/p:pid=7 /p:url=rtmp://127.0.0.1/live/b /p:pipename=p1",
                WindowsPlayerProcess.GetArguments(7, "rtmp://127.0.0.1/live/b", "p1"));

            var player = new WindowsPlayerProcess("rtmp://127.0.0.1/live/b");
            var statuses = new List<PlayerStatus>();
            var frames = new List<VideoFrameData>();
            player.StatusChanged += (s, e) => statuses.Add(player.Status);
            player.FrameReceived += (s, e) => frames.Add(e);

            var pipe = new MemoryStream();
            // Each player record is four ints: status, width, height and data length. A length of
            // 0 means no frame bytes follow.
            Write(pipe, (int)PlayerStatus.Prepared, 0, 0, 0);
            Write(pipe, (int)PlayerStatus.VideoRenderingStart, 0, 0, 0);
            // The status repeats, this time with a 1x1 frame of 4 bytes.
            Write(pipe, (int)PlayerStatus.VideoRenderingStart, 1, 1, 4);
            pipe.Write(new byte[] { 4, 3, 2, 1 }, 0, 4);
            pipe.Position = 0;
            player.ReadFrames(pipe);

            // The repeated VideoRenderingStart is expected to add no second status entry. Only the
            // record with data produces a frame.
            Assert.Equal(new[] { PlayerStatus.Prepared, PlayerStatus.VideoRenderingStart }, statuses.ToArray());
            Assert.Single(frames);
            Assert.Equal(new byte[] { 4, 3, 2, 1 }, frames[0].Data);
        }
    }
}
