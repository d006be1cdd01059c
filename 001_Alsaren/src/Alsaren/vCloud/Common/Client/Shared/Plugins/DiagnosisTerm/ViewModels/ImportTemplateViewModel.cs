/*
 * Imports a term template from a UTF-8 JSON file chosen by the user. The constructor takes the
 * file path, the view binds TemplateName, and SubmitCommand runs OnSubmit. OnSubmit first checks
 * that a path and a name are given and that the name is not already taken. It then reads the file
 * into a list of TermCategory, wraps it in a user-level TermTemplate and hands it to the diagnosis
 * term manager. Once the checks pass, the page asks to close whatever the outcome of the import.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term;
using Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels
{
    internal class ImportTemplateViewModel : BasePageViewModel, IImportTemplateViewModel
    {
        private string _templateName;
        private readonly IUIManager _uiManager;

        public string FilePath { get; private set; }

        public string TemplateName
        {
            get => _templateName;
            set
            {
                // Notification is raised only on a real change, so re-binding the same text causes
                // no extra updates.
                if (_templateName != value)
                {
                    _templateName = value;
                    OnPropertyChanged(nameof(TemplateName));
                }
            }
        }

        public ButtonCommand SubmitCommand { get; private set; }

        public ImportTemplateViewModel(string filePath)
        {
            FilePath = filePath;
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            SubmitCommand = new ButtonCommand(OnSubmit);
        }

        private void OnSubmit(object o)
        {
            // These three checks return before the try block, so the finally never runs for them
            // and the page stays open for the user to correct the input.
            if (string.IsNullOrEmpty(FilePath))
            {
                _uiManager.ShowMessageBox("Warning", "FileIsRequired");
                return;
            }
            if (string.IsNullOrEmpty(TemplateName))
            {
                _uiManager.ShowMessageBox("Warning", "TemplateNameIsRequired");
                return;
            }
            var termManager = AppManager.Instance.GetManager<IDiagnosisTermManager>();
            // The new name is compared with each existing template name after it has been passed
            // through Translate(), not with the raw stored name.
            if (termManager.Templates.FirstOrDefault(q => q.Name.Translate() == TemplateName) != null)
            {
                _uiManager.ShowMessageBox("Warning", "TemplateNameHasExist");
                return;
            }
            try
            {
                var termTemplate = new TermTemplate(TemplateName, TermElementLevel.User);
                // A missing or unreadable file, or malformed JSON, throws here; the catch below
                // only logs it, so the user sees no message in that case.
                var categoryList = JsonHelper.DeserializerJsonResult<List<TermCategory>>(File.ReadAllText(FilePath, Encoding.UTF8));
                // A null result is reported as bad file content; the return still runs the
                // finally, so the page closes after the warning.
                if (categoryList == null)
                {
                    _uiManager.ShowMessageBox("Warning", "TermFileContentError");
                    return;
                }

                // Categories are added at User level, the same level as the template itself.
                termTemplate.AddCategories(categoryList, TermElementLevel.User);
                termManager.AddTemplate(termTemplate);
                _uiManager.ShowHintMessage("ImportTemplateSuccessful");
            }
            catch (Exception ex)
            {
                Logger.WriteLineDebug($"Import term template error: {ex}");
            }
            finally
            {
                // Runs after success, after the null-content warning and after a logged exception
                // alike.
                OnClosedRequest();
            }
        }
    }
}
