using System;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.RemoteDiagnosis;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The live picture window's local-mode recording (RealTimeVideoWindow over LocalModeRecordingManager).
    /// </summary>
    public class LocalModeRecordingTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "cviewsB-" + Guid.NewGuid().ToString("N"));

        public LocalModeRecordingTests()
        {
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<IPlatformManager>(new Platform(_folder).GetTransparentProxy() as IPlatformManager);
        }

        public void Dispose()
        {
            AppManager.Instance.Clear();
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        [Fact]
        public void OnlyFramesBetweenStartAndStopAreKeptAndTheEndIsReported()
        {
            var recording = LocalModeRecordingManager.Instance;
            var ended = 0;
            EventHandler<bool> onEnd = (s, kept) => ended++;
            recording.OnEndRecord += onEnd;
            try
            {
                recording.AddImage(1, 1, new byte[4]);
                recording.StartRecord();
                Assert.True(recording.IsRecording);
                recording.AddImage(2, 1, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
                recording.StopRecord();
                recording.AddImage(1, 1, new byte[4]);
                recording.StopRecord();

                Assert.False(recording.IsRecording);
                Assert.Equal(1, ended);
                var file = Assert.Single(Directory.GetFiles(Path.Combine(_folder, "LocalModeRecords")));
                using (var reader = new BinaryReader(File.OpenRead(file)))
                {
                    Assert.Equal(2, reader.ReadInt32());
                    Assert.Equal(1, reader.ReadInt32());
                    Assert.Equal(8, reader.ReadInt32());
                    Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, reader.ReadBytes(8));
                    Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
                }
            }
            finally
            {
                recording.OnEndRecord -= onEnd;
            }
        }

        /// <summary>
        /// The platform manager: its account folder, every other member the type's default.
        /// </summary>
        private sealed class Platform : RealProxy
        {
            private readonly string _folder;

            public Platform(string folder) : base(typeof(IPlatformManager))
            {
                _folder = folder;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var type = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
                var result = call.MethodName == "get_AccountIdFolder" ? _folder
                    : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
