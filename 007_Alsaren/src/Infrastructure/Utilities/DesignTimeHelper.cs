/*
 * Decides once whether code runs inside a XAML designer, by reading the default value of the
 * IsInDesignMode dependency property as registered for FrameworkElement.
 */
using System.ComponentModel;
using System.Windows;

namespace Alsaren.Infrastructure.Utilities
{
    /// <summary>
    /// 设计时辅助类
    /// </summary>
    public class DesignTimeHelper
    {
        private static bool? _isInDesignMode;
        /// <summary>
        /// 判断是否在设计时
        /// !! 设计时XAML里的RelativeSource Mode=FindAncestor无法找到，要判断一下是否在设计时
        /// </summary>
        public static bool IsInDesignMode
        {
            get
            {
                // The descriptor lookup runs only on first access. The nullable field keeps the
                // result from then on.
                if (!_isInDesignMode.HasValue)
                {
                    var prop = DependencyPropertyDescriptor.FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(FrameworkElement));
                    _isInDesignMode = (bool)prop.Metadata.DefaultValue;
                }
                return _isInDesignMode.Value;
            }
        }

    }
}
