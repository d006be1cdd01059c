/*
 * Sizes a visual's image within the schema's minimum and maximum image bounds while keeping the
 * requested Width:Height aspect ratio.
 */
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Functions;
using System;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.Visuals
{
    /// <summary>
    /// 会诊visual布局结构
    /// </summary>
    public class LorvizoReplayVisualLayoutSchema : VisualLayoutSchema
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public LorvizoReplayVisualLayoutSchema(IVisual visual)
            : base(visual)
        {
            // The requested size starts at the maximum image size.
            this.Width = this.Schema.MaxImageWidth;
            this.Height = this.Schema.MaxImageHeight;
        }

        /// <summary>
        /// 更新visual可视区域布局
        /// </summary>
        /// <returns>返回当前布局</returns>
        public override VisualLayout UpdateLayout()
        {
            double width = Math.Max(Math.Min(this.Width, this.Schema.MaxImageWidth), this.Schema.MinImageWidth);
            double height = Math.Max(Math.Min(this.Height, this.Schema.MaxImageHeight), this.Schema.MinImageHeight);
            var ratio = (double)this.Width / this.Height;
            // Example with max 800x600, min 100x100 and a request of 1600x900: clamping gives
            // 800x600 and the ratio is 1.78. Since 1600/800=2 is at least 900/600=1.5, width stays
            // 800 and height becomes 450.
            if (this.Width / width >= this.Height / height)
                height = width / ratio;
            else
                width = height * ratio;

            // The (int) casts truncate any fractional width or height.
            return new VisualLayout(new IntSize((int)width, (int)height), Int32Thickness.Empty);
        }
    }
}
