/*
 * Normal-view sub-panel for the P view touch panel, with a private converter that makes an element
 * visible only when two bound flags are both true.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
using Alsaren.Infrastructure;

namespace Alsaren.Presentation.Shell.TouchPanelModule.PView
{
    /// <summary>
    /// PViewPanelNormal.xaml 的交互逻辑
    /// </summary>
    public partial class PViewPanelNormal : Controls.Commons.ModeSubPanel
    {
        #region Construction

        public PViewPanelNormal()
        {
            // The converter is added before InitializeComponent so that XAML lookups of this key
            // find it while the markup loads.
            this.Resources.Add("BoolsToVisibilityConverter", new BoolsToVisibilityConverter());

            InitializeComponent();

            this.PanelMode = Infrastructure.Enums.PanelViewModeEnum.Normal;
        }

        #region Inner Class

        private class BoolsToVisibilityConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                try
                {
                    // Any count other than exactly two values gives Collapsed, for example a
                    // binding with three sources.
                    if (values.Length == 2)
                    {
                        // Both flags must be true for Visible: (true, true) shows the element,
                        // while (true, false) hides it.
                        if ((bool) values[0] && (bool) values[1])
                        {
                            return Visibility.Visible;
                        }
                        return Visibility.Collapsed;
                    }
                    return Visibility.Collapsed;
                }
                catch (Exception ex)
                {
                    // A value that cannot be unboxed to bool, such as null or an unset binding
                    // value, throws here, is logged and hides the element.
                    Logger.WriteLineError("BoolsToVisibilityConverter, ex:{0}.", ex);
                    return Visibility.Collapsed;
                }
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }

        #endregion

        #endregion
    }
}
