/*
 * Provides a WPF user-control base for worksheets that show two groups of items, an OB group and a
 * normal group. Each group has its own visibility, item source, column collection, data template
 * selector and header style, all held in dependency properties. Changing either visibility
 * property goes through one static callback to the virtual UpdateVisibility, which does nothing
 * here, so a derived control overrides it to apply the change to its own views. The constructor
 * swaps the shared default column collections for fresh ones per instance. Two scroll-offset
 * properties are taken from AlsarenScrollViewer with AddOwner so they can also be set or bound on
 * this control.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Alsaren.Presentation.Controls.Primitives;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.WorkSheets
{
    /// <summary>
    /// 自定义统计，结构化报告信息基类
    /// </summary>
    public class WorkSheetControlBase : UserControl
    {
        /// <summary>
        /// 是否显示夹层手术条目
        /// </summary>
        public Visibility IsOBItemsVisible
        {
            // Defaults to Collapsed, so the OB group starts hidden. A set that changes the
            // effective value raises OnItemsIsVisiblePropertyChanged and then UpdateVisibility;
            // setting the same value again raises nothing.
            get { return (Visibility)GetValue(IsOBItemsVisibleProperty); }
            set { SetValue(IsOBItemsVisibleProperty, value); }
        }

        /// <summary>
        /// 是否现实常规条目
        /// </summary>
        public Visibility IsNormalItemsVisible
        {
            // Defaults to Visible, the opposite of the OB group, and shares the same change
            // callback, so toggling either group ends in the same UpdateVisibility override.
            get { return (Visibility)GetValue(IsNormalItemsVisibleProperty); }
            set { SetValue(IsNormalItemsVisibleProperty, value); }
        }

        /// <summary>
        /// 夹层手术条目DataTemplateSelector
        /// </summary>
        public DataTemplateSelector OBItemsDataTemplateSelector
        {
            // Registered with empty metadata, so it reads null until a style, binding or caller
            // supplies a selector; NormalItemsDataTemplateSelector behaves the same way.
            get { return (DataTemplateSelector)GetValue(OBItemsDataTemplateSelectorProperty); }
            set { SetValue(OBItemsDataTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// 常规条目DataTemplateSelector
        /// </summary>
        public DataTemplateSelector NormalItemsDataTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(NormalItemsDataTemplateSelectorProperty); }
            set { SetValue(NormalItemsDataTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// TreelistView容器样式 
        /// </summary>
        public Style ItemContainerStyle
        {
            // Defaults to null like the other Style properties here and has no change callback, so
            // assigning it does not call UpdateVisibility.
            get { return (Style)GetValue(ItemContainerStyleProperty); }
            set { SetValue(ItemContainerStyleProperty, value); }
        }

        /// <summary>
        /// TreeListView样式
        /// </summary>
        public Style TreeListViewStyle
        {
            get { return (Style)GetValue(TreeListViewStyleProperty); }
            set { SetValue(TreeListViewStyleProperty, value); }
        }

        /// <summary>
        /// 夹层手术栏
        /// </summary>
        public GridViewColumnCollection OBItemsColumns
        {
            // Returns the collection the constructor created for this instance, unless a local
            // value or a binding has since replaced it; columns added to it are not shared with
            // other worksheets.
            get { return (GridViewColumnCollection)GetValue(OBItemsColumnsProperty); }
            set { SetValue(OBItemsColumnsProperty, value); }
        }

        /// <summary>
        /// 常规栏
        /// </summary>
        public GridViewColumnCollection NormalItemsColumns
        {
            get { return (GridViewColumnCollection)GetValue(NormalItemsColumnsProperty); }
            set { SetValue(NormalItemsColumnsProperty, value); }
        }

        /// <summary>
        /// 夹层手术条目
        /// </summary>
        public IEnumerable ObItemsSource
        {
            // Defaults to null and, unlike the visibility properties, has no change callback, so
            // replacing the source does not call UpdateVisibility.
            get { return (IEnumerable)GetValue(ObItemsSourceProperty); }
            set { SetValue(ObItemsSourceProperty, value); }
        }

        /// <summary>
        /// 常规条目
        /// </summary>
        public IEnumerable NormalItemsSource
        {
            get { return (IEnumerable)GetValue(NormalItemsSourceProperty); }
            set { SetValue(NormalItemsSourceProperty, value); }
        }

        /// <summary>
        /// 夹层手术条目栏头部背景样式
        /// </summary>
        public Style OBItemsBackgroundColumnHeaderStyle
        {
            get { return (Style)GetValue(OBItemsBackgroundColumnHeaderStyleProperty); }
            set { SetValue(OBItemsBackgroundColumnHeaderStyleProperty, value); }
        }

        /// <summary>
        /// 常规条目栏头部背景样式
        /// </summary>
        public Style NormalItemsBackgroundColumnHeaderStyle
        {
            get { return (Style)GetValue(NormalItemsBackgroundColumnHeaderStyleProperty); }
            set { SetValue(NormalItemsBackgroundColumnHeaderStyleProperty, value); }
        }

        /// <summary>
        /// Derived worksheets set up their own content; this base declares the shared bindable
        /// settings and gives each instance its own column collections.
        /// </summary>
        public WorkSheetControlBase()
        {
            // The registered default for both column properties is one GridViewColumnCollection
            // created once in static metadata, and WPF hands that same object to every instance
            // that has no value of its own. Without these two lines, every worksheet would add its
            // columns to one shared collection. SetCurrentValue leaves the value source unchanged,
            // so a style setter or binding in markup still takes precedence.
            SetCurrentValue(OBItemsColumnsProperty, new GridViewColumnCollection());
            SetCurrentValue(NormalItemsColumnsProperty, new GridViewColumnCollection());
        }

        /// <summary>
        /// Is OBItemsVisible DependencyProperty
        /// </summary>
        public static readonly DependencyProperty IsOBItemsVisibleProperty = DependencyProperty.Register("IsOBItemsVisible", typeof(Visibility), typeof(WorkSheetControlBase), new PropertyMetadata(Visibility.Collapsed, OnItemsIsVisiblePropertyChanged));

        /// <summary>
        /// Is NormalItemsVisible DependencyProperty
        /// </summary>
        public static readonly DependencyProperty IsNormalItemsVisibleProperty = DependencyProperty.Register("IsNormalItemsVisible", typeof(Visibility), typeof(WorkSheetControlBase), new PropertyMetadata(Visibility.Visible, OnItemsIsVisiblePropertyChanged));

        /// <summary>
        /// OBItemsDataTemplateSelector DependencyProperty
        /// </summary>
        public static readonly DependencyProperty OBItemsDataTemplateSelectorProperty = DependencyProperty.Register("OBItemsDataTemplateSelector", typeof(DataTemplateSelector), typeof(WorkSheetControlBase), new PropertyMetadata());

        /// <summary>
        /// NormalItemsDataTemplateSelector DependencyProperty
        /// </summary>
        public static readonly DependencyProperty NormalItemsDataTemplateSelectorProperty = DependencyProperty.Register("NormalItemsDataTemplateSelector", typeof(DataTemplateSelector), typeof(WorkSheetControlBase), new PropertyMetadata());

        /// <summary>
        /// ItemContainerStyle DependencyProperty
        /// </summary>
        public static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register("ItemContainerStyle", typeof(Style), typeof(WorkSheetControlBase), new PropertyMetadata(null));

        /// <summary>
        /// TreeListViewStyle DependencyProperty
        /// </summary>
        public static readonly DependencyProperty TreeListViewStyleProperty = DependencyProperty.Register("TreeListViewStyle", typeof(Style), typeof(WorkSheetControlBase), new PropertyMetadata(null));

        /// <summary>
        /// OBItemsColumns DependencyProperty
        /// </summary>
        public static readonly DependencyProperty OBItemsColumnsProperty = DependencyProperty.Register("OBItemsColumns", typeof(GridViewColumnCollection), typeof(WorkSheetControlBase), new PropertyMetadata(new GridViewColumnCollection()));

        /// <summary>
        /// NormalItemsColumns DependencyProperty
        /// </summary>
        public static readonly DependencyProperty NormalItemsColumnsProperty = DependencyProperty.Register("NormalItemsColumns", typeof(GridViewColumnCollection), typeof(WorkSheetControlBase), new PropertyMetadata(new GridViewColumnCollection()));

        /// <summary>
        /// OBItemsSource DependencyProperty
        /// </summary>
        public static readonly DependencyProperty ObItemsSourceProperty = DependencyProperty.Register("ObItemsSource", typeof(IEnumerable), typeof(WorkSheetControlBase), new PropertyMetadata(null));

        /// <summary>
        /// NormalItemsSource DependencyProperty
        /// </summary>
        public static readonly DependencyProperty NormalItemsSourceProperty = DependencyProperty.Register("NormalItemsSource", typeof(IEnumerable), typeof(WorkSheetControlBase), new PropertyMetadata(null));

        /// <summary>
        /// OBItemsBackgroundColumnHeaderStyle DependencyProperty
        /// </summary>
        public static readonly DependencyProperty OBItemsBackgroundColumnHeaderStyleProperty = DependencyProperty.Register("OBItemsBackgroundColumnHeaderStyle", typeof(Style), typeof(WorkSheetControlBase), new PropertyMetadata(null));

        /// <summary>
        /// NormalItemsBackgroundColumnHeaderStyle DependencyProperty
        /// </summary>
        public static readonly DependencyProperty NormalItemsBackgroundColumnHeaderStyleProperty = DependencyProperty.Register("NormalItemsBackgroundColumnHeaderStyle", typeof(Style), typeof(WorkSheetControlBase), new PropertyMetadata(null));

        /// <summary>
        /// NormalizedVerticalOffset DependencyProperty
        /// </summary>
        public static readonly DependencyProperty NormalizedVerticalOffsetProperty = AlsarenScrollViewer.NormalizedVerticalOffsetProperty.AddOwner(typeof(WorkSheetControlBase));

        /// <summary>
        /// BindingableNormalizedVerticalOffset DependencyProperty
        /// </summary>
        public static readonly DependencyProperty BindingableNormalizedVerticalOffsetProperty = AlsarenScrollViewer.BindingableNormalizedVerticalOffsetProperty.AddOwner(typeof(WorkSheetControlBase));

        /// <summary>
        /// Backed by the same DependencyProperty as
        /// AlsarenScrollViewer.NormalizedVerticalOffsetProperty through AddOwner, so its name and
        /// default metadata come from that registration, and the getter's cast relies on that
        /// property holding a double.
        /// </summary>
        public double NormalizedVerticalOffset
        {
            get { return (double)GetValue(NormalizedVerticalOffsetProperty); }
            set { SetValue(NormalizedVerticalOffsetProperty, value); }
        }

        /// <summary>
        /// Same arrangement for the bindable variant; apart from these wrappers, nothing in this
        /// class reads or writes either offset.
        /// </summary>
        public double BindingableNormalizedVerticalOffset
        {
            get { return (double)GetValue(BindingableNormalizedVerticalOffsetProperty); }
            set { SetValue(BindingableNormalizedVerticalOffsetProperty, value); }
        }

        /// <summary>
        /// Static because WPF change callbacks live in static metadata; it receives the instance in
        /// d and forwards to the instance-level virtual method. Both visibility properties use it,
        /// and it passes on neither which property changed nor the old and new values, so an
        /// override must read IsOBItemsVisible and IsNormalItemsVisible itself.
        /// </summary>
        private static void OnItemsIsVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WorkSheetControlBase workSheetControlBase = d as WorkSheetControlBase;
            // If d is not a WorkSheetControlBase, the change is ignored.
            if (workSheetControlBase != null)
            {
                // 更新TreelistView的显示
                workSheetControlBase.UpdateVisibility();
            }
        }

        /// <summary>
        /// 更新TreelistView的显示
        /// </summary>
        protected virtual void UpdateVisibility()
        {
        }
    }
}
