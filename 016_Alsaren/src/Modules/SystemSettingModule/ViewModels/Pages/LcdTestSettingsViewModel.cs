/*
 * Provides the LCD test page in system settings. It wraps a single LcdTestUtility, builds one
 * group from it, and offers an exit command whose visibility follows the utility's selection.
 * Choosing a test image raises LcdTestSelectedItemChanged, which shows the exit button. Executing
 * the button clears the selection, and the same event then hides it again.
 */
using System;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.SystemSettingModule.ViewModels.Specials;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Pages
{
    /// <summary>
    /// LCD test page view model.
    /// </summary>
    public class LcdTestSettingsViewModel : ListPageViewModel
    {
        #region Fields

        private readonly LcdTestUtility _lcdTestUtility;

        #endregion

        #region Properties

        public static string ParameterKeyLcdTest = "LCDTest";

        /// <summary>
        /// Close LCD Test mode command.
        /// </summary>
        public Infrastructure.Commands.ButtonCommand CloseLcdTest { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public LcdTestSettingsViewModel(string description, LcdTestUtility lcdTestUtility, SystemSettingWindowViewModel parent)
            : base(description, parent)
        {
            // The utility has to exist before CreateParameters and the event subscription run,
            // because both use it.
            if (lcdTestUtility == null)
            {
                throw new ArgumentNullException("lcdTestUtility", @"LcdTestUtility is null!");
            }

            _lcdTestUtility = lcdTestUtility;
            // This has to run after _lcdTestUtility is assigned, because the group is built from
            // it; the override is sealed, so this constructor call cannot reach a subclass
            // override.
            CreateParameters();
            // The button starts hidden and becomes visible only while a test image is selected.
            CloseLcdTest = new Infrastructure.Commands.ButtonCommand("ExitTest", OnExecuteCloseLcdTest, null, null)
            {
                Description = "ExitTest",
                IsEnabled = true,
                IsVisible = false,
                Icon = Infrastructure.Enums.IconEnum.ImageDisplay_ExitZoom
            };
            // The utility keeps a reference to this view model through this handler for as long as
            // the subscription exists.
            _lcdTestUtility.LcdTestSelectedItemChanged += OnLcdTestSelectedItemChanged;
        }

        #endregion

        #region Overrides of ViewModel

        /// <summary>
        /// Save page settings.
        /// </summary>
        public override bool Save()
        {
            // The page has nothing to persist, so saving always reports success.
            return true;
        }

        #endregion

        #region Overrides of ListPageViewModel

        /// <summary>
        /// Checks if any value changed.
        /// </summary>
        public override bool CheckValueIfChanged()
        {
            // The page never reports pending changes.
            return false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Handle close LCD test event.
        /// </summary>
        private void OnExecuteCloseLcdTest(object e)
        {
            // Clearing the selection goes through the SelectedItem setter, which stops the
            // auto-close timer and raises the event that hides this button.
            _lcdTestUtility.SelectedItem = null;
        }

        /// <summary>
        /// Handle LcdTestSelectedItemChanged event of LcdTestUtility.
        /// </summary>
        private void OnLcdTestSelectedItemChanged(object sender, EventArgs e)
        {
            // A null or empty selection hides the exit button; any other value shows it.
            CloseLcdTest.IsVisible = !string.IsNullOrEmpty(_lcdTestUtility.SelectedItem);
        }

        protected sealed override void CreateParameters()
        {
            // The group shares this page's utility instance, so selections made in the group reach
            // OnLcdTestSelectedItemChanged.
            var lcdTestGroup = new LcdTestGroupViewModel(ParameterKeyLcdTest, _lcdTestUtility);
            GroupViewModels.Add(lcdTestGroup);
        }

        #endregion
    }
}
