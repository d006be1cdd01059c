/*
 * Reads typed style values from a flow document's resources by key. It falls back to a
 * caller-given default when the document is null or the key does not resolve to the exact expected
 * type. Grid lengths and thicknesses take their defaults as strings and convert them with the WPF
 * type converters; brushes and doubles take typed defaults, and styles fall back to null.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Alsaren.Modules.ArchiveModule.View.Reports
{
    /// <summary>
    /// 报告样式的相应辅助方法
    /// </summary>
    class ReportStyleUtility
    {
        /// <summary>
        /// 转化GridLength类型的样式数据
        /// </summary>
        /// <param name="flowDocument">报告文档资源</param>
        /// <param name="resouceKey">报告文档样式资源键值</param>
        /// <param name="defaultValue">报告文档样式默认值</param>
        /// <returns>返回GridLength类型的结果</returns>
        public static GridLength ParseGridLength(FlowDocument flowDocument, string resouceKey, string defaultValue)
        {
            if (flowDocument != null)
            {
                object resource = flowDocument.TryFindResource(resouceKey);
                if (resource is GridLength)
                {
                    return (GridLength)resource;
                }
            }
            // A resource of another type under the key, such as the string "Auto", is ignored. The
            // default string "Auto" converts to an auto-sized GridLength and "*" to one star,
            // while a string the converter cannot read makes ConvertFrom throw.
            var converter = new GridLengthConverter();
            return (GridLength)converter.ConvertFrom(defaultValue);
        }

        /// <summary>
        /// 转化Thickness类型的样式数据
        /// </summary>
        /// <param name="flowDocument">报告文档资源</param>
        /// <param name="resouceKey">报告文档样式资源键值</param>
        /// <param name="defaultValue">报告文档样式默认值</param>
        /// <returns>返回Thickness类型的结果</returns>
        public static Thickness ParseThickness(FlowDocument flowDocument, string resouceKey, string defaultValue)
        {
            if (flowDocument != null)
            {
                object resource = flowDocument.TryFindResource(resouceKey);
                if (resource is Thickness)
                {
                    return (Thickness)resource;
                }
            }
            // ThicknessConverter accepts one, two or four numbers; "10,5" gives a left and right
            // of 10 and a top and bottom of 5.
            var converter = new ThicknessConverter();
            return (Thickness)converter.ConvertFrom(defaultValue);
        }

        /// <summary>
        /// 转化Brush类型的样式数据
        /// </summary>
        /// <param name="flowDocument">报告文档资源</param>
        /// <param name="resouceKey">报告文档样式资源键值</param>
        /// <param name="defaultValue">报告文档样式默认值</param>
        /// <returns>返回Brush类型的结果</returns>
        public static Brush ParseBrush(FlowDocument flowDocument, string resouceKey, Brush defaultValue)
        {
            if (flowDocument != null)
            {
                // Because of the as cast, any Brush subclass found under the key is returned as it
                // is.
                var brush = flowDocument.TryFindResource(resouceKey) as Brush;
                if (brush != null)
                {
                    return brush;
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// 转化Style类型的样式数据
        /// </summary>
        /// <param name="flowDocument">报告文档资源</param>
        /// <param name="resouceKey">报告文档样式资源键值</param>
        /// <returns>返回Style类型的结果</returns>
        public static Style ParseStyle(FlowDocument flowDocument, string resouceKey)
        {
            if (flowDocument != null)
            {
                var style = flowDocument.TryFindResource(resouceKey) as Style;
                if (style != null)
                {
                    return style;
                }
            }
            // Callers get null when the document is null or the key holds no Style.
            return null;
        }

        /// <summary>
        /// 得到浮点数类型的样式数据
        /// </summary>
        /// <param name="flowDocument">报告文档资源</param>
        /// <param name="resouceKey">报告文档样式资源键值</param>
        /// <param name="defaultValue">报告文档样式默认值</param>
        /// <returns>返回浮点数类型的结果</returns>
        public static double ParseDouble(FlowDocument flowDocument, string resouceKey, double defaultValue)
        {
            if (flowDocument != null)
            {
                // Only a boxed double passes this test, so an int resource such as 5 fails and the
                // default is used instead. The lookup runs twice, once to test and once to read.
                if (flowDocument.TryFindResource(resouceKey) is Double)
                {
                    return (Double)flowDocument.TryFindResource(resouceKey);
                }
            }
            return defaultValue;
        }
    }
}
