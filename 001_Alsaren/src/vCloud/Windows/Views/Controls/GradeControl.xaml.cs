/*
 * A star-rating control. InitialData builds one Pentagram data item for each star from 1 to
 * TotalPentagramCount, marks the first SelectedPentagramCount of them as selected, and sets the
 * list as the ItemsSource of PentagramListBox. The list is built on Loaded and rebuilt whenever
 * SelectedPentagramCount changes. Radius, the total count and the two brushes have no change
 * callbacks, so changes to them appear only at the next rebuild. OnMouseClick turns a click on a
 * PentagramControl into a new SelectedPentagramCount, which in turn triggers the rebuild.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// 分数的显示(五角星)
    /// </summary>
    public partial class GradeControl : UserControl
    {
        #region 五角星星型圆半径

        /// <summary>
        /// 五角星所在的圆半径的显示
        /// </summary>
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius", typeof(int), typeof(GradeControl),
                new PropertyMetadata(10));
        /// <summary>
        /// Copied into every Pentagram item when the list is built.
        /// </summary>
        public int Radius
        {
            get { return (int)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        #endregion

        #region 五角星显示总数

        /// <summary>
        /// 五角星显示总数
        /// </summary>
        public static readonly DependencyProperty TotalPentagramCountProperty =
            DependencyProperty.Register("TotalPentagramCount", typeof(int), typeof(GradeControl),
                new PropertyMetadata(5));

        /// <summary>
        /// 获取或设置五角星显示总数
        /// </summary>
        public int TotalPentagramCount
        {
            get { return (int)GetValue(TotalPentagramCountProperty); }
            set { SetValue(TotalPentagramCountProperty, value); }
        }

        #endregion

        #region 五角星被选中的数目

        /// <summary>
        /// 五角星被选中的数目
        /// </summary>
        public static readonly DependencyProperty SelectedPentagramCountProperty =
            DependencyProperty.Register("SelectedPentagramCount", typeof(int), typeof(GradeControl),
                new PropertyMetadata(5, OnSelectedPentagramCountChanged));

        /// <summary>
        /// 获取或设置五角星被选中的数目
        /// </summary>
        public int SelectedPentagramCount
        {
            get { return (int)GetValue(SelectedPentagramCountProperty); }
            set { SetValue(SelectedPentagramCountProperty, value); }
        }

        /// <summary>
        /// Runs on every change of SelectedPentagramCount, including changes made by OnMouseClick,
        /// and replaces the whole star list.
        /// </summary>
        private static void OnSelectedPentagramCountChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            var grade = sender as GradeControl;
            if (grade == null) return;
            grade.InitialData();
            grade.InvalidateVisual();
        }
        #endregion

        #region 五角星选中后的背景颜色

        /// <summary>
        /// 五角星选中后的背景颜色
        /// </summary>
        public static readonly DependencyProperty SelectedPentagramBackgroundProperty =
            DependencyProperty.Register("SelectedPentagramBackground", typeof(Brush), typeof(GradeControl),
                new PropertyMetadata(new SolidColorBrush
                {
                    Color = Colors.YellowGreen
                }));

        /// <summary>
        /// 获取或设置五角星选中后的背景颜色
        /// </summary>
        public Brush SelectedPentagramBackground
        {
            get { return (Brush)GetValue(SelectedPentagramBackgroundProperty); }
            set { SetValue(SelectedPentagramBackgroundProperty, value); }
        }

        #endregion

        #region 五角星未被选中的背景颜色

        /// <summary>
        /// 五角星未被选中的背景颜色
        /// </summary>
        public static readonly DependencyProperty UnSelectedPentagramBackgroundProperty =
            DependencyProperty.Register("UnSelectedPentagramBackground", typeof(Brush), typeof(GradeControl),
                new PropertyMetadata(new SolidColorBrush
                {
                    Color = Colors.DarkGray
                }));

        /// <summary>
        /// 获取或设置五角星未被选中的背景颜色
        /// </summary>
        public Brush UnSelectedPentagramBackground
        {
            get { return (Brush)GetValue(UnSelectedPentagramBackgroundProperty); }
            set { SetValue(UnSelectedPentagramBackgroundProperty, value); }
        }

        #endregion

        public static readonly DependencyProperty SatisfactionVisibilityProperty = DependencyProperty.Register(
            nameof(SatisfactionVisibility), typeof(Visibility), typeof(GradeControl), new PropertyMetadata(Visibility.Visible));

        public Visibility SatisfactionVisibility
        {
            get => (Visibility)GetValue(SatisfactionVisibilityProperty);
            set => SetValue(SatisfactionVisibilityProperty, value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GradeControl"/> class.
        /// </summary>
        public GradeControl()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        /// <summary>
        /// 加载时处理的方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The first build waits for Loaded, so values set in XAML or through bindings are
            // already in place.
            InitialData();
        }

        /// <summary>
        /// 绘制内的数据处理
        /// </summary>
        void InitialData()
        {
            var pentagrams = new List<Pentagram>();
            // Star numbers start at 1. A total of 0 or less yields an empty list. A selected count
            // of 0 or less marks no star, and a count at or above the total marks every star.
            for (var i = 1; i <= TotalPentagramCount; i++)
            {
                // Example: with total 5 and selected 3, stars 1 to 3 are selected and stars 4 and
                // 5 are not.
                var isSelected = i <= SelectedPentagramCount;
                var pentagram = new Pentagram(i, Radius, isSelected, SelectedPentagramBackground,
                    UnSelectedPentagramBackground);
                pentagrams.Add(pentagram);
            }
            // A new list is assigned on every build, so the list box regenerates all its items
            // instead of updating them in place.
            PentagramListBox.ItemsSource = pentagrams;
        }

        private void OnMouseClick(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is PentagramControl pentagram)) return;
            // The star's number is read from Tag; Convert.ToInt32 gives 0 for a null Tag and
            // throws for a value it cannot convert.
            var id = System.Convert.ToInt32(pentagram.Tag);
            // Clicking a selected star sets the count to the star before it, and clicking an
            // unselected star selects up to it. Example: with 3 selected, clicking star 3 gives 2
            // and clicking it again gives 3; clicking star 1 while it is selected gives 0, which
            // clears every star.
            SelectedPentagramCount = pentagram.IsSelected ? id - 1 : id;
        }
    }
}
