/*
 * A single-selection tab control built on MultiSelector. It keeps one ContentPresenter in the
 * template's PART_ItemsHolder panel for each tab that has been selected, and it collapses
 * presenters of unselected tabs rather than discarding them. Selection changes, item-collection
 * changes, template application and notifications from AlsarenTabItem all end in
 * UpdateSelectedItem. That method finds the selected container, creates or refreshes its
 * presenter, and then sets Visibility on every presenter. Until OnApplyTemplate has found the
 * panel, _itemsHolder is null and this presenter work is skipped. The read-only IsShowHeader value
 * is recomputed from ShowHeaderMinCount and the item count whenever either changes.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Presentation.Controls.Primitives
{
    /// <summary> 选项卡控件
    /// </summary>
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(AlsarenTabItem))]
    [TemplatePart(Name = "PART_ItemsHolder", Type = typeof(Panel))]
    public class AlsarenTabControl : System.Windows.Controls.Primitives.MultiSelector
        , System.Windows.Input.ICommandSource///命令源为其实现类的实例充当命令执行的目标。实例只要实现本接口就具备了为命令指定命令目标的功能
    {
        #region Data Proerties

        /// <summary>
        /// Defaults to null. GetContainerForItemOverride copies it into each new AlsarenTabItem,
        /// and CreateChildContentPresenter falls back to it when the tab's own template is null.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ContentTemplateProperty = System.Windows.DependencyProperty.Register("ContentTemplate", typeof(System.Windows.DataTemplate), typeof(AlsarenTabControl), new System.Windows.FrameworkPropertyMetadata(null));/// 获取或设置 ContentPresenter 的数据模板
        /// <summary>
        /// Follows the same copy-and-fallback path as ContentTemplate, for the template selector.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ContentTemplateSelectorProperty = System.Windows.DependencyProperty.Register("ContentTemplateSelector", typeof(System.Windows.Controls.DataTemplateSelector), typeof(AlsarenTabControl), new System.Windows.FrameworkPropertyMetadata(null));/// 根据自定义逻辑对于绑定到 ContentPresenter 的内容返回 DataTemplate
        public static readonly System.Windows.DependencyProperty CommandParameterProperty = System.Windows.DependencyProperty.Register("CommandParameter", typeof(object), typeof(AlsarenTabControl), new System.Windows.FrameworkPropertyMetadata(null));/// Command invocation parameter./// 定义命令参数依赖属性
        /// <summary>
        /// AlsarenTabItem.OnClick executes this command with the clicked tab's DataContext as the
        /// parameter, when an enabled, unselected tab is clicked.
        /// </summary>
        public static readonly System.Windows.DependencyProperty CommandProperty = System.Windows.DependencyProperty.Register("Command", typeof(System.Windows.Input.ICommand), typeof(AlsarenTabControl), new System.Windows.FrameworkPropertyMetadata(null));/// Command to invoke when pressed.
        public static readonly System.Windows.DependencyProperty CommandTargetProperty = System.Windows.DependencyProperty.Register("CommandTarget", typeof(System.Windows.IInputElement), typeof(AlsarenTabControl), new System.Windows.FrameworkPropertyMetadata(null));/// Target element to invoke Command on.

        /// <summary>
        /// 小于等于0时始终显示选项卡，否则项目数达到此值才显示选项卡
        /// </summary>
        public int ShowHeaderMinCount
        {
            get { return (int)GetValue(ShowHeaderMinCountProperty); }
            set { SetValue(ShowHeaderMinCountProperty, value); }
        }
        /// <summary>
        /// The default of -1 means headers always show. The callback recomputes IsShowHeader at
        /// once. For example, with a value of 2 and one item, IsShowHeader becomes false, and
        /// adding a second item turns it true through OnItemsChanged.
        /// </summary>
        public static readonly DependencyProperty ShowHeaderMinCountProperty =
            DependencyProperty.Register("ShowHeaderMinCount", typeof(int), typeof(AlsarenTabControl),
                new PropertyMetadata(-1, OnShowHeaderMinCountPropertyChanged));

        [Category("Appearance"), ReadOnly(true), Browsable(false)]
        public bool IsShowHeader
        {
            get { return (bool)GetValue(IsShowHeaderProperty); }
            private set { SetValue(IsShowHeaderProperty, value); }
        }
        /// <summary>
        /// Read-only for outside code and written only through SetIsShowHeader. Its default of true
        /// matches what UpdateIsShowHeader yields for the default ShowHeaderMinCount of -1.
        /// </summary>
        public static readonly DependencyPropertyKey IsShowHeaderPropertyKey =
            DependencyProperty.RegisterReadOnly("IsShowHeader", typeof(bool), typeof(AlsarenTabControl),
                new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty IsShowHeaderProperty = IsShowHeaderPropertyKey.DependencyProperty;

        #endregion // Data Proerties

        #region Public Properties

        // Selected Content Template
        //
        // This template is applied to the SelectedContent when it is generated
        // and is intended to replace the ContentPresenter in the default template
        // for this control.  When this is set, it is applied to all tab items created
        // for this this AlsarenTabControl control as their content is generated.
        //
        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); } 
            set { SetValue(ContentTemplateProperty, value); }
        }

        /// <summary>
        /// 创建样式时选择
        /// </summary>
        public DataTemplateSelector ContentTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ContentTemplateSelectorProperty); }
            set { SetValue(ContentTemplateSelectorProperty, value); }
        }

        #region Private IC Commands

        // Command invocation, invoked when button is pressed.
        // Invokes command if it is non-null and IsEnabled.
        // If a command is defined, it is likely that a host application
        // may not want this this control to be closeable, but simply act as a
        // client tab switcher.
        // 
        // The command executed when a TabItem or Close button pressed.

        /// <summary>
        /// 调用命令，在单击按钮时调用。 
        ///如果是非null并且IsEnabled，则调用命令。 
        /// 如果定义了命令，则宿主应用程序可能不希望此控件可关闭，而是简单地充当客户端选项卡切换器。
        ///命令在显示TabItem或关闭按钮时执行。 
        /// </summary>
        public System.Windows.Input.ICommand Command
        {
            get { return (System.Windows.Input.ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// 命令参数设置.Gets or sets the parameter value of the command specified by the Command property.
        /// </summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// This allows different targets to be used for command invocation.
        /// </summary>
        public System.Windows.IInputElement CommandTarget
        {
            get { return (System.Windows.IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }

        /// <summary>
        /// Used by AlsarenTabItem.OnClick to decide whether a click may write IsSelected itself.
        /// With no binding on SelectedItem it reports TwoWay. A binding whose Mode was never set
        /// reports BindingMode.Default, not the property's resolved default mode.
        /// </summary>
        public System.Windows.Data.BindingMode SelectedItemBindingMode
        {
            get
			{
				System.Windows.Data.Binding binding = System.Windows.Data.BindingOperations.GetBinding(this, AlsarenTabControl.SelectedItemProperty);
				if (binding != null)
					return binding.Mode;

				return System.Windows.Data.BindingMode.TwoWay;
            }
        }

        #endregion // private IC Commands

        #endregion // Public Properties

        #region Constructors
        /// <summary>
        /// 静态构造函数
        /// </summary>
        static AlsarenTabControl()
        {
            // 改写DefaultMetadata的默认样式键，该键用于从应用程序主题中检索样式。
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AlsarenTabControl), new System.Windows.FrameworkPropertyMetadata(typeof(AlsarenTabControl)));
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Set after base initialization so the MultiSelector base behaves as a
            // single-selection selector.
            CanSelectMultipleItems = false;
        }

        #endregion // Constructors

        #region Base Class Overrides

        /// <summary>
        /// The control's current templates are copied into the container as local values at
        /// creation time. Containers generated before a later change to ContentTemplate or
        /// ContentTemplateSelector keep the values they were given.
        /// </summary>
        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            return new AlsarenTabItem { 
                ContentTemplate = ContentTemplate,
                ContentTemplateSelector = ContentTemplateSelector,
            };
        }

        /// <summary>
        /// Items that are already AlsarenTabItem are used directly. SelectedItem can therefore be a
        /// tab item or a plain data object, and GetSelectedTabItem handles both.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is AlsarenTabItem;
        }

        /// <summary>
        /// 模板中存放选项内容的面板
        /// </summary>
        Panel _itemsHolder = null;

		/// <summary>
        /// 应用模板后获取PART_ItemsHolder，并更新选中项
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// The template must supply a Panel named PART_ItemsHolder. A missing part, or one that
			// isn't a Panel, throws here when the template is applied.
			_itemsHolder = GetTemplateChild("PART_ItemsHolder") as Panel;
			if (_itemsHolder == null)
			{
				throw new ArgumentNullException("PART_ItemsHolder", "There's no Panel in template!");
			}

			// A selection may already exist before the template is applied, so its presenter is
			// created now that the panel is known.
			UpdateSelectedItem();
		}

		#endregion // Base Class Overrides

        #region Event Addition

        protected override void OnSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // Runs after the base has raised SelectionChanged, switching which presenter is
            // visible.
            UpdateSelectedItem();
        }

        /// <summary>
        /// 获得当前 TabControl 的 SelectedItem 
        /// </summary>
        AlsarenTabItem GetSelectedTabItem()
        {
            // SelectedItem may be a data object rather than a AlsarenTabItem, so its container has
            // to be looked up through the generator.
            object selectedItem = SelectedItem;
            if (selectedItem == null)
                return null;

            // When the selected item is its own container, no generator lookup is needed.
            AlsarenTabItem item = selectedItem as AlsarenTabItem;
            if (item == null)
            {
                try
                {
                    // Looks up by index first. Any exception from the generator is logged below,
                    // and the method then returns whatever item held before the throw, possibly
                    // null.
                    item = ItemContainerGenerator.ContainerFromIndex(SelectedIndex) as AlsarenTabItem;
                    ///尝试根据SelectedIndex获取对应的VinnoTabItem。如果该VinnoTabItem对应的数据项与SelectedItem不相等，那么说明相应的集合发生了变化，那么就重新根据SelectedItem获取。
                    if (item != null && !Object.Equals(selectedItem, ItemContainerGenerator.ItemFromContainer(item)))
                    {
                        item = ItemContainerGenerator.ContainerFromItem(selectedItem) as AlsarenTabItem;/// 获取当前数据项对应的选项卡
                    }
                }
                catch (Exception ex)
                {
                    Alsaren.Infrastructure.Logger.WriteLineVerbose("TabControl.GetSelectedTabItem failed. {0}", ex);
                }
            }

            return item;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
			base.OnItemsChanged(e);
            // Recomputed before the _itemsHolder check, so header visibility tracks the item count
            // even before the template is applied.
            UpdateIsShowHeader();
			if (_itemsHolder == null)
			{
				return;
			}

			// Replace and Move match no case here, so they leave the presenters unchanged.
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Reset:
					{
						_itemsHolder.Children.Clear();
						UpdateSelectedItem();
					}
					break;

				case NotifyCollectionChangedAction.Add:
				case NotifyCollectionChangedAction.Remove:
					{
						// For Add, OldItems is null, so only UpdateSelectedItem runs. For Remove,
						// each removed item's presenter is taken out of the panel, so content of
						// removed tabs is dropped.
						if (e.OldItems != null)
							foreach (object item in e.OldItems)
								if (item != null)
								{
									// Matched by comparing each presenter's Content against the
									// removed item, or against its Content when the item is an
									// AlsarenTabItem.
									ContentPresenter cp = FindChildContentPresenter(item);
									if (cp != null)
										_itemsHolder.Children.Remove(cp);
								}

						UpdateSelectedItem();
					}
					break;
			}
		}

        #endregion // event

        #region Helpers

        /// <summary>
        /// Internal because AlsarenTabItem calls it when its selection, content or templates
        /// change.
        /// </summary>
        internal void UpdateSelectedItem()
		{
			if (_itemsHolder == null)
				return;
            
            AlsarenTabItem item = GetSelectedTabItem();
            if (item != null)
            {
                // Creates or refreshes the selected tab's presenter, leaving it collapsed; the
                // loop below makes it visible.
                CreateChildContentPresenter(item);
            }

            // show the right child
            foreach (ContentPresenter child in _itemsHolder.Children)
            {
                // Every child was added by CreateChildContentPresenter with its Tag set to the
                // owning tab. Only the presenter of a selected tab becomes Visible; the others
                // stay in the panel collapsed.
                child.Visibility = ((child.Tag as AlsarenTabItem).IsSelected) ? Visibility.Visible : Visibility.Collapsed;
            }
        }


        /// <summary>
        /// 用选项内容创建新的ContentPresenter 
        /// </summary>
        void CreateChildContentPresenter(AlsarenTabItem item)
        {
            if (item == null)
                return;

            // Reuses the presenter already showing this tab's content, so reselecting a tab does
            // not add a second presenter.
            ContentPresenter cp = FindChildContentPresenter(item);

            // if that phail, create one
            if (cp == null)
            {
                cp = new ContentPresenter();
            }

            // set stuff
            cp.Content = item.Content;
            cp.HorizontalAlignment = item.HorizontalContentAlignment;
            cp.VerticalAlignment = item.VerticalContentAlignment;

            // The tab's own template wins; the control's template is used only when the tab's is
            // null.
            cp.ContentTemplate = item.ContentTemplate ?? ContentTemplate;
            cp.ContentTemplateSelector = item.ContentTemplateSelector ?? ContentTemplateSelector;

            // Starts collapsed. UpdateSelectedItem's visibility loop runs right after and shows it
            // if the tab is selected.
            cp.Visibility = Visibility.Collapsed;
            cp.Tag = item;

            // A reused presenter is already in the panel; the check keeps it from being added
            // twice.
            if (!_itemsHolder.Children.Contains(cp))
            {
                _itemsHolder.Children.Add(cp);
            }
        }


        /// <summary>
        /// 在PART_ItemsHolder中查找显示该数据的ContentPresenter
        /// </summary>
        ContentPresenter FindChildContentPresenter(object data)
        {
            // A tab container is translated to its Content, so callers can pass either a container
            // or a data object.
            if (data is AlsarenTabItem)
                data = (data as AlsarenTabItem).Content;

            if (data == null)
                return null;

            if (_itemsHolder == null)
                return null;

            foreach (ContentPresenter cp in _itemsHolder.Children)
            {
                // The == here is reference equality on object, so an equal but distinct content
                // object does not match.
                if (cp.Content == data)
                    return cp;
            }

            return null;
        }

        #endregion // Helper

        #region CustomEvent

        /// <summary>
        /// Recomputes IsShowHeader whenever ShowHeaderMinCount changes, without waiting for an item
        /// change.
        /// </summary>
        private static void OnShowHeaderMinCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as AlsarenTabControl;
            if (ctrl != null)
            {
                ctrl.UpdateIsShowHeader();
            }
        }

        #endregion

        #region Private
        /// <summary>
        /// 根据项目数更新是否显示选项卡
        /// </summary>
        private void UpdateIsShowHeader()
        {
            bool isBindingModel = false;

            // Example: a ShowHeaderMinCount of 0 or -1 shows headers regardless of the count. A
            // value of 3 with 2 items hides them, and with 3 items shows them.
            if (ShowHeaderMinCount <= 0)
            {
                isBindingModel = true;
            }
            else
            {
                isBindingModel = this.Items.Count >= ShowHeaderMinCount;
            }

            SetIsShowHeader(isBindingModel);
        }

        private void SetIsShowHeader(bool pressed)
        {
            if (pressed)
            {
                SetValue(IsShowHeaderPropertyKey, true);
            }
            else
            {
                SetValue(IsShowHeaderPropertyKey, false);
            }
        }

        #endregion
    }
}
