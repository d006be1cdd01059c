using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using vCloud.Windows.Tests.Displayers;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The terms page (DiagnosisTermView over the DiagnosisTerm plugin's TermsViewViewModel, opened by the main tool
    /// bar's EntryEditor) on a second visit: an item added to the shipped template's application shows in its list,
    /// its Edit opens TermItemEditorWindow, whose Confirm changes it; leaving the page stores it, and the client
    /// started again on its data folder shows it so on the page; so does the summary given to an item of the old term file.
    /// An item's description is taken once per application, also while the item search hides it.
    /// </summary>
    public class DiagnosisTermEditTests : IDisposable
    {
        /// <summary>
        /// Every client in these tests logs on as this one account; no term data is set up on the
        /// server.
        /// </summary>
        private readonly CloudServerRun _server = new CloudServerRun(new[]
        {
            new Account { Id = "acc-t", Name = "tom", Password = "t-pass", Features = { "Training", "DiagnosisTerm" } }
        });
        /// <summary>
        /// Unique for each test-class instance, which xUnit builds once per test, so the restarted
        /// clients of one test share the folder while separate tests do not.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "vcloud-terms-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Runs after each test's using blocks have disposed its clients.
            _server.Dispose();
            // The recursive delete also removes the template files exported and imported by the
            // last test.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void AnItemAddedAndEditedOnTheTermsPageIsKeptForTheNextStart()
        {
            // First start: an item is added to the shipped template and then edited.
            using (var tom = new CloudClientRun(_server, "tom", "t-pass", _folder))
            {
                var teaching = tom.WaitShown<ITeachingPageViewModel, TeachingPageViewModel>();
                var terms = OpenTerms(tom);
                // Leaves the terms page for the teaching page, so the next OpenTerms is a second
                // visit.
                tom.Ui(() => teaching.ClickCommand.Execute(null));
                // The second visit returns the very same view model instance, so the page is kept
                // rather than rebuilt, and the later steps run on that kept page.
                Assert.Same(terms, OpenTerms(tom));

                TermApplicationViewModel application = null;
                tom.Ui(() =>
                {
                    // First throws unless the shipped template has at least one category holding
                    // at least one application.
                    application = terms.TermTemplate.Categories.First().Applications.First();
                    application.NewDescription = "Small cyst";
                    application.NewSummary = "Cyst";
                    application.CreateItem.Execute(null);
                });
                TermItemViewModel item = null;
                // Until re-runs the lambda, assigning item each time, and stops once the new
                // description appears in the application's visible list.
                Assert.True(tom.Until(() => (item = application.ShowItems.FirstOrDefault(i => i.ItemDescription == "Small cyst")) != null));
                // Both commands are visible on this user-added item.
                Assert.True(item.EditItem.IsVisible && item.DeleteItem.IsVisible);

                tom.Ui(() => item.EditItem.Execute(null));
                var editor = tom.WaitShown<ITermItemEditorWindowViewModel, TermItemEditorWindowViewModel>();
                tom.Ui(() =>
                {
                    editor.TermDescription = "Small cyst, 4 mm";
                    editor.TermSummary = "Simple cyst";
                    editor.ConfirCommand.Execute(null);
                });
                // The same item view model shows the edited text right after Confirm, so the
                // editor writes into that item rather than replacing it.
                Assert.Equal(("Small cyst, 4 mm", "Simple cyst"), (item.ItemDescription, item.ItemSummary));
                // Leaving the page is the step that stores the edited template, so it has to come
                // before the using block disposes the client.
                tom.Ui(() => teaching.ClickCommand.Execute(null));
            }

            // Second start, on the same server and folder.
            using (var again = new CloudClientRun(_server, "tom", "t-pass", _folder))
            {
                var teaching = again.WaitShown<ITeachingPageViewModel, TeachingPageViewModel>();
                var terms = OpenTerms(again);
                TermApplicationViewModel application = null;
                TermItemViewModel kept = null;
                // kept stays null if no item has the edited description; the null-conditional on
                // the next line then fails the assertion on a null summary instead of throwing.
                again.Ui(() => kept = (application = terms.TermTemplate.Categories.First().Applications.First()).ShowItems.FirstOrDefault(i => i.ItemDescription == "Small cyst, 4 mm"));
                Assert.Equal("Simple cyst", kept?.ItemSummary);
                Assert.True(kept.IsUserdefined);

                // Its Delete, confirmed Yes, removes it; leaving the page stores the template without it.
                again.Ui(() =>
                {
                    // Every ShowAsync of the registered double answers Yes, so the delete's
                    // confirmation goes ahead without a window; the creator's arguments are
                    // ignored.
                    AppManager.Instance.GetManager<IUIManager>().RegisterMessageBoxCreator((title, message, buttons, owner, no, yes) =>
                        new InterfaceDouble<IMessageBox>().Answer("ShowAsync", args => Task.FromResult(MessageBoxResult.Yes)).Object);
                    kept.DeleteItem.Execute(null);
                });
                // Polls until the deleted item is gone from the visible list.
                Assert.True(again.Until(() => application.ShowItems.All(i => i.ItemDescription != "Small cyst, 4 mm")));
                again.Ui(() => teaching.ClickCommand.Execute(null));
            }

            // Third start, which only reads the page, so it does not need to leave it first.
            using (var third = new CloudClientRun(_server, "tom", "t-pass", _folder))
            {
                var terms = OpenTerms(third);
                // The assertion runs inside Ui, so the collection is read on the UI thread.
                third.Ui(() => Assert.DoesNotContain(terms.TermTemplate.Categories.First().Applications.First().ShowItems, i => i.ItemDescription == "Small cyst, 4 mm"));
            }
        }

        [Fact]
        public void ASummaryGivenToAnItemOfTheOldTermFileIsKeptForTheNextStart()
        {
            // The old user term file (its descriptions become user items with an empty summary), read at the next start.
            var xml = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserDefined", "DiagnosticTerms", "US", "Abdomen", "English.xml");
            // The path lies under the test's base directory, not under _folder, so Dispose does
            // not remove this file.
            Directory.CreateDirectory(Path.GetDirectoryName(xml));
            // One category "Mine" holding one application with one item; the Single calls below
            // rely on exactly this shape.
            File.WriteAllText(xml, "<TermType><DiagnoseTerm Type=\"Description\"><Category Name=\"Mine\"><Application Name=\"Liver\"><Item Name=\"Fatty liver\" /></Application></Category></DiagnoseTerm></TermType>");
            using (var tom = new CloudClientRun(_server, "tom", "t-pass", _folder))
            {
                var teaching = tom.WaitShown<ITeachingPageViewModel, TeachingPageViewModel>();
                var terms = OpenTerms(tom);
                TermItemViewModel item = null;
                tom.Ui(() => item = terms.TermTemplate.Categories.Single(c => c.CategoryName == "Mine").Applications.Single().ShowItems.Single());
                // An item read from the old file carries an empty string as its summary, not null.
                Assert.Equal("", item.ItemSummary);

                tom.Ui(() => item.EditItem.Execute(null));
                var editor = tom.WaitShown<ITermItemEditorWindowViewModel, TermItemEditorWindowViewModel>();
                tom.Ui(() =>
                {
                    // Only the summary is changed; the description stays as read from the file.
                    editor.TermSummary = "Steatosis";
                    editor.ConfirCommand.Execute(null);
                });
                tom.Ui(() => teaching.ClickCommand.Execute(null));
            }

            using (var again = new CloudClientRun(_server, "tom", "t-pass", _folder))
            {
                var terms = OpenTerms(again);
                again.Ui(() => Assert.Equal("Steatosis", terms.TermTemplate.Categories.Single(c => c.CategoryName == "Mine").Applications.Single().ShowItems.Single().ItemSummary));
            }
        }

        [Fact]
        public void ADescriptionHiddenByTheItemSearchIsRefusedForASecondItem()
        {
            using (var tom = new CloudClientRun(_server, "tom", "t-pass", _folder))
            {
                // The message box window (MessageBoxWindow) can't open here: the warnings it shows are kept.
                var warnings = new ConcurrentQueue<string>();
                // Registered before the teaching page is awaited and outside Ui. Each message
                // box's ShowAsync records its message and answers Ok.
                AppManager.Instance.GetManager<IUIManager>().RegisterMessageBoxCreator((title, message, buttons, owner, negative, positive) =>
                    new InterfaceDouble<IMessageBox>().Answer("ShowAsync", args =>
                    {
                        warnings.Enqueue(message);
                        return Task.FromResult(MessageBoxResult.Ok);
                    }).Object);
                tom.WaitShown<ITeachingPageViewModel, TeachingPageViewModel>();
                var terms = OpenTerms(tom);
                TermApplicationViewModel application = null;
                tom.Ui(() =>
                {
                    application = terms.TermTemplate.Categories.First().Applications.First();
                    application.NewDescription = "Small cyst";
                    application.NewSummary = "Cyst";
                    application.CreateItem.Execute(null);
                });
                // Waits on TermItems rather than ShowItems, because the next step filters the
                // shown list.
                Assert.True(tom.Until(() => application.TermItems.Any(i => i.ItemDescription == "Small cyst")));

                tom.Ui(() =>
                {
                    // "polyp" does not match "Small cyst", so the search hides the existing item
                    // from ShowItems before the duplicate is tried.
                    application.ItemDescriptionSearchKeyword = "polyp";
                    application.NewDescription = "Small cyst";
                    application.NewSummary = "Cyst";
                    application.CreateItem.Execute(null);
                });
                // The duplicate check looks past the search filter and warns with the message
                // "ExistSameName".
                Assert.True(tom.Until(() => warnings.Contains("ExistSameName")));
                // Exactly one item still has that description, so the second CreateItem added
                // nothing.
                tom.Ui(() => Assert.Single(application.TermItems, i => i.ItemDescription == "Small cyst"));
            }
        }

        [Fact]
        public void RemovingATemplateThatIsNotTheDefaultKeepsTheDefault()
        {
            using (var tom = new CloudClientRun(_server, "tom", "t-pass", _folder))
            {
                var terms = OpenTerms(tom);
                // The parameter object is fetched once before any change, so the later assertions
                // read its Value again after the removal.
                var source = AppManager.Instance.GetManager<ISystemManager>().GetParameter<EnumStringParameter>("DiagnoseTermSource");
                Assert.Equal("Abdomen", source.Value);
                // Saved so the default name can be compared after the removal.
                var defaultName = terms.DefaultTemplateName;

                // The shipped template, exported, is imported twice under new names; each goes to the top of the list.
                tom.Ui(() =>
                {
                    // The imports below read the exported file at "Abdomen_" plus the current
                    // language plus ".json" in this folder.
                    terms.ExportTemplate(_folder);
                    foreach (var name in new[] { "First", "Second" })
                    {
                        // Each import reads the same exported file under a different TemplateName.
                        var import = new ImportTemplateViewModel(Path.Combine(_folder, "Abdomen_" + TranslateHelper.CurrentLanguage + ".json")) { TemplateName = name };
                        import.SubmitCommand.Execute(null);
                    }
                });
                // Importing First and then Second puts Second on top, giving Second, First,
                // Abdomen.
                Assert.Equal(new[] { "Second", "First", "Abdomen" }, terms.TermTemplates.Select(t => t.Name));

                // Removed (as its Remove, answered Yes, removes it), the list selects the next one; the default stays.
                tom.Ui(() => AppManager.Instance.GetManager<IDiagnosisTermManager>().RemoveTemplate(terms.TermTemplates.First()));
                // With the top template, Second, removed, the selection moves to First.
                Assert.Equal("First", terms.SelectedTermTemplate.Name);
                // Neither the source parameter nor the page's default name follows the removal.
                Assert.Equal("Abdomen", source.Value);
                Assert.Equal(defaultName, terms.DefaultTemplateName);
            }
        }

        /// <summary>
        /// Single throws unless exactly one tool command has this description. A repeat call in the
        /// same run returns whatever instance the client shows, which the first test compares with
        /// Assert.Same.
        /// </summary>
        private static TermsViewViewModel OpenTerms(CloudClientRun client)
        {
            client.Ui(() => client.MainPage.ToolCommands.Single(c => c.Description == "EntryEditor").Execute(null));
            // Waits until the client shows a view model for this interface and returns it as the
            // concrete type.
            return client.WaitShown<ITermsViewViewModel, TermsViewViewModel>();
        }
    }
}
