/*
 * Forms the base for the Lorvizo modes here. It holds the current AlsarenImage and raises
 * ImageChanged each time the image is assigned. It also ties visibility to mode state: a changed
 * Visible value runs OnVisibleChanged, which sets State to Visible and Active to true, or State to
 * Initial and Active to false, and then raises the base visible-changed notification. Dispose is
 * an empty virtual that the derived modes override to remove the visual areas they added.
 */
using Alsaren.Models.Base.Modes;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Visuals;
using Alsaren.Models.Base.Visuals;
using Alsaren.vCloud.Common.Vid2;
using Alsaren.vCloud.Common.Vid2.Visuals;
using System;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.Modes
{
    /// <summary>
    /// Lorvizo的Mode
    /// </summary>
    public class LorvizoMode : ModeBase, ILorvizoMode, IDisposable
    {
        /// <summary>
        /// 图像Schema
        /// </summary>
        private AlsarenImage _image;

        /// <summary>
        /// 窗口在图像中的宽度（像素）
        /// </summary>
        /// <value> The width of the pixel.</value>
        public double PixelWidth { get; set; }

        /// <summary>
        /// 窗口在图像中的高度（像素）
        /// </summary>
        /// <value> The height of the pixel.</value>
        public double PixelHeight { get; set; }

        /// <summary>
        /// 当前对象是否可见
        /// </summary>
        /// <value> true if this instance is visible.</value>
        public override bool Visible
        {
            get
            {
                return this._visible;
            }
            set
            {
                // Only a real change reaches OnVisibleChanged, so assigning the current value
                // again neither updates State nor notifies.
                if (this._visible != value)
                {
                    this._visible = value;
                    this.OnVisibleChanged();
                }
            }
        }

        /// <summary>
        /// 模式
        /// </summary>
        /// <param name="name">Name:模式名称.</param>
        /// <param name="visual">Visual:所属Visual.</param>
        /// <param name="meta">Meta:初始的Mode的参数.</param>
        public LorvizoMode(string name, IVisual visual, IModeMeta meta) : base(name, visual, meta)
        {
        }

        public event EventHandler ImageChanged;

        protected void OnImageChanged()
        {
           this.ImageChanged?.Invoke(this, EventArgs.Empty);
        }

        public AlsarenImage Image
        {
            get
            {
                return this._image;
            }
            set
            {
                // Unlike Visible, this setter does not compare values, so assigning the same image
                // or null still raises ImageChanged.
                this._image = value;
               this.OnImageChanged();
            } 
        }

        /// <summary>
        /// 可见性发生改变执行的操作.
        /// </summary>
        protected override void OnVisibleChanged()
        {
            if (this._visible)
            {
                this.State = Alsaren.Models.Base.Modes.ModeStates.Visible;
                this.Active = true;
            }
            else
            {
                this.State = Alsaren.Models.Base.Modes.ModeStates.Initial;
                this.Active = false;
            }

            // Raised after State and Active are updated, so handlers see the new state.
            this.InvokeVisibleChanged();
        }
        
        /// <exclude />
        public virtual void Dispose()
        {

        }
    }
}
