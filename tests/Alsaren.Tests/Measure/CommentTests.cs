using System;
using System.IO;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Modules.CommentModule;
using Alsaren.Modules.CommentModule.View;
using Alsaren.Services.SystemServices;
using Alsaren.Tests.Foundation;
using Alsaren.Tests.Models;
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
            using (var shipped = new ShippedStart())
            {
                shipped.Start();
                var application = new ApplicationInfo { Id = "ABD", Name = "ABD", CategoryName = "ABD" };
                ServiceManager.Instance.GetService<ICommentManager>().UpdateComments(application, new[] { "Liver", "Kidney" });
                Assert.True(File.Exists(Path.Combine(shipped.Root, "Userdefined", "Comments", "English")));

                // The comment manager of the next start reads the lists of the language from the file.
                shipped.Start();
                var comments = ServiceManager.Instance.GetService<ICommentManager>();
                ((IPostInitialize)comments).PostInitialize();
                Assert.Equal(new[] { "Liver", "Kidney" }, comments.GetComments(application));
            }
        }

        [Fact]
        public void WithoutTheFontSizeSettingCommentsTakeTheDefaultSize()
        {
            using (var shipped = new ShippedStart())
            {
                shipped.Start();
                // System settings of an older release, which had no comment font size.
                ServiceManager.Instance.RegisterService(typeof(ISystemSettingManager), new InterfaceDouble<ISystemSettingManager>()
                    .Answer("Parameters", new NamedList<ParameterBase>()).Object);

                var fontSize = (CommentsFontSizeVM)Activator.CreateInstance(typeof(CommentsFontSizeVM), true);

                Assert.Equal(21.333, fontSize.CommentFontSize);
            }
        }
    }
}
