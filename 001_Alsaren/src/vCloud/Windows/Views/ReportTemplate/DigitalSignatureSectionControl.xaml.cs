/*
 * Handles the signature picker of a report template's signature section. Choosing the entry whose
 * name matches the translated "SelectDigitalSignature" text opens an image file dialog and then a
 * naming page, and the named image is added to the section view model's items. Cancelling either
 * step puts the combo box back on its first item.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.ViewModels;

namespace vCloud.Windows.Views.ReportTemplate
{
    /// <summary>
    /// DigitalSignatureSectionControl.xaml 的交互逻辑
    /// </summary>
    public partial class DigitalSignatureSectionControl : UserControl
    {
        public DigitalSignatureSectionControl()
        {
            InitializeComponent();
        }
        private async void OnDigitalSignatureChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores senders that are not combo boxes and selections that are not signature
            // items, such as a cleared selection.
            if (!(sender is ComboBox comboBox ) || !(comboBox.SelectedItem is DigitalSignatureItemViewModel selectedItem) )
            {
                return;
            }

            //如果点击选择数字签名选择图片
            if (selectedItem.Name == TranslateHelper.Translate("SelectDigitalSignature"))
            {
                var dia = new OpenFileDialog
                {
                    Title = TranslateHelper.Translate("ChooseImages"),
                    Filter = string.Format("{0}|*.bmp;*.jpg;*.png;*.jpeg", TranslateHelper.Translate("ImageMessage")),
                    FilterIndex = 1,
                    Multiselect = false
                };
                if (dia.ShowDialog() == true)
                {
                    if (!(DataContext is DigitalSignatureSectionViewModel digitalSignatureSectionViewModel))
                        return;

                    DigitalSignatureNamePageViewModel dialogViewModel = new DigitalSignatureNamePageViewModel();

                    // Awaited, so the result below is read only after the naming page closes.
                    await AppManager.Instance.GetManager<IUIManager>().ShowPageAsync<IDigitalSignatureNamePageViewModel>(dialogViewModel, false, true);

                    // Only Submit adds the name and the chosen file path. Any other result resets
                    // the selection to the first item, or to null if the list is empty.
                    if (dialogViewModel.Result == ModalPageResult.Submit)
                        digitalSignatureSectionViewModel.AddToItemsSource(dialogViewModel.Name, dia.FileName);
                    else
                        comboBox.SelectedItem = digitalSignatureSectionViewModel.ItemsSource.FirstOrDefault();
                }
                else if (DataContext is DigitalSignatureSectionViewModel sectionViewModel)
                {
                    comboBox.SelectedItem = sectionViewModel.ItemsSource.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Marks each wheel event over the combo box as handled in its preview phase, so the
        /// bubbling MouseWheel event never reaches ordinary handlers on the combo box or its
        /// ancestors.
        /// </summary>
        private void OnDigitalSignatureComboBoxPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
        }
    }
}
