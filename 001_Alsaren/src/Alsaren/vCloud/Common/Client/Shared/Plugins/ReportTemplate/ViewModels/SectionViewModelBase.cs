/*
 * Keeps one report-section view model in step with a shared ReportTemplateInfo in both directions.
 * Update copies a section's index, name and enabled state from the template while
 * IsReportTemplateInfoUpdated is set, so UpdateReportTemplateInfo skips the write-back that the
 * property setters would otherwise trigger. Changing Name, IsShowName or IsEnabled calls the
 * subclass's UpdateTemplateInfo and raises ReportTemplateInfoUpdated. MoveUp and MoveDown swap
 * this section with its neighbour, both in the page's Sections list and in the template's section
 * indexes.
 */
using System;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.ViewModels
{
    public abstract class SectionViewModelBase : ViewModel, IDisposable
    {
        /// <summary>
        /// True only while Update runs; during that time UpdateReportTemplateInfo does nothing, so
        /// template values applied to the properties are not written back.
        /// </summary>
        public bool IsReportTemplateInfoUpdated { get; set; } = false;
        public event EventHandler ReportTemplateInfoUpdated;

        /// <summary>
        /// Used when the template section has an empty name, because the Name setter ignores empty
        /// values.
        /// </summary>
        protected string DefaultName { get; set; }
        public ReportSectionType SectionType { get; set; }

        private readonly IUIManager _uiManager;
        private int _index;

        public int Index
        {
            get
            {
                return _index;
            }

            set
            {
                if (_index != value)
                {
                    _index = value;
                    OnPropertyChanged(() => Index);
                }
            }
        }

        private string _name;

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                // Null or empty names are dropped and Name keeps its last value.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(() => Name);
                    UpdateReportTemplateInfo();
                }
            }
        }

        private bool _isShowName;

        public bool IsShowName
        {
            get
            {
                return _isShowName;
            }

            set
            {
                if (_isShowName != value)
                {
                    _isShowName = value;
                    OnPropertyChanged(() => IsShowName);
                    UpdateReportTemplateInfo();
                }
            }
        }

        public ButtonCommand MoveUpCommand { get; }

        public ButtonCommand MoveDownCommand { get; }

        protected ReportTemplateInfo ReportTemplateInfo { get; set; }

        protected SectionViewModelBase(string name, int index, ReportTemplateInfo reportTemplateInfo, ReportSectionType reportSectionType)
        {
            SectionType = reportSectionType;
            DefaultName = name;
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            ReportTemplateInfo = reportTemplateInfo;
            // Backing fields are set directly, so construction raises no change notifications and
            // writes nothing into the template.
            _name = name;
            _index = index;
            _isShowName = true;
            MoveUpCommand = new ButtonCommand(MoveUp, "MoveUp", null);
            MoveDownCommand = new ButtonCommand(MoveDown, "MoveDown", null);
        }

        public virtual void Update(ReportTemplateInfo reportTemplateInfo)
        {
            IsReportTemplateInfoUpdated = true;
            ReportTemplateInfo = reportTemplateInfo;
            // The section is looked up by type only and the first match is taken; if there is
            // none, this section is shown as disabled.
            var section = ReportTemplateInfo.Sections.FirstOrDefault(s => s.SectionType == SectionType);
            if (section != null)
            {
                Index = section.Index;
                IsEnabled = true;
                // A stored empty name means the title is hidden: a section saved with a null Name
                // comes back as DefaultName with IsShowName false.
                if (string.IsNullOrEmpty(section.Name))
                {
                    Name = DefaultName;
                    IsShowName = false;
                }
                else
                {
                    Name = section.Name;
                    IsShowName = true;
                }
            }
            else
            {
                IsEnabled = false;
            }

            IsReportTemplateInfoUpdated = false;
        }

        abstract protected void UpdateTemplateInfo();

        /// <summary>
        /// Pushes the new enabled state to the template through UpdateReportTemplateInfo, unless
        /// Update is in progress.
        /// </summary>
        protected override void OnIsEnabledChanged()
        {
            base.OnIsEnabledChanged();
            UpdateReportTemplateInfo();
        }

        private void MoveDown(object args)
        {
            if (args is ReportTemplatePageViewModel viewModel)
            {
                // The last list position cannot move further down; the check assumes Index equals
                // this item's position in viewModel.Sections.
                if (Index == viewModel.Sections.Count - 1)
                {
                    _uiManager.ShowMessageBox("Warning", "AlreadyLastChannel", MessageBoxButtonEnum.Ok, null);
                    return;
                }

                // With Index 2, the neighbour at 3 takes index 2 and this item is removed from
                // position 2, so the neighbour slides into that slot; Index then becomes 3 and the
                // item is reinserted at position 3.
                var currentSection = viewModel.Sections.FirstOrDefault(s => s.Index == Index + 1);
                if (currentSection != null)
                {
                    currentSection.Index = Index;
                }

                viewModel.Sections.RemoveAt(Index);
                UpdateReportSectionInfoIndex(Index, Index + 1);
                Index += 1;
                viewModel.Sections.Insert(Index, this);
                ReportTemplateInfoUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Swaps the indexes of the template sections at oldIndex and newIndex. Both are looked up
        /// before either changes, otherwise the second lookup could find the section just moved.
        /// </summary>
        private void UpdateReportSectionInfoIndex(int oldIndex, int newIndex)
        {
            var currentSection = ReportTemplateInfo.Sections.FirstOrDefault(s => s.Index == oldIndex);
            var newIndexSection = ReportTemplateInfo.Sections.FirstOrDefault(s => s.Index == newIndex);
            if (currentSection != null)
            {
                currentSection.Index = newIndex;
            }

            if (newIndexSection != null)
            {
                newIndexSection.Index = oldIndex;
            }
        }

        private void MoveUp(object args)
        {
            if (args is ReportTemplatePageViewModel viewModel)
            {
                // Index 1 is treated as the top, so a section there shows a warning instead of
                // moving up.
                if (Index == 1)
                {
                    _uiManager.ShowMessageBox("Warning", "AlreadyFirstChannel", MessageBoxButtonEnum.Ok, null);
                    return;
                }

                var currentSection = viewModel.Sections.FirstOrDefault(s => s.Index == Index - 1);
                if (currentSection != null)
                {
                    currentSection.Index = Index;
                }

                viewModel.Sections.RemoveAt(Index);
                UpdateReportSectionInfoIndex(Index, Index - 1);
                Index -= 1;
                viewModel.Sections.Insert(Index, this);
                // Raised directly because changing Index does not go through
                // UpdateReportTemplateInfo.
                ReportTemplateInfoUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        public void UpdateReportTemplateInfo()
        {
            if (!IsReportTemplateInfoUpdated)
            {
                UpdateTemplateInfo();
                ReportTemplateInfoUpdated?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
