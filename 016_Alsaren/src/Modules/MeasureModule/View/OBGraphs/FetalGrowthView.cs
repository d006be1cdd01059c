/*
 * Base class for fetal growth graph views. It builds the measure-table choices for the author
 * selected on the parent ObGraphViewModel. When the choice changes, it loads that table and asks
 * the subclass to redraw through UpdateGraph. It also makes sure that at most one view among the
 * parent's FetalGrowthViews has its config window open. Opening a window closes the sibling
 * windows first and then calls PreConfigWindowOpen. Closing it through the command also calls
 * AfterManuallyCloseConfigWindow.
 */
namespace Alsaren.Modules.MeasureModule.View.OBGraphs
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Infrastructure.Commands;
    using Alsaren.Infrastructure.ViewModels;
    using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
    using Alsaren.Modules.MeasureModule.OBGraphs;

    public abstract class FetalGrowthView : NotificationObject
    {
        /// <summary>
        /// Measure nomenclatures to drop from each author's supported list once the list is built.
        /// An author missing from this dictionary keeps all of its tables. Hadlock is handled by
        /// its own branch, so it never reaches this lookup.
        /// </summary>
        private static readonly Dictionary<string, string[]> ExcludeTables = new Dictionary<string, string[]>
        {
            { "Jeanty", new[] { "CRL", "FIB", "RAD" } },
            { "Nelson", new[] { "CRL" } },
            { "Osaka", new[] { "CRL" } },
            { "Paris", new[] { "CRL" } },
            { "Robinson", new[] { "CRL" } },
            { "Shinozuka.1", new[] { "CRL" } },
            { "Tokyo", new[] { "CRL", "GS" } },
            { "Shinozuka.2", new[] { "AC", "EFW" } },
            { "Yarkoni", new[] { "CLAV" } }
        };

        private bool _isConfigWindowOpen;

        protected ObGraphViewModel GraphViewModel { get; private set; }

        protected IMeasureService MeasureService { get; private set; }

        protected OBTable SelectedTable { get; set; }

        public ChoicesViewModel<OBTableDescription> SupportedMeasureNomenclature { get; private set; }

        public ButtonCommand SwitchConfigState { get; private set; }

        public bool IsConfigWindowOpen
        {
            get
            {
                return _isConfigWindowOpen;
            }
            set
            {
                // Because of this guard, setting the same value again raises no notification and
                // does not call PreConfigWindowOpen a second time.
                if (_isConfigWindowOpen != value)
                {
                    _isConfigWindowOpen = value;
                    if (value)
                    {
                        // Siblings are set to false, so their setters never run this loop
                        // themselves. The result is that at most one view ends up open.
                        foreach (var view in GraphViewModel.FetalGrowthViews.Where(x => x != this))
                        {
                            view.IsConfigWindowOpen = false;
                        }

                        // This runs after the field is true and after the siblings are closed, but
                        // before the change notification is raised.
                        PreConfigWindowOpen();
                    }

                    RaiseIsConfigWindowOpenChanged();
                }
            }
        }

        public abstract void OnTableSelectionChanged();

        protected virtual void RaiseIsConfigWindowOpenChanged()
        {
            RaisePropertyChanged(() => IsConfigWindowOpen);
        }

        protected FetalGrowthView(ObGraphViewModel graphViewModel)
        {
            GraphViewModel = graphViewModel;
            this.MeasureService = ServiceManager.Instance.GetService<IMeasureService>();
            SwitchConfigState = new ButtonCommand("Config", OnSwitchConfigStateCommandExecute, null, null);
            SupportedMeasureNomenclature = new ChoicesViewModel<OBTableDescription>("MeasureItem");
            // Every selection change is routed to the handler below, which reloads the table and
            // redraws.
            SupportedMeasureNomenclature.SelectItemChanged += this.SupportedMeasureNomenclatureOnSelectItemChanged;
        }

        void SupportedMeasureNomenclatureOnSelectItemChanged(object sender, EventArgs e)
        {
            var currentTable = SupportedMeasureNomenclature.SelectedValue;
            // A null selection leaves the current table and graph unchanged. The table is reloaded
            // only when the description differs from the one already loaded, so selecting the same
            // item again causes no reload or redraw.
            if (currentTable != null && (this.SelectedTable == null || this.SelectedTable.Description != currentTable))
            {
                this.SelectedTable = OBTable.Load(currentTable);
                UpdateGraph();
            }
        }

        /// <summary>
        /// Adjusts the built list in place. For Hadlock, it points the first Femur-category CRL
        /// table at a file under the Graph subfolder. For any other author, it removes the
        /// nomenclatures listed in ExcludeTables.
        /// </summary>
        private static void SpecialProcessingForSpecificTables(NotificationList<OBTableDescription> supportedItems, string author)
        {
            if (author == "Hadlock")
            {
                for (int i = 0; i < supportedItems.Count; i++)
                {
                    OBTableDescription item = supportedItems[i];
                    if (item.Category == OBTableCategory.Femur && item.MeasureNomenclature == "CRL")
                    {
                        string Directory = System.IO.Path.Combine("OBTables", "Graph");
                        string path = item.FilePath;
                        // Replace rewrites every "OBTables" in the path, so "OBTables\x" becomes
                        // "OBTables\Graph\x". The Contains check stops a path that already has the
                        // subfolder from being redirected twice.
                        if (!path.Contains(Directory))
                        {
                            supportedItems[i] = new OBTableDescription(
                                path.Replace(@"OBTables", Directory),
                                item.Author,
                                item.MeasureNomenclature,
                                item.Category,
                                item.Species,
                                item.Priority);
                        }

                        // Stops at the first Femur CRL item, whether or not it was replaced.
                        break;
                    }
                }
            }
            else
            {
                string[] excludeTables;
                bool found = ExcludeTables.TryGetValue(author, out excludeTables);
                if (found)
                {
                    // The loop runs backwards so that RemoveAt does not shift items that have not
                    // been visited yet.
                    for (int i = supportedItems.Count - 1; i >= 0; i--)
                    {
                        if (excludeTables.Contains(supportedItems[i].MeasureNomenclature))
                        {
                            supportedItems.RemoveAt(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty list when no author is selected. Otherwise the list holds the FG
        /// tables, then the Femur tables not already covered by an FG nomenclature, then all Head
        /// tables without de-duplication. Author-specific adjustments are applied after that, and
        /// the list is sorted last.
        /// </summary>
        protected IReadableList<OBTableDescription> GetSupportedMeasureItems()
        {
            var supportedItems = new NotificationList<OBTableDescription>(null, 4);
            if (this.GraphViewModel.FetalGrowthTables.SelectedValue != null)
            {
                var measureService = ServiceManager.Instance.GetService<IMeasureService>();
                string currentAuthor = this.GraphViewModel.FetalGrowthTables.SelectedValue.Value;
                var regularTables = measureService.ObstetricDataProvider.GetTableDescriptions(OBTableCategory.FG, currentAuthor);
                var extraFemurTables = measureService.ObstetricDataProvider.GetTableDescriptions(OBTableCategory.Femur, currentAuthor).ToList();
                var extraHeadTables = measureService.ObstetricDataProvider.GetTableDescriptions(OBTableCategory.Head, currentAuthor).ToList();
                foreach (var table in regularTables)
                {
                    supportedItems.Add(table);
                    // When both categories have a table for the same nomenclature, the FG table
                    // wins. For example, if FG has FL and Femur has FL and FIB, only FIB is
                    // appended later.
                    for (int i = extraFemurTables.Count - 1; i >= 0; i--)
                    {
                        if (extraFemurTables[i].MeasureNomenclature == table.MeasureNomenclature)
                        {
                            extraFemurTables.RemoveAt(i);
                        }
                    }
                }

                supportedItems.AddRange(extraFemurTables);
                supportedItems.AddRange(extraHeadTables);
                SpecialProcessingForSpecificTables(supportedItems, currentAuthor);
                // Ordinal comparison sorts by character code, so it is case-sensitive and
                // uppercase letters come before lowercase ones.
                supportedItems.Sort((x, y) => String.Compare(x.Description, y.Description, StringComparison.Ordinal));
            }
            return supportedItems;
        }

        public abstract void UpdateFetusIndex(int selectedFetus);

        protected abstract void PreConfigWindowOpen();

        protected abstract void UpdateGraph();

        private void OnSwitchConfigStateCommandExecute(object args)
        {
            IsConfigWindowOpen = !IsConfigWindowOpen;
            // AfterManuallyCloseConfigWindow runs only when the command closes the window, not
            // when the window closes because another view opened its own.
            if (!IsConfigWindowOpen)
            {
                AfterManuallyCloseConfigWindow();
            }
        }

        protected virtual void AfterManuallyCloseConfigWindow()
        {
        }

        public abstract void OnGestationalAgeChanged();
        public abstract void OnValueFilterChanged();
    }
}
