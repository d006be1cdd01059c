/*
 * Backs the diagnosis term page. It lists the term manager's templates, keeps the page's selected
 * template in step with the manager's, and mirrors the manager's change events into the category,
 * application and item view models of the current template. Switching templates saves pending
 * edits through the manager before the new template is selected and its terms are loaded. The
 * remove and set-default commands act through the manager and the "DiagnoseTermSource" user
 * setting, which holds the untranslated default name, while DefaultTemplateName holds its
 * translated form. Handlers attached in the constructor are detached in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.DiagnosisTerm.Args;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels
{
    public class TermsViewViewModel : TermsViewModel, ITermsViewViewModel
    {
        #region Members

        private readonly IDiagnosisTermManager _termManager;
        private readonly IUIManager _uiManager;
        private readonly ILocalDataManager _localDataManager;
        private readonly ISystemManager _systemManager;
        private TermTemplate _selectedTermTemplate;
        /// <summary>
        /// Captured once at construction and used only to name exported files, so a language switch
        /// afterwards does not change export names.
        /// </summary>
        private readonly string _language;
        private string _defaultTemplateName;

        #endregion

        #region Properties

        public ObservableCollection<TermTemplate> TermTemplates { get; set; }
        public TermTemplate SelectedTermTemplate
        {
            get
            {
                return _selectedTermTemplate;
            }
            set
            {
                // Null is ignored, so the current template stays selected and nothing is saved or
                // loaded.
                if (value == null)
                {
                    return;
                }
                if (_selectedTermTemplate != value)
                {
                    // Order matters: edits of the outgoing template are saved first, then the
                    // field is set, and then OnSelectedTemplateChanged points the manager at the
                    // new template and loads its terms.
                    OnSelectedTemplateChanging();
                    _selectedTermTemplate = value;
                    OnSelectedTemplateChanged();
                    OnPropertyChanged(nameof(SelectedTermTemplate));
                }
            }
        }

        public string DefaultTemplateName
        {
            get { return _defaultTemplateName; }
            set
            {
                if (_defaultTemplateName != value)
                {
                    _defaultTemplateName = value;
                    OnPropertyChanged(nameof(DefaultTemplateName));
                }
            }
        }

        public ICommand RemoveCommand { get; }
        public ICommand SetDefaultCommand { get; }

        #endregion

        #region Constructor

        public TermsViewViewModel()
        {
            _termManager = AppManager.Instance.GetManager<IDiagnosisTermManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            _systemManager = AppManager.Instance.GetManager<ISystemManager>();
            _language = TranslateHelper.CurrentLanguage;
            RemoveCommand = new ButtonCommand(OnRemove);
            SetDefaultCommand = new ButtonCommand(OnSetDefault);
            // Templates are loaded before the manager events are attached. InitializeTemplates
            // also assigns the backing field directly, so construction neither saves nor reloads
            // terms.
            InitializeTemplates();
            _termManager.TermChanged += OnTermChanged;
            _termManager.TermTemplatesChanged += OnTermTemplateChanged;
            // The page-change hook, which saves when the user leaves the view, is attached only
            // for a PersonalComputer login source.
            if (AppManager.Instance.GetManager<IPlatformManager>().LoginSource ==
                Alsaren.vCloud.Protocol.Infrastructures.LoginSource.PersonalComputer)
            {
                _uiManager.TopPageChanged += this.OnTopPageChanged;
            }
            // The manager's default name is translated here for display; OnSetDefault and template
            // removal keep it current afterwards.
            DefaultTemplateName = TranslateHelper.Translate(_termManager.DefaultTemplateName);
        }

        /// <summary>
        /// The TopPageChanged handler is detached here as well, so the UI manager keeps no reference
        /// to this instance after Dispose.
        /// </summary>
        public override void Dispose()
        {
            // Removing a handler that was never attached, as with other login sources, has no
            // effect, so no login check is needed here.
            _uiManager.TopPageChanged -= this.OnTopPageChanged;
            _termManager.TermChanged -= OnTermChanged;
            _termManager.TermTemplatesChanged -= OnTermTemplateChanged;
            base.Dispose();
        }

        #endregion

        #region Method Implements

        #region Handle events

        private void OnTopPageChanged(object sender, TopPageChangedEvent e)
        {
            // Saves when the top page moves from an existing page to any page other than the terms
            // view. A change that reports no original page is skipped.
            if (e.OriginalPage != null && e.TopPage != typeof(ITermsViewViewModel))
            {
                SaveChanged();
            }
        }

        #endregion

        #region Handle Templates

        /// <summary>
        /// Initial User Template and Default Template
        /// </summary>
        private void InitializeTemplates()
        {
            TermTemplates = new ObservableCollection<TermTemplate>();
            foreach (var item in _termManager.Templates)
            {
                TermTemplates.Add(item);
            }
            // The backing field is set without going through the property setter, so no save, load
            // or change notification happens during construction.
            _selectedTermTemplate = _termManager.SelectedTemplate;
        }

        /// <summary>
        /// Export Term Template
        /// </summary>
        /// <param name="folderPath"></param>
        public void ExportTemplate(string folderPath)
        {
            try
            {
                // For a selected template named "Cardiac" and the language "en", the file is
                // "Cardiac_en.json" inside folderPath.
                string fileName = _selectedTermTemplate.Name + "_" + _language + ".json";
                string fullPath = Path.Combine(folderPath, fileName);
                // An existing file is never overwritten; the export stops with an error box
                // instead.
                if (File.Exists(fullPath))
                {
                    _uiManager.ShowMessageBox("Error", "ExistSameFileName",
                    MessageBoxButtonEnum.Ok);
                    return;
                }
                if (!_termManager.ExportTemplate(fullPath))
                {
                    _uiManager.ShowMessageBox("Error", "TermTemplateNotFound",
                    MessageBoxButtonEnum.Ok);
                    return;
                }
                _uiManager.ShowHintMessage(string.Format(TranslateHelper.Translate
                ("TermExportSuccessful"), fileName));
            }
            catch (Exception ex)
            {
                // Any exception from building the path, checking the file or exporting is logged
                // and reported as a failed-export hint rather than propagating.
                Logger.WriteLineError(string.Format("Export term template file failed:{0}", ex));
                _uiManager.ShowHintMessage("TermExportFailed");
            }
        }

        /// <summary>
        /// The command parameter is the displayed, translated template name, so each template's
        /// Name is translated before comparing; a name that matches nothing does nothing.
        /// System-level templates are refused, and user templates are removed only after the user
        /// answers Yes. The list itself changes in OnTermTemplateChanged, when the manager reports
        /// the removal.
        /// </summary>
        private void OnRemove(object templateName)
        {
            var templates = TermTemplates.FirstOrDefault(q =>
                    TranslateHelper.Translate(q.Name) == templateName.ToString());
            if (templates == null) return;
            if (templates.Level == TermElementLevel.System)
            {
                _uiManager.ShowMessageBox("Warning", "RemoveSystemTemplateFailed",
                    MessageBoxButtonEnum.Ok);
                return;
            }
            if (_uiManager.ShowMessageBox("Warning", "ConfirmToRemoveTemplate",
                    MessageBoxButtonEnum.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }
            _termManager.RemoveTemplate(templates);
        }

        private void OnSetDefault(object o)
        {
            // "DiagnoseTermSource" stores the untranslated template name. It is written and the
            // user settings are saved only when the value differs, while the success hint appears
            // either way.
            var term = _systemManager.GetParameter<EnumStringParameter>("DiagnoseTermSource");
            if (term.Value != SelectedTermTemplate.Name)
            {
                term.Value = SelectedTermTemplate.Name;
                _systemManager.SaveUserSetting();
                //Change default template name
                DefaultTemplateName = TranslateHelper.Translate(SelectedTermTemplate.Name);
            }
            _uiManager.ShowHintMessage("DefaultTemplateSetSuccessful");
        }

        /// <summary>
        /// A single event may carry both an addition and a removal; the addition is handled first.
        /// </summary>
        private void OnTermTemplateChanged(object sender, TermTemplateChangedEventArgs eventArgs)
        {
            try
            {
                if (eventArgs.Added != null)
                {
                    var template = eventArgs.Added;
                    // A new template goes to the top of the list and becomes selected through the
                    // property setter, which saves edits of the previous template and loads the
                    // new one.
                    TermTemplates.Insert(0, template);
                    SelectedTermTemplate = template;
                }
                if (eventArgs.Removed != null)
                {
                    // Templates are matched by untranslated Name; a removed name that is not in
                    // the list is ignored.
                    var template = TermTemplates.FirstOrDefault(q => q.Name == eventArgs.Removed.Name);
                    if (template != null)
                    {
                        // The template's locally stored data, keyed by its name, is deleted before
                        // a replacement is chosen.
                        _localDataManager.Delete<TemplateStorageInfo>(template.Name);
                        // The replacement is the first other template in list order: for [A, B,
                        // C], removing A selects B and removing B selects A. When no other
                        // template exists, the rest is skipped, so the template stays listed and
                        // selected.
                        var currentTerm = TermTemplates.FirstOrDefault(q => q.Name != eventArgs.Removed.Name);
                        if (currentTerm != null)
                        {
                            // The manager and the page switch to the replacement before the old
                            // entry leaves the list, so the selection never points at a removed
                            // item.
                            _termManager.SelectedTemplate = currentTerm;
                            SelectedTermTemplate = currentTerm;
                            _uiManager.ShowHintMessage("TemplateRemoveSuccessful");
                            //Remove template and Set selected template
                            TermTemplates.Remove(template);
                            // The replacement also becomes the saved default, but only when the
                            // removed template was the default.
                            var selectedTermTemplate =
                                _systemManager.GetParameter<EnumStringParameter>("DiagnoseTermSource");
                            // Example: with A as the default, removing A writes "B" to
                            // DiagnoseTermSource, saves the settings and displays the translated
                            // B; removing B leaves the default A untouched.
                            if (selectedTermTemplate.Value == eventArgs.Removed.Name)
                            {
                                selectedTermTemplate.Value = currentTerm.Name;
                                _systemManager.SaveUserSetting();
                                //Change default template name
                                DefaultTemplateName = TranslateHelper.Translate(currentTerm.Name);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and its raw message is shown as a hint; the list may already
                // be partly updated at that point.
                Logger.WriteLineError(string.Format("TermTemplate Changed error:{0}", ex));
                _uiManager.ShowHintMessage(ex.Message);
            }
        }

        /// <summary>
        /// Called by the setter before the field changes, so the manager saves edits that still
        /// belong to the outgoing template.
        /// </summary>
        private void OnSelectedTemplateChanging()
        {
            _termManager.SaveChanged();
        }

        private void OnSelectedTemplateChanged()
        {
            if (_selectedTermTemplate == null) return;
            _termManager.SelectedTemplate = _selectedTermTemplate;
            LoadTerm(_selectedTermTemplate.Name);
        }

        #endregion

        #region Handle data

        /// <summary>
        /// Applies one manager change to the tree under TermTemplate: categories at the top level,
        /// applications inside a category, and items and undefined summaries inside an application.
        /// Additions and removals carried by the same event are both applied, additions first.
        /// </summary>
        private void OnTermChanged(object sender, TermChangedEventArgs e)
        {
            if (e.AddedTerm != null)
            {
                switch (e.AddedTerm.TermType)
                {
                    case TermType.Category:
                        if (e.AddedTerm is TermCategory category)
                        {
                            var categoryViewModel = new TermCategoryViewModel(category,
                                TermTemplate);
                            // A category whose name is already present is not inserted again, so a
                            // repeated notification creates no duplicate; new categories go to the
                            // top.
                            if (TermTemplate.Categories.All(q => q.CategoryName != category.Name))
                            {
                                TermTemplate.Categories.Insert(0, categoryViewModel);
                            }
                        }
                        break;
                    case TermType.Application:
                        if (e.AddedTerm is TermApplication application)
                        {
                            // Applications attach to the category whose name equals ParentName;
                            // when no such category exists, the added application is not shown.
                            var parentCategory = TermTemplate.Categories.FirstOrDefault(q => q.CategoryName == application.ParentName);
                            if (parentCategory != null)
                            {
                                var applicationViewModel = new TermApplicationViewModel(application, parentCategory);
                                parentCategory.Applications.Insert(0, applicationViewModel);
                            }
                        }
                        break;
                    case TermType.Item:
                        if (e.AddedTerm is TermItem item)
                        {
                            // Items name only their parent application, so every category is
                            // searched and the first application with that name receives the item;
                            // when none matches, parentApp stays null and the item is dropped.
                            var parentCategory = TermTemplate.Categories.FirstOrDefault(m =>
                                m.Applications.Any(q => q.ApplicationName == item.ParentName));
                            var parentApp = parentCategory?.Applications.FirstOrDefault(q =>
                                q.ApplicationName == item.ParentName);
                            if (parentApp != null)
                            {
                                var termItem = new TermItemViewModel(item, parentApp);
                                parentApp.ShowItems.Insert(0, termItem);
                            }
                        }
                        break;
                }
            }
            if (e.RemovedTerm != null)
            {
                switch (e.RemovedTerm.TermType)
                {
                    case TermType.Category:
                        if (e.RemovedTerm is TermCategory category)
                        {
                            // When no category matches, Remove receives null and changes nothing.
                            // The first remaining category is then selected, or null when none
                            // remain.
                            var cate = TermTemplate.Categories.FirstOrDefault(q =>
                                q.CategoryName == category.Name);
                            TermTemplate.Categories.Remove(cate);
                            TermTemplate.SelectedCategory = TermTemplate.Categories.FirstOrDefault();
                        }
                        break;
                    case TermType.Application:
                        if (e.RemovedTerm is TermApplication application)
                        {
                            var cate = TermTemplate.Categories.FirstOrDefault(q =>
                                q.CategoryName == application.ParentName);
                            if (cate != null)
                            {
                                var app = cate.Applications.FirstOrDefault(q =>
                                    q.ApplicationName == application.Name);
                                cate.Applications.Remove(app);
                                // After removal, the first remaining application of that category
                                // becomes selected, or null when the category is empty.
                                cate.SelectedApplication = cate.Applications.FirstOrDefault();
                            }
                        }
                        break;
                    case TermType.Item:
                        if (e.RemovedTerm is TermItem item)
                        {
                            var cate = TermTemplate.Categories.FirstOrDefault(m =>
                                m.Applications.Any(q => q.ApplicationName == item.ParentName));
                            var app = cate?.Applications.FirstOrDefault(q =>
                                q.ApplicationName == item.ParentName);
                            if (app != null)
                            {
                                // Items are matched by description within the parent application,
                                // and the first remaining item then becomes selected.
                                var termItem = app.ShowItems.FirstOrDefault(q =>
                                    q.ItemDescription == item.Description);
                                app.ShowItems.Remove(termItem);
                                app.SelectedItem = app.ShowItems.FirstOrDefault();
                            }
                        }
                        break;
                    // Only removal is mirrored for undefined summaries. The first application
                    // named ParentName drops the entry whose text equals the element's Name, as
                    // built by UndefinedSummaryViewModel.OnDelete.
                    case TermType.UndefinedSummary:
                        if (e.RemovedTerm is TermElement summary)
                        {
                            var cate = TermTemplate.Categories.FirstOrDefault(m =>
                                m.Applications.Any(q => q.ApplicationName == summary.ParentName));
                            var app = cate?.Applications.FirstOrDefault(q =>
                                q.ApplicationName == summary.ParentName);
                            if (app != null)
                            {
                                var undefinedSummary = app.UnDefinedSummaries.FirstOrDefault(q =>
                                    q.UndefinedSummary == summary.Name);
                                app.UnDefinedSummaries.Remove(undefinedSummary);
                            }
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// 更新数据 修改数据后退出视图前将修改内容保存
        /// </summary>
        private void SaveChanged()
        {
            // Runs when the user leaves the view: after the manager saves, its IsEditing flag is
            // cleared and CanSave is set to true, in that order.
            _termManager.SaveChanged();
            _termManager.IsEditing = false;
            _termManager.CanSave = true;
        }

        #endregion

        #endregion
    }

}
