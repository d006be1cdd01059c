/*
 * Base control for teaching list views. It caches its data context as an
 * AbstractTeachingTabItemViewModel, answers that view model's PDF upload request with a file
 * picker, and gives subclasses a scroll handler that runs SearchMoreCommand at the bottom of a
 * list.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
using Microsoft.Win32;
using Command = Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.ButtonCommand;

namespace vCloud.Windows.Views.Teaching
{
    public class RegularStandard :UserControl
    {
        /// <summary>
        /// Set on every data context change, and null when the new context is not this view model
        /// type.
        /// </summary>
        private AbstractTeachingTabItemViewModel _dataContext;
        public RegularStandard()
        {
            this.DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _dataContext = DataContext as AbstractTeachingTabItemViewModel;
            if (_dataContext != null)
            {
                // The view model raises this to ask the view for a file; the handler passes the
                // chosen path back through the callback.
                _dataContext.OnChildUploadPDF += OnChildUploadPDFInvoked;
            }
        }

        /// <summary>
        /// The callback gets the selected path, or an empty string when the dialog is cancelled or
        /// fails.
        /// </summary>
        private async void OnChildUploadPDFInvoked(Func<string, Task<bool>> obj)
        {
            string title = TranslateHelper.Translate("ImageFile");
            string temp = System.String.Empty;
            temp = ShowSelectFile(" " + title + "(*.pdf)|*.pdf; ", temp);
            if (obj != null)
            {
                await obj(temp);
            }
        }
        protected void List_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer sv = e.OriginalSource as ScrollViewer;
            if (sv != null)
            {
               // When the content fits, scroll back to the top so no stale offset remains.
               if (sv.ScrollableHeight == 0)
                {
                    sv.ScrollToTop();
                }

                if (sv.ScrollableHeight > 0)
                {
                    // Exact equality, so only an offset that matches the full scrollable height
                    // runs the command.
                    bool isBottom = sv.ScrollableHeight.Equals(sv.VerticalOffset);
                    if (isBottom)
                    {
                        ((Command)_dataContext.SearchMoreCommand).Execute(null);
                    }
                }
            }
        }

        /// <summary>
        /// 选择文件
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="initialDirectory"></param>
        /// <returns></returns>
        private string ShowSelectFile(string filter, string initialDirectory)
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.InitialDirectory = initialDirectory;
                dialog.RestoreDirectory = true;

                dialog.Filter = filter == null ? string.Empty : filter;
                // The result is ignored. A cancelled dialog leaves FileName empty, so an empty
                // string goes back to the caller.
                dialog.ShowDialog();
                return dialog.FileName;
            }
            catch (Exception er)
            {
                // Errors are logged and return an empty string, the same result as a cancel.
                Logger.WriteLineError($"ShowSelectFile error:{er}");
                return string.Empty;
            }
        }
    }
}
