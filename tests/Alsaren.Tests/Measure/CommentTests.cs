using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Modules.CommentModule;
using Alsaren.Modules.SequenceModule;
using Alsaren.Tests.Models;
using Alsaren.Tests.SystemServices;
using Xunit;

namespace Alsaren.Tests.Measure
{
    /// <summary>
    /// An application's preset comments, saved per language under the user folder
    /// (&lt;UserDefined&gt;\Comments\&lt;Language&gt;), which is made at the first save.
    /// </summary>
    [Collection("Foundation statics")]
    public class CommentTests
    {
        [Fact]
        public void PresetCommentsAreSavedAndReadBackAtTheNextStart()
        {
            using (var settings = new ModelSettings().Set("PathManager", "UserdefinedFolder", "Userdefined"))
            using (new ShippedSettings(settings))
            {
                settings.Services.RegisterService(typeof(IProbeManager), new InterfaceDouble<IProbeManager>()
                    .Answer("ScanImage", new InterfaceDouble<IScanImage>().Object).Object);
                settings.Services.RegisterService(typeof(ISequenceManager), new InterfaceDouble<ISequenceManager>().Object);
                var application = new ApplicationInfo { Id = "ABD", Name = "ABD", CategoryName = "ABD" };
                new CommentManagerImpl().UpdateComments(application, new[] { "Liver", "Kidney" });

                // A manager started anew reads the lists of the language from the file.
                var comments = new CommentManagerImpl();
                ((IPostInitialize)comments).PostInitialize();
                Assert.Equal(new[] { "Liver", "Kidney" }, comments.GetComments(application));
            }
        }
    }
}
