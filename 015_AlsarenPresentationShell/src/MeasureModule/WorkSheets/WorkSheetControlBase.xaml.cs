/*
 * Base class for worksheet controls that exposes, as dependency properties, what a derived
 * worksheet's XAML binds to. This covers two item sources (OB and normal), four column collections
 * (OB items, normal items, OB statistics, OB BPS), and visibilities, template selectors and header
 * styles for these groups. Changing any of the four visibility properties routes through one
 * static callback into the virtual UpdateVisibility, which is empty here. The constructor gives
 * each instance fresh column collections before any binding or markup can touch them. Two scroll
 * offset properties are taken over from AlsarenScrollViewer.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.MeasureModule.WorkSheets
{
    /// <summary>
    /// Holds no logic apart from the constructor and the visibility callback; derived worksheets
    /// get their shared state only through these properties.
    /// </summary>
    public class WorkSheetControlBase : UserControl
    {
        /// <summary>
        /// Defaults to Collapsed; a change reaches UpdateVisibility through the shared callback.
        /// </summary>
        public static readonly DependencyProperty IsOBItemsVisibleProperty = DependencyProperty.Register(
            "IsOBItemsVisible", typeof(Visibility), typeof(WorkSheetControlBase), new PropertyMetadata(Visibility.Collapsed, OnItemsIsVisiblePropertyChanged));
        /// <summary>
        /// The only visibility property here whose default is Visible; like the other three, a
        /// change runs UpdateVisibility.
        /// </summary>
        public static readonly DependencyProperty IsNormalItemsVisibleProperty = DependencyProperty.Register(
            "IsNormalItemsVisible", typeof(Visibility), typeof(WorkSheetControlBase), new PropertyMetadata(Visibility.Visible, OnItemsIsVisiblePropertyChanged));
        /// <summary>
        /// Null by default and registered without a change callback, so swapping selectors never
        /// runs UpdateVisibility.
        /// </summary>
        public static readonly DependencyProperty OBItemsDataTemplateSelectorProperty =
            DependencyProperty.Register("OBItemsDataTemplateSelector", typeof(DataTemplateSelector), typeof(WorkSheetControlBase), new PropertyMetadata(null));
        public static readonly DependencyProperty NormalItemsDataTemplateSelectorProperty =
            DependencyProperty.Register("NormalItemsDataTemplateSelector", typeof(DataTemplateSelector), typeof(WorkSheetControlBase), new PropertyMetadata(null));
        /// <summary>
        /// A single container style is exposed, unlike the per-group template selectors and header
        /// styles; it is null by default and has no callback.
        /// </summary>
        public static readonly DependencyProperty ItemContainerStyleProperty =
            DependencyProperty.Register("ItemContainerStyle", typeof(Style), typeof(WorkSheetControlBase), new PropertyMetadata(null));
        /// <summary>
        /// Null by default and has no callback; the class itself never reads it.
        /// </summary>
        public static readonly DependencyProperty TreeListViewStyleProperty =
            DependencyProperty.Register("TreeListViewStyle", typeof(Style), typeof(WorkSheetControlBase), new PropertyMetadata(null));
        /// <summary>
        /// Each instance receives its own column collections in the constructor, so adding columns
        /// on one worksheet does not change them for other worksheets.
        /// </summary>
        public static readonly DependencyProperty OBItemsColumnsProperty =
            DependencyProperty.Register("OBItemsColumns", typeof(GridViewColumnCollection), typeof(WorkSheetControlBase), new PropertyMetadata(new GridViewColumnCollection()));
        /// <summary>
        /// The metadata default is one collection created when the type is initialised; the
        /// constructor's SetCurrentValue is what gives each instance a separate one.
        /// </summary>
        public static readonly DependencyProperty NormalItemsColumnsProperty =
            DependencyProperty.Register("NormalItemsColumns", typeof(GridViewColumnCollection), typeof(WorkSheetControlBase), new PropertyMetadata(new GridViewColumnCollection()));
        /// <summary>
        /// Typed as IEnumerable, so any collection can be bound; it stays null until set and has no
        /// change callback.
        /// </summary>
        public static readonly DependencyProperty ObItemsSourceProperty =
            DependencyProperty.Register("ObItemsSource", typeof(IEnumerable), typeof(WorkSheetControlBase), new PropertyMetadata(null));
        /// <summary>
        /// The normal-items counterpart of ObItemsSource, also null until set.
        /// </summary>
        public static readonly DependencyProperty NormalItemsSourceProperty =
            DependencyProperty.Register("NormalItemsSource", typeof(IEnumerable), typeof(WorkSheetControlBase), new PropertyMetadata(null));
        /// <summary>
        /// Header style for the OB group, null by default; the normal and BPS groups each have
        /// their own.
        /// </summary>
        public static readonly DependencyProperty OBItemsBackgroundColumnHeaderStyleProperty =
            DependencyProperty.Register("OBItemsBackgroundColumnHeaderStyle", typeof(Style), typeof(WorkSheetControlBase), new PropertyMetadata(null));
        public static readonly DependencyProperty NormalItemsBackgroundColumnHeaderStyleProperty =
            DependencyProperty.Register("NormalItemsBackgroundColumnHeaderStyle", typeof(Style), typeof(WorkSheetControlBase), new PropertyMetadata(null));
        /// <summary>
        /// Shares the scroll viewer's property, including its default value, rather than
        /// registering a new one.
        /// </summary>
        public static readonly DependencyProperty NormalizedVerticalOffsetProperty =
            AlsarenScrollViewer.NormalizedVerticalOffsetProperty.AddOwner(typeof(WorkSheetControlBase));
        /// <summary>
        /// Also taken over via AddOwner, so its metadata comes from AlsarenScrollViewer rather than
        /// from this class.
        /// </summary>
        public static readonly DependencyProperty BindingableNormalizedVerticalOffsetProperty =
            AlsarenScrollViewer.BindingableNormalizedVerticalOffsetProperty.AddOwner(typeof(WorkSheetControlBase));

        /// <summary>
        /// The third visibility property on the shared callback, Collapsed by default; it behaves
        /// like the IsXxxVisible ones despite the different naming.
        /// </summary>
        public static readonly DependencyProperty OBStatisticsVisibilityProperty = DependencyProperty.Register(
            "OBStatisticsVisibility", typeof(Visibility), typeof(WorkSheetControlBase), new PropertyMetadata(Visibility.Collapsed, OnItemsIsVisiblePropertyChanged));

        /// <summary>
        /// Registered under the exact name OBStatisticsColums, which XAML bindings and property
        /// paths must match.
        /// </summary>
        public static readonly DependencyProperty OBStatisticsColumsProperty =
            DependencyProperty.Register("OBStatisticsColums", typeof(GridViewColumnCollection), typeof(WorkSheetControlBase), new PropertyMetadata(new GridViewColumnCollection()));

        /// <summary>
        /// Like the other column properties, it gets a per-instance collection in the constructor.
        /// </summary>
        public static readonly DependencyProperty OBBPSColumnsProperty =
            DependencyProperty.Register("OBBPSColumns", typeof(GridViewColumnCollection), typeof(WorkSheetControlBase), new PropertyMetadata(new GridViewColumnCollection()));

        /// <summary>
        /// The fourth visibility property wired to the shared callback; it defaults to Collapsed.
        /// </summary>
        public static readonly DependencyProperty OBBPSVisibilityProperty = DependencyProperty.Register(
            "OBBPSVisibility", typeof(Visibility), typeof(WorkSheetControlBase), new PropertyMetadata(Visibility.Collapsed, OnItemsIsVisiblePropertyChanged));

        /// <summary>
        /// Template selector for the BPS group, null by default with no callback.
        /// </summary>
        public static readonly DependencyProperty OBBPSDataTemplateSelectorProperty =
            DependencyProperty.Register("OBBPSDataTemplateSelector", typeof(DataTemplateSelector), typeof(WorkSheetControlBase), new PropertyMetadata(null));

        /// <summary>
        /// Header style for the BPS group, null by default.
        /// </summary>
        public static readonly DependencyProperty OBBPSItemsBackgroundColumnHeaderStyleProperty =
            DependencyProperty.Register("OBBPSItemsBackgroundColumnHeaderStyle", typeof(Style), typeof(WorkSheetControlBase), new PropertyMetadata(null));

        /// <summary>
        /// Replaces all four column defaults on every new instance, so columns added to one
        /// worksheet stay on that worksheet.
        /// </summary>
        public WorkSheetControlBase()
        {
            // SetCurrentValue changes the effective value without making it a local value, so a
            // style setter or a binding applied later can still supply a different collection.
            this.SetCurrentValue(OBItemsColumnsProperty, new GridViewColumnCollection());
            this.SetCurrentValue(NormalItemsColumnsProperty, new GridViewColumnCollection());
            this.SetCurrentValue(OBStatisticsColumsProperty, new GridViewColumnCollection());
            this.SetCurrentValue(OBBPSColumnsProperty, new GridViewColumnCollection());
        }

        /// <summary>
        /// CLR wrapper only; XAML and bindings set the dependency property directly, so any logic
        /// added to these accessors would be skipped by them.
        /// </summary>
        public Visibility IsOBItemsVisible
        {
            get
            {
                return (Visibility)this.GetValue(IsOBItemsVisibleProperty);
            }
            set
            {
                this.SetValue(IsOBItemsVisibleProperty, value);
            }
        }

        public Visibility IsNormalItemsVisible
        {
            get
            {
                return (Visibility)this.GetValue(IsNormalItemsVisibleProperty);
            }
            set
            {
                this.SetValue(IsNormalItemsVisibleProperty, value);
            }
        }

        public DataTemplateSelector OBItemsDataTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)this.GetValue(OBItemsDataTemplateSelectorProperty);
            }
            set
            {
                this.SetValue(OBItemsDataTemplateSelectorProperty, value);
            }
        }

        public DataTemplateSelector NormalItemsDataTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)this.GetValue(NormalItemsDataTemplateSelectorProperty);
            }
            set
            {
                this.SetValue(NormalItemsDataTemplateSelectorProperty, value);
            }
        }

        public Style ItemContainerStyle
        {
            get
            {
                return (Style)this.GetValue(ItemContainerStyleProperty);
            }
            set
            {
                this.SetValue(ItemContainerStyleProperty, value);
            }
        }

        public Style TreeListViewStyle
        {
            get
            {
                return (Style)this.GetValue(TreeListViewStyleProperty);
            }
            set
            {
                this.SetValue(TreeListViewStyleProperty, value);
            }
        }

        /// <summary>
        /// The getter returns the live collection, so adding columns changes this instance's
        /// collection in place without raising a property change.
        /// </summary>
        public GridViewColumnCollection OBItemsColumns
        {
            get
            {
                return (GridViewColumnCollection)this.GetValue(OBItemsColumnsProperty);
            }
            set
            {
                this.SetValue(OBItemsColumnsProperty, value);
            }
        }

        public GridViewColumnCollection NormalItemsColumns
        {
            get
            {
                return (GridViewColumnCollection)this.GetValue(NormalItemsColumnsProperty);
            }
            set
            {
                this.SetValue(NormalItemsColumnsProperty, value);
            }
        }

        public IEnumerable ObItemsSource
        {
            get
            {
                return (IEnumerable)this.GetValue(ObItemsSourceProperty);
            }
            set
            {
                this.SetValue(ObItemsSourceProperty, value);
            }
        }

        public IEnumerable NormalItemsSource
        {
            get
            {
                return (IEnumerable)this.GetValue(NormalItemsSourceProperty);
            }
            set
            {
                this.SetValue(NormalItemsSourceProperty, value);
            }
        }

        public Style OBItemsBackgroundColumnHeaderStyle
        {
            get
            {
                return (Style)this.GetValue(OBItemsBackgroundColumnHeaderStyleProperty);
            }
            set
            {
                this.SetValue(OBItemsBackgroundColumnHeaderStyleProperty, value);
            }
        }

        public Style NormalItemsBackgroundColumnHeaderStyle
        {
            get
            {
                return (Style)this.GetValue(NormalItemsBackgroundColumnHeaderStyleProperty);
            }
            set
            {
                this.SetValue(NormalItemsBackgroundColumnHeaderStyleProperty, value);
            }
        }

        public double NormalizedVerticalOffset
        {
            get { return (double)this.GetValue(NormalizedVerticalOffsetProperty); }
            set { this.SetValue(NormalizedVerticalOffsetProperty, value); }
        }

        public double BindingableNormalizedVerticalOffset
        {
            get { return (double)this.GetValue(BindingableNormalizedVerticalOffsetProperty); }
            set { this.SetValue(BindingableNormalizedVerticalOffsetProperty, value); }
        }

        public Visibility OBStatisticsVisibility
        {
            get
            {
                return (Visibility)this.GetValue(OBStatisticsVisibilityProperty);
            }
            set
            {
                this.SetValue(OBStatisticsVisibilityProperty, value);
            }
        }

        /// <summary>
        /// The wrapper keeps the OBStatisticsColums spelling of the registered property.
        /// </summary>
        public GridViewColumnCollection OBStatisticsColums
        {
            get
            {
                return (GridViewColumnCollection)this.GetValue(OBStatisticsColumsProperty);
            }
            set
            {
                this.SetValue(OBStatisticsColumsProperty, value);
            }
        }

        public Visibility OBBPSVisibility
        {
            get
            {
                return (Visibility)this.GetValue(OBBPSVisibilityProperty);
            }
            set
            {
                this.SetValue(OBBPSVisibilityProperty, value);
            }
        }

        public GridViewColumnCollection OBBPSColumns
        {
            get
            {
                return (GridViewColumnCollection)this.GetValue(OBBPSColumnsProperty);
            }
            set
            {
                this.SetValue(OBBPSColumnsProperty, value);
            }
        }

        public DataTemplateSelector OBBPSDataTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)this.GetValue(OBBPSDataTemplateSelectorProperty);
            }
            set
            {
                this.SetValue(OBBPSDataTemplateSelectorProperty, value);
            }
        }

        public Style OBBPSItemsBackgroundColumnHeaderStyle
        {
            get
            {
                return (Style)this.GetValue(OBBPSItemsBackgroundColumnHeaderStyleProperty);
            }
            set
            {
                this.SetValue(OBBPSItemsBackgroundColumnHeaderStyleProperty, value);
            }
        }

        /// <summary>
        /// Static callback shared by the four visibility properties. WPF calls it only when the
        /// effective value changes, so assigning the current value again does not run
        /// UpdateVisibility.
        /// </summary>
        private static void OnItemsIsVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast check skips the call when the property is set on some other
            // DependencyObject.
            WorkSheetControlBase control = d as WorkSheetControlBase;
            if (control != null)
            {
                control.UpdateVisibility();
            }
        }

        /// <summary>
        /// Empty hook that derived worksheets override to react after a visibility property
        /// changes. It is not called for the default values at construction, so the initial state
        /// reaches it only once a value changes.
        /// </summary>
        protected virtual void UpdateVisibility()
        {

        }
    }
}
