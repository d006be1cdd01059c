/*
 * Draws one segment of a step bar as an arrow-shaped polygon with a centred caption. Both are
 * built once, at the first render size change, from the property values at that moment. The first
 * segment has a flat left edge and later ones have a notch. The segment whose Index equals
 * MaxCount minus 1 has a flat right edge instead of a point. Later property changes do not rebuild
 * the children, so Index, MaxCount, the colours, the text, Width and Height need to be set before
 * layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace vCloud.Windows.Views.SystemSetting
{
    /// <summary>
    /// 步骤条的子片段Item
    /// </summary>
    public class StepBarItem : Grid
    {
        public StepBarItem()
        {
            this.Background = new SolidColorBrush(Colors.Transparent);
        }

        /// <summary>
        /// Sets how far the point sticks out beyond Width and how deep the notch is. The polygon's
        /// -50 margin matches it, so each point overlaps the next segment's notch.
        /// </summary>
        private const int SharpCorners = 50;

        #region Dependence Propeties
        public static readonly DependencyProperty StepTypeProperty = DependencyProperty.Register("StepType", typeof(StepType), typeof(StepBarItem), new PropertyMetadata(StepType.Normal));
        public StepType StepType
        {
            get => (StepType)this.GetValue(StepTypeProperty);
            set => this.SetValue(StepTypeProperty, value);
        }

        public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register("FillColor", typeof(SolidColorBrush), typeof(StepBarItem), new PropertyMetadata(new SolidColorBrush(Colors.White)));
        public SolidColorBrush FillColor
        {
            get => (SolidColorBrush)this.GetValue(FillColorProperty);
            set => this.SetValue(FillColorProperty, value);
        }

        public static readonly DependencyProperty TextColorProperty = DependencyProperty.Register("TextColor", typeof(SolidColorBrush), typeof(StepBarItem), new PropertyMetadata(new SolidColorBrush(Colors.Black)));
        public SolidColorBrush TextColor
        {
            get => (SolidColorBrush)this.GetValue(TextColorProperty);
            set => this.SetValue(TextColorProperty, value);
        }

        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(StepBarItem), new PropertyMetadata(string.Empty));
        public string Description
        {
            get => (string)this.GetValue(DescriptionProperty);
            set => this.SetValue(DescriptionProperty, value);
        }

        public static readonly DependencyProperty IndexProperty = DependencyProperty.Register("Index", typeof(int), typeof(StepBarItem), new PropertyMetadata(0));
        public int Index
        {
            get => (int)this.GetValue(IndexProperty);
            set => this.SetValue(IndexProperty, value);
        }

        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(StepBarItem), new PropertyMetadata(20d));
        public double FontSize
        {
            get => (double)this.GetValue(FontSizeProperty);
            set => this.SetValue(FontSizeProperty, value);
        }
        #endregion

        #region 逻辑

        /// <summary>
        /// Item大小改变时触发
        /// </summary>
        /// <param name="sizeInfo"></param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // _inited keeps the shapes from being added again on every resize.
            if(!_inited)
            {
                _inited = true;
                this.Children.Add(this.CreatePolygon(Index, MaxCount));
                this.Children.Add(this.CreateTextBlock());
            }
            base.OnRenderSizeChanged(sizeInfo);
        }

        private bool _inited;

        /// <summary>
        /// With Width 200, Height 42 and a middle index, the points are (0,0), (200,0), (250,20),
        /// (200,40), (0,40) and (50,20). The last segment uses (250,0) and (250,40) in place of the
        /// point, and index 0 drops the (50,20) notch.
        /// </summary>
        private Polygon CreatePolygon(int index,int count)
        {
            // Reads the Width and Height properties, not the rendered size, so both must be set
            // explicitly; an unset Width is NaN and gives NaN coordinates.
            var width = this.Width;
            var height = this.Height - 2;
            Polygon polygon = new Polygon
            {
                StrokeThickness = 1,
                Stroke = new SolidColorBrush(Colors.LightGray),
                Fill = this.FillColor
            };
            polygon.Points.Add(new System.Windows.Point(0, 0));
            polygon.Margin = new Thickness(-50, 0, 0, 0);
            // With MaxCount left at 0, no index equals -1, so no segment gets the flat end.
            if (index == count - 1)
            {
                polygon.Points.Add(new System.Windows.Point(width + SharpCorners, 0)); // 右上角
                polygon.Points.Add(new System.Windows.Point(width + SharpCorners, height)); // 右下角
            }
            else
            {
                polygon.Points.Add(new System.Windows.Point(width, 0)); // 右上角
                polygon.Points.Add(new System.Windows.Point(width + SharpCorners, height / 2)); // 尖角
                polygon.Points.Add(new System.Windows.Point(width, height)); // 右下角
            }
            
            polygon.Points.Add(new System.Windows.Point(0, height)); // 左下角
            if (index != 0)
            {
                polygon.Points.Add(new System.Windows.Point(SharpCorners, height / 2)); // 凹陷处
            }
            return polygon;
        }

        /// <summary>
        /// Index 0 shows only the description at FontSize. Other segments put the bold step number
        /// 5 points larger in front; for example, Index 2 with FontSize 20 gives "2 " at 25, then
        /// the description at 20.
        /// </summary>
        private TextBlock CreateTextBlock()
        {
            TextBlock textBlock = new TextBlock();
            textBlock.HorizontalAlignment = HorizontalAlignment.Center;
            textBlock.VerticalAlignment = VerticalAlignment.Center;
            textBlock.Foreground = this.TextColor;
            if(Index == 0)
            {
                textBlock.FontSize = FontSize;
                textBlock.Text = Description;
            }
            else
            {
                textBlock.Inlines.Add(new Run($"{Index} ") { FontWeight = FontWeights.Bold, FontSize = FontSize + 5 });
                textBlock.Inlines.Add(new Run(Description) { FontSize= FontSize });
            }
            return textBlock;
        }

        /// <summary>
        /// This is a plain property, not a dependency property, so it cannot be bound and is read
        /// only when the shapes are built.
        /// </summary>
        public int MaxCount { get; set; }
        #endregion
    }
}
