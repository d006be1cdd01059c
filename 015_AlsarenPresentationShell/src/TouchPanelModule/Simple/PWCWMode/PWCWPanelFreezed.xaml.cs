/*
 * Code-behind for the PWCW sub-panel registered first under the Freezed state. It loads its XAML
 * layout and tags itself with the Freezed view mode.
 */
#region Using

using System.Windows;
using System.Windows.Controls;

using Alsaren.Modules.TouchPanelModule.CommonPanel;
using ResourceManager = Alsaren.Infrastructure.ResourceManager;

using Alsaren.Presentation.Controls.Commons;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure;

#endregion

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.PWCWMode
{
    public partial class PWCWPanelFreezed : ModeSubPanel
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PWCWPanelFreezed"/> class.
        /// </summary>
        public PWCWPanelFreezed()
        {
            this.InitializeComponent();
            PanelMode = PanelViewModeEnum.Freezed;
        }

        #endregion
    }
}
