/*
 * Picks a role-specific teaching view once a view model arrives: the page view model's current
 * role view model decides whether an expert, assistant or student view is added, and that view
 * gets the role view model as its DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
//using Alsaren.vCloud.Common.Client.Commands;
//using Alsaren.vCloud.Common.Client.Shared.Plugins.Measure.Configuration;
//using Alsaren.vCloud.Common.Client.Shared.Plugins.Measure.PubSubEvents;
//using Alsaren.vCloud.Common.Client.Shared.Plugins.MultipleWindow.Views;
//using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.PubSubEvents;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
//using Alsaren.vCloud.Common.Client.ViewModels;
//using Alsaren.vCloud.Common.Client.Views;
//using Alsaren.vCloud.Common.Storage.ViewModel;
//using Alsaren.vCloud.ReportTemplate.ViewModel;
//using Alsaren.vCloud.Video.Management.ViewModel;
//using Alsaren.vCloud.Video.Management.Views;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// TeachingView.xaml 的交互逻辑
    /// </summary>
    public partial class TeachingView : ClientContentView
    {
        /// <summary>
        /// Set on each view model change; null when the view model is not a TeachingPageViewModel,
        /// and SetRoleView reads it only after that check.
        /// </summary>
        private TeachingPageViewModel _teachingPageViewModel;
        public TeachingView()
        {
            InitializeComponent();
        }

        protected override void OnViewModelChanged()
        {
            base.OnViewModelChanged();
            // Using "as" gives null instead of throwing, so other view model types add no role
            // view.
            _teachingPageViewModel = ViewModel as TeachingPageViewModel;
            if (_teachingPageViewModel != null)
            {
                // CurrentRoleViewModel must be non-null here, since GetType is called on it.
                SetRoleView(_teachingPageViewModel.CurrentRoleViewModel.GetType());
            } 
        }

        private void SetRoleView(Type viewModelType)
        {
            // These are exact type matches, so a subclass of a role view model, or any other type,
            // adds no view.
            if (viewModelType.Equals(typeof(ExpertViewModel)))
            {
                AddChild(new ExpertView
                {
                    DataContext = _teachingPageViewModel.CurrentRoleViewModel,
                });
            }
            else if (viewModelType.Equals(typeof(AssistantViewModel)))
            {
                AddChild(new AssistantView
                {
                    DataContext = _teachingPageViewModel.CurrentRoleViewModel,
                });
            }
            else if (viewModelType.Equals(typeof(StudentViewModel)))
            {
                AddChild(new StudentView
                {
                    DataContext = _teachingPageViewModel.CurrentRoleViewModel,
                });
            }
        }
    }
}
