/*
 * Presents one application category of a probe slot as a bindable list of ApplicationViewModel
 * items, built from the category's ApplicationInfo list with hidden entries left out. The
 * constructor fills the list, with special ordering for the category named "User Defined".
 * OnIsActiveChanged refills the list only if it is empty at that moment. A drag-and-drop command
 * moves items within the list. RefreshApplications announces the category through a static event,
 * which every subscriber receives whichever instance raises it.
 */
namespace Alsaren.Modules.ProbApplicationModule.View
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;

    using Alsaren.Infrastructure.Commands;
    using Alsaren.Infrastructure.CustomEventArgs;
    using Alsaren.Infrastructure.ViewModels;
    using Alsaren.Models.Base.ProbeAndApplications;

    /// <summary>
    /// Carries the category model whose applications were refreshed to ApplicationsRefreshed
    /// subscribers.
    /// </summary>
    public class ApplicationsRefreshedEventArgs : EventArgs
    {
        public ApplicationsRefreshedEventArgs(ApplicationCategoryInfo categoryInfo)
        {
            this.CategoryInfo = categoryInfo;
        }

        public ApplicationCategoryInfo CategoryInfo { get; private set; }
    }

    public class ApplicationCategoryViewModel : ActivableViewModel
    {
        /// <summary>
        /// Static, so a handler attached once hears refreshes from every category instance, and the
        /// event keeps that handler referenced until it is removed.
        /// </summary>
        public static event EventHandler<ApplicationsRefreshedEventArgs> ApplicationsRefreshed;

        #region Construction

        public ApplicationCategoryViewModel(ProbeSlotViewModel probeSlot, ApplicationCategoryInfo categoryInfo)
        {
            this.ProbeSlot = probeSlot;
            this.CategoryInfo = categoryInfo;

            this.Applications = new ObservableCollection<ApplicationViewModel>();

            this.Description = this.CategoryInfo.Name;

            this.Applications.Clear();

            // Exact, case-sensitive match on the category name; any other name takes the plain
            // path, which keeps the model's order.
            bool userDefined = categoryInfo.Name == "User Defined";

            if (userDefined)
            {
                //// Put user defined items at top
                var userAppList = this.CategoryInfo.Applications.FindAll(x => x.IsUserDefined);
                // Ordinal sort by Id, so for example Ids "B2", "a1" and "A3" come out as "A3",
                // "B2", "a1", because upper-case letters sort before lower-case ones.
                userAppList.Sort((x1, x2) => string.Compare(x1.Id, x2.Id, StringComparison.Ordinal));

                // Non-user-defined entries keep their model order and are appended after all
                // user-defined ones; hidden entries of both groups are skipped.
                var appList = this.CategoryInfo.Applications.FindAll(x => !x.IsUserDefined);
                foreach (var applicationInfo in userAppList)
                {
                    if (applicationInfo.IsHidden)
                    {
                        continue;
                    }
                    this.Applications.Add(new ApplicationViewModel(this, applicationInfo));
                }

                foreach (var applicationInfo in appList)
                {
                    if (applicationInfo.IsHidden)
                    {
                        continue;
                    }
                    this.Applications.Add(new ApplicationViewModel(this, applicationInfo));
                }
            }
            else
            {
                foreach (var application in categoryInfo.Applications)
                {
                    if (application.IsHidden)
                    {
                        continue;
                    }
                    this.Applications.Add(new ApplicationViewModel(this, application));
                }
            }

            this.ItemDroppedCommand = new Command("ItemDropped", this.OnItemDroppedCommandExecuted);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Acts only when the argument is ItemDroppedEventArgs with two non-negative, different
        /// indexes and the source element's DataContext is an ApplicationCategoryViewModel.
        /// </summary>
        private void OnItemDroppedCommandExecuted(object obj)
        {
            var e = obj as ItemDroppedEventArgs;

            if (e != null && e.CurrentIndex >= 0 && e.PreviousIndex >= 0 && e.CurrentIndex != e.PreviousIndex)
            {
                var previousIndex = e.PreviousIndex;
                var currentIndex = e.CurrentIndex;

                //// Make sure the data change is came from current category
                var targetCategory = ((FrameworkElement)e.Source).DataContext as ApplicationCategoryViewModel;

                if (targetCategory != null)
                {
                    // Remove, then insert at the target index: with [A, B, C, D], a drop from 0 to
                    // 2 removes A to give [B, C, D] and inserts it at 2, giving [B, C, A, D].
                    var movedItem = this.Applications[previousIndex];
                    this.Applications.Remove(movedItem);
                    this.Applications.Insert(currentIndex, movedItem);
                }
            }
        }

        #endregion

        #region overridden methods

        /// <summary>
        /// Refills the list only when it is empty, in plain model order without the
        /// user-defined-first ordering and skipping hidden entries; a non-empty list is left
        /// untouched on any activation change.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            if (this.Applications.Count == 0)
            {
                foreach (var application in this.CategoryInfo.Applications)
                {
                    if (application.IsHidden)
                    {
                        continue;
                    }

                    this.Applications.Add(new ApplicationViewModel(this, application));
                }
            }
        }

        #endregion
       
        #region Refresh Applications

        /// <summary>
        /// Raises the static ApplicationsRefreshed event with this category's model. The handler is
        /// copied to a local first, so a subscriber removed between the null check and the call
        /// cannot cause a null invocation.
        /// </summary>
        public void RefreshApplications()
        {
            EventHandler<ApplicationsRefreshedEventArgs> handler = ApplicationsRefreshed;
            if (handler != null)
            {
                handler(this, new ApplicationsRefreshedEventArgs(this.CategoryInfo));
            }
        }

        #endregion
        public ObservableCollection<ApplicationViewModel> Applications { get; private set; }

        public ApplicationCategoryInfo CategoryInfo { get; private set; }

        public ProbeSlotViewModel ProbeSlot { get; private set; }

        public Command ItemDroppedCommand { get; private set; }

        /// <summary>
        /// Counts items whose IsVisible is true; it is computed on each read and raises no change
        /// notification of its own.
        /// </summary>
        public int VisibleApplications
        {
            get
            {
                return this.Applications.Count(x => x.IsVisible);
            }
        }
    }
}
