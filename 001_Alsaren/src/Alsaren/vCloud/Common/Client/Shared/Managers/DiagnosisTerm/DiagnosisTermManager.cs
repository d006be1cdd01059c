/*
 * Holds diagnosis term templates for one UI language and edits the selected one. The constructor
 * copies embedded term JSON files for each configured source onto disk and reads optional sign
 * values. InilizationTemplate then builds the template list from configuration and the local
 * store, and loads the default template. Load merges three sources into a template: a system JSON
 * file, user categories from the local store, and any legacy XML file, which is deleted once read.
 * AddTerm, UpdateTerm and RemoveTerm change the selected template in memory, and SaveChanged
 * stores only its user-level parts. The other members track a term selection and pass UI actions
 * on as events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.DiagnosisTerm.Args;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.DiagnosisTerm
{
    public class DiagnosisTermManager : IDiagnosisTermManager
    {
        #region Events

        /// <summary>
        /// Only SelectedTemplateChange raises this; assigning SelectedTemplate does not, so callers
        /// raise it themselves after switching.
        /// </summary>
        public event EventHandler SelectedTemplateChanged;

        public event EventHandler<TermItemChangedEventArgs> TermItemChanged;

        /// <summary>
        /// AddTerm passes the added term as the first argument and RemoveTerm passes the removed
        /// term as the second. UpdateTerm raises nothing.
        /// </summary>
        public event EventHandler<TermChangedEventArgs> TermChanged;

        public event EventHandler<TermKeyWordChangedEventArgs> TermKeyWordChanged;

        public event EventHandler<TermKeyBoardArgs> TermKeyBoardClick;

        public event EventHandler<TermTemplateChangedEventArgs> TermTemplatesChanged;

        public event EventHandler<TermSelectedArgs> SelectTermCompleted;

        #endregion

        #region Fields

        /// <summary>
        /// Captured once at construction, so a later language switch does not affect file paths or
        /// storage keys until a new manager is built.
        /// </summary>
        private readonly string _language;
        private readonly IList<TermTemplate> _templates;
        /// <summary>
        /// Each list holds distinct strings; see AddSelectedTermItem for how they are filled.
        /// </summary>
        private readonly IList<string> _selectedSummarys;
        private readonly IList<string> _selectedDescriptions;
        private TermTemplate _selectedTemplate;
        private string _defaultTemplateName;
        private string _summary;
        private string _keyword;
        private bool _description;
        /// <summary>
        /// Starts true. Like IsEditing and IsDescription, it is only stored here and raises no
        /// event.
        /// </summary>
        private bool _canSave = true;
        /// <summary>
        /// Called with (template name, language) and expected to return a path to a JSON file of
        /// system categories; Load checks File.Exists on the result.
        /// </summary>
        private readonly Func<string, string, string> _getSystemTermFolderAction;
        private bool _isEditing;
        private readonly ISystemManager _systemManager;
        private readonly ILocalDataManager _localDataManager;
        private readonly IPlatformManager _platformManager;

        #endregion

        #region Contructions
        /// <summary>
        /// The managers are resolved from AppManager here, so they must be registered first.
        /// InitializeTerms rewrites the term files on every construction. Templates stay empty
        /// until InilizationTemplate is called, and the term-editing methods need a selected
        /// template before use.
        /// </summary>
        public DiagnosisTermManager(Func<string, string, string> getSystemTermFolderAction, string signFilePath = "")
        {
            _templates = new List<TermTemplate> ();
            _selectedDescriptions = new List<string> ();
            _selectedSummarys = new List<string> ();
            _getSystemTermFolderAction = getSystemTermFolderAction;
            _language = TranslateHelper.CurrentLanguage;
            _systemManager = AppManager.Instance.GetManager<ISystemManager>();
            _localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            // Must be assigned before InitializeSigns, which adds to this list through an IList
            // cast.
            SignValues = new List<string>();
            InitializeTerms();
            InitializeSigns(signFilePath);
        }

        #endregion

        #region Properties

        public TermTemplate SelectedTemplate
        {
            get { return _selectedTemplate; }
            set
            {
                // Assignments are ignored when the same instance is assigned again. Load runs
                // before the name is recorded, so DefaultTemplateName follows the template that
                // was actually loaded.
                if (_selectedTemplate != value)
                {
                    _selectedTemplate = value;
                    Load(_selectedTemplate.Name);
                    DefaultTemplateName = _selectedTemplate.Name;
                }
            }
        }

        public IEnumerable<TermTemplate> Templates
        {
            // Sorted on each read, highest Level enum value first. OrderByDescending is stable, so
            // templates of equal level keep their list order, with AddTemplate's insertions at the
            // front.
            get { return _templates.OrderByDescending(q => q.Level); }
        }

        public IEnumerable<string> SignValues { get; }

        public string Summary
        {
            get { return _summary; }
            // Raises TermItemChanged on every assignment, even when the value is unchanged, unlike
            // KeyWord.
            set
            {
                _summary = value;
                OnTermItemChanged(value);
            }
        }

        public string KeyWord
        {
            get { return _keyword; }
            set
            {
                // The event fires only on an actual change, so assigning the same keyword twice
                // notifies once.
                if (_keyword != value)
                {
                    _keyword = value;
                    OnKeyWordChanged(value);
                }
            }
        }

        public string DefaultTemplateName
        {
            get { return _defaultTemplateName; }
            set
            {
                if (_defaultTemplateName != null && _defaultTemplateName != value)
                {
                    _defaultTemplateName = value;
                }
            }
        }

        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                if (_isEditing != value)
                {
                    _isEditing = value;
                }
            }
        }

        public bool CanSave
        {
            get { return _canSave; }
            set
            {
                if (_canSave != value)
                {
                    _canSave = value;
                }
            }
        }

        public bool IsDescription
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// For each name in the DiagnoseTermSource parameter, copies the embedded Chinese and
        /// English JSON resources to VCloudFolder/DiagnosticTerms/US/{name}/. For example, a source
        /// A yields files at US/A/Chinese.json and US/A/English.json. File.Create overwrites any
        /// existing copy.
        /// </summary>
        private void InitializeTerms()
        {
            var assemblyName = GetType().Assembly.GetName().Name;

            var systemManager = AppManager.Instance.GetManager < ISystemManager>();
            var platformManager = AppManager.Instance.GetManager < IPlatformManager>();

           var resource = systemManager.GetParameter<EnumStringParameter>("DiagnoseTermSource");
            
            if (resource?.Source != null)
            {
                foreach (var item in resource.Source)
                {
                    var chinesePath = $"{assemblyName}.Resource.DiagnosticTerms.US.{item}.Chinese.json";
                    var englishPath = $"{assemblyName}.Resource.DiagnosticTerms.US.{item}.English.json";
                    var termRootpath = Path.Combine(platformManager.VCloudFolder, "DiagnosticTerms", "US");
                    var termPath = $"{termRootpath}/{item}";
                    // Created up front so File.Create below does not fail on a missing folder.
                    if (!Directory.Exists(termPath))
                    {
                        Directory.CreateDirectory(termPath);
                    }
                    var chineseJsonFilePath = $"{termPath}/Chinese.json";
                    var englishJsonFilePath = $"{termPath}/English.json";
                    using (var stream = this.GetType().Assembly.GetManifestResourceStream(chinesePath))
                    {
                        using (var fileStream = File.Create(chineseJsonFilePath))
                        {
                            // If no resource matches the name, stream is null, nothing is copied,
                            // and the created file remains empty.
                            stream?.CopyTo(fileStream);
                        }
                    }

                    using (var stream = this.GetType().Assembly.GetManifestResourceStream(englishPath))
                    {
                        using (var fileStream = File.Create(englishJsonFilePath))
                        {
                            stream?.CopyTo(fileStream);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Can be called repeatedly. Names already present are skipped, so templates are never
        /// duplicated.
        /// </summary>
        public void InilizationTemplate()
        {
            var resource = _systemManager.GetParameter<EnumStringParameter>("DiagnoseTermSource");
            if (resource?.Source != null)
            {
                foreach (var termName in resource.Source)
                {
                    // System templates come from configuration first, so a stored entry with a
                    // system name does not add a second, user-level template below.
                    if (_templates.All(q => q.Name != termName))
                    {
                        _templates.Add(new TermTemplate(termName, TermElementLevel.System));
                    }
                }
            }

            // The store is not filtered by language here, so an entry stored under any language
            // adds its template name.
            var termFolders = _localDataManager.GetAll<TemplateStorageInfo>();
            foreach (var folder in termFolders)
            {
                if (_templates.All(q => q.Name != folder.TemplateName))
                {
                    _templates.Add(new TermTemplate(folder.TemplateName, TermElementLevel.User));
                }
            }

            // The configured Value names the default template. If no template has that name,
            // nothing is loaded and the selected template stays as it was.
            _defaultTemplateName = resource?.Value;

            if (_templates.FirstOrDefault(q => q.Name == _defaultTemplateName) != null)
            {
                var term = Load(_defaultTemplateName);
                // Assigned to the field directly, bypassing the setter, so DefaultTemplateName and
                // Load are not run a second time.
                _selectedTemplate = term;
            }
        }

        /// <summary>
        /// Returns the cached template if it already has categories. Otherwise it fills the
        /// template from the system file, the local store and legacy XML, in that order. An unknown
        /// name gets a fresh TermTemplate that is returned but not added to _templates.
        /// </summary>
        private TermTemplate Load(string selectedTemplateName)
        {
            var findTemplate = _templates.FirstOrDefault(q => q.Name == selectedTemplateName);

            if (findTemplate == null)
            {
                findTemplate = new TermTemplate();
            }
            else if (findTemplate.Categories.Count > 0)
            {
                // Caching depends on the category count. A template that stayed empty after an
                // earlier load is read from all sources again on the next call.
                return findTemplate;
            }

            var systemFolderPath = _getSystemTermFolderAction.Invoke(selectedTemplateName, _language);

            if (File.Exists(systemFolderPath))
            {
                var sysTermCategories = JsonHelper.DeserializerJsonResult<IList<TermCategory>>(File.ReadAllText(systemFolderPath));
                if (sysTermCategories != null)
                {
                    findTemplate.AddCategories(sysTermCategories, TermElementLevel.System);
                }
            }

            // User categories are keyed by name and language. For example, template Abdomen with
            // language X is read from key Abdomen|X.
            var termCategories = _localDataManager.Get<TemplateStorageInfo>($"{selectedTemplateName}|{_language}");

            if (termCategories != null && termCategories.TermCategories.Count > 0)
            {
                findTemplate.AddCategories(termCategories.TermCategories, TermElementLevel.User);
            }

            
             var xmlRootPath = _platformManager.UserDefinedXmlTermsFolder;

            // Parse old user-defined terms stored as xml, then delete the xml file
             if (Directory.Exists(_platformManager.UserDefinedXmlTermsFolder))
            {
                var xmlTermPath = Path.Combine(xmlRootPath,selectedTemplateName,$"{_language}.xml");
                if (File.Exists(xmlTermPath))
                {
                    ParseXmlTerm(xmlTermPath, findTemplate);
                    // Deleting the XML makes this a one-time migration. The parsed terms live only
                    // in memory until SaveChanged writes them to the local store.
                    File.Delete(xmlTermPath);
                }
            }
            return findTemplate;
        }

        /// <summary>
        /// The parent is found by name: an application's ParentName is a category, and an item's is
        /// an application. If no parent matches, nothing is inserted, but TermChanged is still
        /// raised.
        /// </summary>
        public void AddTerm(Term term)
        {
            switch (term.TermType)
            {
                case TermType.Category:
                    _selectedTemplate.InsertCategory(term as TermCategory);
                    break;
                case TermType.Application:
                {
                    var category = _selectedTemplate.Categories.FirstOrDefault(q => q.Name == term.ParentName);
                    category?.InsertApplication(term as TermApplication);
                }
                    break;
                case TermType.Item:
                {
                    // With application names repeated across categories, the first category
                    // containing that name is used.
                    var category = _selectedTemplate.Categories.FirstOrDefault(m => m.Applications.Any(q => q.Name == term.ParentName));
                    var application = category?.Applications.FirstOrDefault(m => m.Name == term.ParentName);
                    application?.AddItem(term as TermItem, TermElementLevel.User);
                }
                    break;
            }


            TermChanged?.Invoke(this, new TermChangedEventArgs(term, null));
        }

        /// <summary>
        /// Uses the old term's type and ParentName to find the parent, so the new term is expected
        /// to share both. UndefinedSummary is not handled here.
        /// </summary>
        public void UpdateTerm(Term oldTerm, Term newTerm)
        {
            switch (oldTerm.TermType)
            {
                case TermType.Category:
                    _selectedTemplate.UpdateCategory(oldTerm as TermCategory, newTerm as TermCategory);
                    break;
                case TermType.Application:
                {
                    var category = _selectedTemplate.Categories.FirstOrDefault(q => q.Name == oldTerm.ParentName);
                    category?.UpdateApplication(oldTerm as TermApplication, newTerm as TermApplication);
                }

                    break;
                case TermType.Item:
                {
                    var category = _selectedTemplate.Categories.FirstOrDefault(m => m.Applications.Any(q => q.Name == oldTerm.ParentName));
                    var application = category?.Applications.FirstOrDefault(m => m.Name == oldTerm.ParentName);
                    application?.UpdateItem(oldTerm as TermItem, newTerm as TermItem);
                    break;
                }
            }
        }

        /// <summary>
        /// UndefinedSummary entries sit under an application like items and are found the same way.
        /// They are removed as TermElement rather than TermItem.
        /// </summary>
        public void RemoveTerm(Term term)
        {
            switch (term.TermType)
            {
                case TermType.Category:
                    _selectedTemplate.RemoveCategory(term as TermCategory);
                    break;
                case TermType.Application:
                {
                    var category = _selectedTemplate.Categories.FirstOrDefault(q => q.Name == term.ParentName);
                    category?.RemoveApplication(term as TermApplication);
                }

                    break;
                case TermType.Item:
                {
                    var category = _selectedTemplate.Categories.FirstOrDefault(m => m.Applications.Any(q => q.Name == term.ParentName));
                    var application = category?.Applications.FirstOrDefault(m => m.Name == term.ParentName);
                    application?.RemoveItem(term as TermItem);
                }

                    break;
                case TermType.UndefinedSummary:
                {
                    var category = _selectedTemplate.Categories.FirstOrDefault(m => m.Applications.Any(q => q.Name == term.ParentName));
                    var application = category?.Applications.FirstOrDefault(m => m.Name == term.ParentName);
                    application?.RemoveUnfinedSummary(term as TermElement);
                    break;
                }
            }
            TermChanged?.Invoke(this, new TermChangedEventArgs(null, term));
        }

        /// <summary>
        /// Exceptions, including one from a missing selected template, are logged and not rethrown,
        /// so a failed save reports nothing to the caller.
        /// </summary>
        public void SaveChanged()
        {
            try
            {
                var categories = GetChanged();
                // With no user changes and no stored entry for this template and language,
                // nothing is stored. An existing entry is overwritten with the empty list.
                if (categories.Count == 0 && _localDataManager.Get<TemplateStorageInfo>($"{SelectedTemplate.Name}|{_language}") == null)
                {
                    return;
                }
                var templateStorageInfo = new TemplateStorageInfo(categories, SelectedTemplate.Name, _language);
                _localDataManager.Store(templateStorageInfo);
            }
            catch (Exception ex)
            {
               Logger.WriteLineError($"Save user defined terms error:{ex}");
            }
           
        }

        /// <summary>
        /// Builds a detached copy holding only the user-level content of the selected template,
        /// with each copied element marked User. A user category is copied whole. A system category
        /// keeps its user applications whole, and of its system applications only the user items
        /// plus all undefined summaries. For example, a system application with two system items
        /// and one user item is saved with just that one item.
        /// </summary>
        private List<TermCategory> GetChanged()
        {
            var changedCategories = new List<TermCategory>();
            foreach (var category in _selectedTemplate.Categories)
            {
                if (category.Level == TermElementLevel.User)
                {
                    var cat = new TermCategory(category.Name, TermElementLevel.User);
                    foreach (var application in category.Applications)
                    {
                        var app = new TermApplication(application.Name, TermElementLevel.User);
                        foreach (var item in application.Items)
                        {
                            var newItem = new TermItem(item.Description, item.Summary, TermElementLevel.User);
                            app.AddItem(newItem, TermElementLevel.User);
                        }
                        if (application.UnDefinedSummaries != null && application.UnDefinedSummaries.Count > 0)
                        {
                            foreach (var undefinedSummary in application.UnDefinedSummaries)
                            {
                                app.AddUnfinedSummary(undefinedSummary);
                            }
                        }
                        cat.AddApplication(app, TermElementLevel.User);
                    }
                    changedCategories.Add(cat);
                }
                else
                {
                    var cat = new TermCategory(category.Name, TermElementLevel.User);
                    foreach (var application in category.Applications)
                    {
                        if (application.Level == TermElementLevel.User)
                        {
                            var app = new TermApplication(application.Name, TermElementLevel.User);
                            foreach (var item in application.Items)
                            {
                                var newItem = new TermItem(item.Description, item.Summary, TermElementLevel.User);
                                app.AddItem(newItem, TermElementLevel.User);
                            }
                            if (application.UnDefinedSummaries != null && application.UnDefinedSummaries.Count > 0)
                            {
                                foreach (var undefinedSummary in application.UnDefinedSummaries)
                                {
                                    app.AddUnfinedSummary(undefinedSummary);
                                }
                            }
                            cat.AddApplication(app, TermElementLevel.User);
                        }
                        else
                        {
                            var app = new TermApplication(application.Name, TermElementLevel.User);
                            foreach (var item in application.Items)
                            {
                                if (item.Level == TermElementLevel.User)
                                {
                                    var newItem = new TermItem(item.Description, item.Summary, TermElementLevel.User);
                                    app.AddItem(newItem, TermElementLevel.User);
                                }
                            }
                            if (application.UnDefinedSummaries != null && application.UnDefinedSummaries.Count > 0)
                            {
                                foreach (var undefinedSummary in application.UnDefinedSummaries)
                                {
                                    app.AddUnfinedSummary(undefinedSummary);
                                }
                            }
                            // A system application with no user items and no undefined summaries
                            // contributes nothing and is skipped.
                            if (app.Items.Count <= 0)
                            {
                                if (!(application.UnDefinedSummaries?.Count > 0))
                                {
                                    continue;
                                }
                            }
                            cat.AddApplication(app, TermElementLevel.User);
                        }
                    }
                    // A system category is kept only if at least one application remains.
                    // Otherwise system data would be stored as user data.
                    if (cat.Applications.Count > 0)
                    {
                        changedCategories.Add(cat);
                    }
                }
            }
            return changedCategories;
        }

        /// <summary>
        /// New names are inserted at the front of the list. The template is stored in any case, so
        /// adding an existing name overwrites its stored categories for the current language.
        /// Unlike SaveChanged, all categories are stored, including system ones.
        /// </summary>
        public void AddTemplate(TermTemplate termTemplate)
        {
            if (_templates.FirstOrDefault(q => q.Name == termTemplate.Name) == null)
            {
                _templates.Insert(0, termTemplate);
                TermTemplatesChanged?.Invoke(this, new TermTemplateChangedEventArgs(termTemplate, null));
            }

            var value = new TemplateStorageInfo(termTemplate.Categories.ToList(), termTemplate.Name, _language);
            _localDataManager.Store(value);
        }

        /// <summary>
        /// Only the in-memory list changes. The stored entry stays, so a later InilizationTemplate
        /// adds the template back as a user template.
        /// </summary>
        public void RemoveTemplate(TermTemplate termTemplate)
        {
           if(_templates.FirstOrDefault(q => q.Name == termTemplate.Name) != null)
            {
                _templates.Remove(termTemplate);
                TermTemplatesChanged?.Invoke(this, new TermTemplateChangedEventArgs(null, termTemplate));
            }
        }

        public void ClearSelectTermItems()
        {
            _selectedDescriptions.Clear();
            _selectedSummarys.Clear();
        }

        /// <summary>
        /// Description and summary are recorded separately, each only once. Two items with the same
        /// summary but different descriptions give two descriptions and one summary.
        /// </summary>
        public void AddSelectedTermItem(TermItem termItem)
        {
            var summary = termItem.Summary;
            var description = termItem.Description;

            if (!_selectedDescriptions.Contains(description))
            {
                _selectedDescriptions.Add(description);
            }

            if (!_selectedSummarys.Contains(summary))
            {
                _selectedSummarys.Add(summary);
            }

        }

        /// <summary>
        /// Because of the shared deduplication, removing one of two items that share a summary also
        /// drops that summary from the selection.
        /// </summary>
        public void RemoveSelectedTermItem(TermItem termItem)
        {
            var summary = termItem.Summary;
            var description = termItem.Description;

            if (_selectedDescriptions.Contains(description))
            {
                _selectedDescriptions.Remove(description);
            }

            if (_selectedSummarys.Contains(summary))
            {
                _selectedSummarys.Remove(summary);
            }
        }

        /// <summary>
        /// Handlers run synchronously before the clear, so they see the full selection, and the
        /// next selection starts empty.
        /// </summary>
        public void FinishSelectedTermItem()
        {
            SelectTermCompleted?.Invoke(this, new TermSelectedArgs(_selectedDescriptions, _selectedSummarys));
            ClearSelectTermItems();
        }

        public void SelectedTemplateChange()
        {
            SelectedTemplateChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnTermItemChanged(string summary)
        {
            TermItemChanged?.Invoke(this, new TermItemChangedEventArgs(summary));
        }

        private void OnKeyWordChanged(string keyword)
        {
            TermKeyWordChanged?.Invoke(this, new TermKeyWordChangedEventArgs(keyword));
        }

        /// <summary>
        /// Exports every category of the selected template, system and user. Returns false only
        /// when serialization yields no text. File.Create overwrites an existing file, and file
        /// errors reach the caller.
        /// </summary>
        public bool ExportTemplate(string fileName)
        {
            var strJson = JsonHelper.SerializerToJsonString<IList<TermCategory>>(SelectedTemplate.Categories, true);
            if (string.IsNullOrEmpty(strJson))
            {
                return false;
            }

            using (FileStream fileStream = File.Create(fileName))
            {
                using (StreamWriter writer = new StreamWriter(fileStream))
                {
                    writer.Write(strJson);
                }
            }
            return true;
        }

        public void SetKeyBoardClick(string keyValue)
        {
            TermKeyBoardClick?.Invoke(this, new TermKeyBoardArgs(keyValue));
        }

        /// <summary>
        /// 导入扫描可编辑Sign
        /// </summary>
        /// <param name="signRootPath"></param>
        private void InitializeSigns(string signRootPath)
        {
            // Without a folder, SignValues stays empty. The folder is expected to contain
            // Sign.json.
            if (string.IsNullOrEmpty(signRootPath))
            {
                return;
            }

            var signFilePath = Path.Combine(signRootPath, "Sign.json");

            if (File.Exists(signFilePath))
            {
               var sign = JsonHelper.DeserializerJsonResult<Sign>(File.ReadAllText(signFilePath));

                // Values are appended as read, so duplicates in the file are kept.
                foreach (var item in sign.Signs)
                {
                    ((IList<string>)SignValues).Add(item);
                }
            }
        }

        /// <summary>
        /// Reads the legacy layout: root TermType, then DiagnoseTerm elements with a Type
        /// attribute, then Category, Application and Item elements, each named by a Name attribute.
        /// Description items become TermItems with an empty summary, and Summary items become
        /// undefined summaries. Applications are added even when their Type matches neither, and
        /// then they are empty.
        /// </summary>
        private  void ParseXmlTerm(string filePath, TermTemplate termTemplate)
        {
            var doc = XDocument.Load(filePath);
            try
            {
                var typeElement = doc.Element("TermType");
                if (typeElement != null)
                {
                    var terms = typeElement.Elements("DiagnoseTerm");
                    foreach (var termElement in terms)
                    {
                        var categores = termElement.Elements("Category");
                        foreach (var cateElement in categores)
                        {
                            var newCategory = new TermCategory(cateElement.Attribute("Name")?.Value, TermElementLevel.User);

                            var applications = cateElement.Elements("Application");
                            foreach (var appElement in applications)
                            {
                                var newApplication = new TermApplication(appElement.Attribute("Name")?.Value, TermElementLevel.User);
                                var items = appElement.Elements("Item");
                                foreach (var itemElement in items)
                                {
                                    // The Type is taken from the enclosing DiagnoseTerm element,
                                    // not the item, so all items under one DiagnoseTerm get the
                                    // same kind.
                                    if (termElement.Attribute("Type")?.Value == "Description")
                                    {
                                        var newItem = new TermItem(itemElement.Attribute("Name")?.Value, "", TermElementLevel.User);
                                        newApplication.AddItem(newItem, TermElementLevel.User);
                                    }
                                    else if (termElement.Attribute("Type")?.Value == "Summary")
                                    {
                                        newApplication.AddUnfinedSummary(new TermElement(itemElement.Attribute("Name")?.Value));
                                    }
                                }
                                newCategory.AddApplication(newApplication, TermElementLevel.User);
                            }
                            termTemplate.AddCategory(newCategory, TermElementLevel.User);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Parse old user defined terms of xml Exception:{e}");
            }
        }
        /// <summary>
        /// Dispose does nothing, so closing leaves all state and event subscribers in place.
        /// </summary>
        public void Close()
        {
            Dispose();
        }

        public void Dispose()
        {
            // nothing to do
        }
        /// <summary>
        /// SignValues is filled only in the constructor, so signs cleared here are not restored.
        /// InilizationTemplate refills templates. _selectedTemplate still points at the previous
        /// template until it is reassigned.
        /// </summary>
        public void ClearCache()
        {
            _templates.Clear();
            ((IList<string>)SignValues).Clear();
        }

        #endregion
    }
}
