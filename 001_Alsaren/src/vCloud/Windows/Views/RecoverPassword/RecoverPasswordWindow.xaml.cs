using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Alsaren.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.RecoverPassword;
using Alsaren.vCloud.Common.Client.Shared.Managers;
// using Alsaren.vCloud.Common.Client.Shared.Managers.UserLoginService; (declared by no version; nothing used from it)
// using Alsaren.vCloud.Common.Client.Services; (declared by no version; nothing used from it)
using vCloud.Windows.Properties;
// using vCloud.Windows.ViewModels; (declared by no version; nothing used from it)

namespace vCloud.Windows.Views.RecoverPassword
{
    /// <summary>
    /// 修改密码窗口
    /// </summary>
    public partial class RecoverPasswordWindow : ModalWindow
    {
        #region Constructor
        /// <summary>
        /// 修改密码窗口实例化函数 。
        /// Recover password window instantiation function。
        /// </summary>
        public RecoverPasswordWindow()
            : base(true, null)
        {
            this.InitializeComponent();
            // The English logo bitmap must exist as a resource; if it is missing or not a
            // BitmapImage, the as-cast yields null and no logo is shown.
            LogoImage.Source= this.FindResource("LiveWithLogoEnglishBitmap") as BitmapImage;
            ViewModel = new RecoverPasswordPageViewModel();
            // The view model closes this window through ClosedRequest, not through a direct
            // reference.
            ViewModel.ClosedRequest += this.OnClose;
            this.DataContext = ViewModel;
            // The header bar is the element the base window treats as caption.
            this.CaptionElements = new[] { HeaderBar };

        }
        #endregion
        #region Private Method
        private void OnClose(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion
    }
}
