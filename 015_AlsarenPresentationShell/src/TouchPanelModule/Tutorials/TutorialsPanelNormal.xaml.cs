/*
 * Code-behind for the tutorial sub-panel that TutorialsPanelCommon uses for both states; it only
 * loads its XAML and sets no panel mode.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Models.Base;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Tutorials
{
    /// <summary>
    /// Interaction logic for TutorialsPanelNormal.xaml
    /// </summary>
    public partial class TutorialsPanelNormal : ModeSubPanel
    {
        public TutorialsPanelNormal()
        {
            InitializeComponent();
        }

    }
}
