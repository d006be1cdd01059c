/*
 * Exercises a terminal's cover change and the add-terminal page against a server holding one
 * account with its one terminal. The first test walks from the terminal's info page through the
 * cover page and the gallery to the preview, and confirms it. It keeps the small cover that the
 * account manager reports, then logs on again and waits for the Live list to show those bytes. The
 * second test writes an organisation for a foreign city into the server's folder and checks that
 * the add-terminal page lists it once that country is chosen. The picture picked in the gallery is
 * a PNG that the constructor writes and Dispose deletes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.Albume;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AssignTerminal;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels.AssignTerminal;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels;
using Newtonsoft.Json;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// A terminal's cover changed from its page, on the cloud server stand-in: the terminal's page (ChangeTerminalInfoWindow,
    /// as My terminals opens it for one's terminal) opens its cover (TerminalCoverImageWindow), whose change opens the
    /// gallery; the picture picked there is previewed (PreviewTerminalCoverWindow) and confirmed. Logging on afresh, the
    /// Live page's terminal list shows the new cover. The add terminal page (AddNewTerminalView) lists the organisations
    /// of the place chosen.
    /// </summary>
    public class TerminalCoverTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(
            new[] { new Account { Id = "acc-1", Name = "doctor", Password = "secret", Features = { "Live" }, Terminals = { "t1" } } },
            new[] { new Terminal { Id = "t1", Name = "A", OrganizationId = "o-1", SupportLive = true } });

        /// <summary>
        /// A unique temporary path, so that test instances never overwrite each other's picture.
        /// </summary>
        private readonly string _picture = Path.Combine(Path.GetTempPath(), "cover-" + Guid.NewGuid().ToString("N") + ".png");

        public TerminalCoverTests()
        {
            using (var bitmap = new Bitmap(40, 30))
            {
                // The one coloured pixel gives the PNG content that differs from a blank bitmap.
                bitmap.SetPixel(3, 4, Color.Red);
                bitmap.Save(_picture, ImageFormat.Png);
            }
        }

        public void Dispose()
        {
            File.Delete(_picture);
            _server.Dispose();
        }

        [Fact]
        public void ACoverConfirmedOnTheTerminalsPageComesBackInTheTerminalList()
        {
            // Declared outside the first session so that the second session can compare the Live
            // list's avatar with it.
            byte[] cover = null;
            using (var doctor = new CloudClientRun(_server, "doctor", "secret"))
            {
                TerminalInfo terminal = null;
                var accounts = AppManager.Instance.GetManager<IAccountManager>();
                Assert.True(doctor.Until(() => (terminal = accounts.Terminals.SingleOrDefault()) != null));
                // The info page is built directly on the UI thread, and only its command to change
                // the cover is used.
                doctor.Ui(() => new TerminalInfoPageViewModel(terminal).ChangeCoverCommand.Execute(null));
                var alter = doctor.WaitShown<IAlterTerminalImageViewModel, AlterTerminalImageViewModel>();
                doctor.Ui(() => alter.ChangeCommand.Execute(null));
                var gallery = doctor.WaitShown<IGalleryPageViewModel, GalleryPageViewModel>();
                doctor.Ui(() =>
                {
                    gallery.SelectedImagePaths.Add(_picture);
                    gallery.OkCommand.Execute(null);
                });
                var preview = doctor.WaitShown<IPreviewTerminalCoverPageViewModel, PreviewTerminalCoverPageViewModel>();
                // The preview holds the picked file's bytes unchanged.
                Assert.Equal(File.ReadAllBytes(_picture), preview.ImageData);
                // Subscribed before Confirm so that the event it raises cannot be missed; only the
                // small cover's bytes are kept.
                accounts.TermianlCoverChanged +=
                    (s, e) => cover = e.Items.Single(i => i.IamgeType == CoverIamgeType.Small).ImageData;
                doctor.Ui(() => preview.ConfirmCommand.Execute(null));
                Assert.True(doctor.Until(() => doctor.Hints.Contains("ChangeTerminalCoverSuccess")));
                // Checked here because the comparison in the second session needs these bytes to
                // be set.
                Assert.NotNull(cover);
            }
            // A fresh log-on, so the terminal list checked below is the one loaded at this log-on.
            using (var doctor = new CloudClientRun(_server, "doctor", "secret"))
            {
                var live = doctor.WaitShown<ITerminalsPageViewModel, TerminalsPageViewModel>();
                Assert.True(doctor.Until(() => live.Terminals.SingleOrDefault()?.TerminalAvatar?.SequenceEqual(cover) == true));
            }
        }

        [Fact]
        public void AForeignCountryChosenOnTheAddTerminalPageListsTheOrganisationsOfItsCity()
        {
            using (var doctor = new CloudClientRun(_server, "doctor", "secret"))
            {
                // The places the client offers (its Region.json, read once the client runs).
                var country = RegionHelper.GetCountryNames().Skip(1).First(c => RegionHelper.GetOtherCountryCities(c).Any());
                var city = RegionHelper.GetOtherCountryCities(country).First();
                // Written after the log-on into the server's folder, with the chosen country and
                // city, so the page's lookup for that city has exactly one match.
                File.WriteAllText(Path.Combine(_server.Folder, "organizations.json"), JsonConvert.SerializeObject(new[]
                {
                    new Organization { Id = "o-f", Name = "City clinic", Country = country, City = city }
                }));
                AddNewTerminalViewModel add = null;
                doctor.Ui(() => add = new AddNewTerminalViewModel(string.Empty, false, true));
                // The page opens on China's first province and city and loads their organisations first.
                Assert.True(doctor.Until(() => !add.IsBusy));
                doctor.Ui(() => add.SelectedCountry = country);
                Assert.True(doctor.Until(() => add.OrganizationList.SingleOrDefault()?.OrganizationName == "City clinic"));
                // Disposed on the UI thread, like every other call on this view model.
                doctor.Ui(add.Dispose);
            }
        }
    }
}
