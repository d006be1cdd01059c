/*
 * Backs the digital signature section of a report template editor with a list of signature
 * choices, the current choice and a delete command. The list starts with two translated
 * placeholder entries, followed by the signatures the report template manager returns. A new image
 * can be read from disk and saved under a name, replacing any entry that has that name. Changing
 * SelectedItem calls UpdateReportTemplateInfo, and the UpdateTemplateInfo override writes the
 * chosen name into the template's DigitalSignatureSection, or removes that section when the chosen
 * item has no image bytes. Update goes the other way and picks the item whose name the template
 * stores.
 */
using System.IO;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.ViewModels
{
    public class DigitalSignatureSectionViewModel : SectionViewModelBase
    {
        #region Membership

        /// <summary>
        /// Resolved once from AppManager in the constructor and used only to fetch the stored
        /// signatures.
        /// </summary>
        private readonly IReportTemplateManager _reportTemplateManager;

        private DigitalSignatureItemViewModel _selectedItem;

        #endregion

        #region Public Properties

        public ObservableCollection<DigitalSignatureItemViewModel> ItemsSource { get; }

        public DigitalSignatureItemViewModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (value != _selectedItem)
                {
                    _selectedItem = value;
                    OnPropertyChanged(() => SelectedItem);
                    // Each new selection is pushed to the template; assigning the item that is
                    // already selected does nothing.
                    UpdateReportTemplateInfo();
                }
            }
        }

        public ICommand DeleteCommand { get; private set; }

        #endregion

        #region Constructor an Destructor

        public DigitalSignatureSectionViewModel(int index, ReportTemplateInfo reportTemplateInfo)
            : base(string.Empty, index, reportTemplateInfo, ReportSectionType.DigitalSignature)
        {
            _reportTemplateManager = AppManager.Instance.GetManager<IReportTemplateManager>();

            // The two placeholders come first, so FirstOrDefault on this list gives the
            // "NoDigitalSignature" entry unless something has removed it.
            ItemsSource = new ObservableCollection<DigitalSignatureItemViewModel>
            {
                new DigitalSignatureItemViewModel(TranslateHelper.Translate("NoDigitalSignature"), false),
                new DigitalSignatureItemViewModel(TranslateHelper.Translate("SelectDigitalSignature"), false),
            };

            LoadImageSources();
            // Assigned through the property, so the initial choice also goes through
            // UpdateReportTemplateInfo.
            SelectedItem = ItemsSource.FirstOrDefault();

            DeleteCommand = new RelayCommand(OnDelete);
        }

        #endregion

        #region Public Methods

        public void AddToItemsSource(string name, string fullPath)
        {
            // A null or empty path is ignored: nothing is read, saved or selected.
            if (string.IsNullOrEmpty(fullPath))
            {
                return;
            }

            // The extension keeps its dot, e.g. "C:\sig\a.png" gives ".png". A file name with no
            // extension gives an empty string.
            var fileExtension = Path.GetExtension(fullPath);

            // ReadAllBytes loads the whole file, and a missing or unreadable path throws here,
            // before any existing item is touched.
            var item = new DigitalSignatureItemViewModel(new DigitalSignatureImage
            {
                Id = name,
                ImageBytes = global::System.IO.File.ReadAllBytes(fullPath),
                FileExtension = fileExtension
            }, true);

            // Names are compared with ordinal string equality, so adding "Sig" twice replaces the
            // first entry, while "sig" would sit beside it.
            var oldItem = ItemsSource.FirstOrDefault(s => s.Name == name);
            if (oldItem != null)
            {
                oldItem.Delete();
                ItemsSource.Remove(oldItem);
            }

            // The new item is saved after the old one is deleted, then appended to the end of the
            // list and selected.
            item.Save();

            ItemsSource.Add(item);
            SelectedItem = item;
        }

        #endregion

        #region Private Methods

        private void OnDelete(object args)
        {
            if (args is DigitalSignatureItemViewModel item)
            {
                // The selection moves to the first entry before the item is deleted and removed.
                if (SelectedItem == item)
                {
                    SelectedItem = ItemsSource.FirstOrDefault();
                }

                item.Delete();
                ItemsSource.Remove(item);
            }
        }

        private void LoadImageSources()
        {
            // Stored signatures are appended after the placeholders, in the order the manager
            // returns them.
            var signatures = _reportTemplateManager.GetAllDigitalSignatures();
            foreach (var signature in signatures)
            {
                ItemsSource.Add(new DigitalSignatureItemViewModel(signature, true));
            }
        }

        #endregion

        #region Implements SectionViewModelBase

        public override void Update(ReportTemplateInfo reportTemplateInfo)
        {
            // The flag stays set for the whole reload, including the SelectedItem and Index
            // assignments, and is cleared at the end.
            IsReportTemplateInfoUpdated = true;

            ReportTemplateInfo = reportTemplateInfo;
            // Only the first DigitalSignature-type section counts, and only if it is a
            // DigitalSignatureSection; otherwise the first list entry is selected.
            if (ReportTemplateInfo.Sections.FirstOrDefault(s => s.SectionType == ReportSectionType.DigitalSignature) is DigitalSignatureSection digitalSignatureInfo)
            {
                // FirstOrDefault gives null when no listed item carries the stored name.
                SelectedItem = ItemsSource.FirstOrDefault(s => s.Name == digitalSignatureInfo.DigitalSignatue);
                Index = digitalSignatureInfo.Index;
            }
            else
            {
                SelectedItem = ItemsSource.FirstOrDefault();
            }

            IsReportTemplateInfoUpdated = false;
        }

        #endregion

        #region BaseMemberOverride

        protected override void UpdateTemplateInfo()
        {
            // An item without image bytes means no signature, so every DigitalSignature-type
            // section is removed.
            if (SelectedItem.ImageBytes == null)
            {
                ReportTemplateInfo.Sections.RemoveAll(s => s.SectionType == ReportSectionType.DigitalSignature);
                return;
            }

            // An existing section is reused and only its name changes, while a new one takes this
            // view model's Index when it is created.
            if (!(ReportTemplateInfo.Sections.FirstOrDefault(s => s.SectionType == ReportSectionType.DigitalSignature) is DigitalSignatureSection section))
            {
                section = new DigitalSignatureSection { Index = Index };
                ReportTemplateInfo.Sections.Add(section);
            }

            section.DigitalSignatue = SelectedItem.Name;
        }

        #endregion
    }
}
