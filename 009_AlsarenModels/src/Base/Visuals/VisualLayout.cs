/*
 * Carries the size and padding computed for a visual panel. Both are set once in the constructor,
 * and private setters keep them fixed afterwards.
 */
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Models.Base.Utilities;

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// visual面板布局信息
    /// </summary>
    public class VisualLayout
    {
        /// <summary>
        /// Stores both values as given, with no range or sign checks; callers supply values already
        /// computed by a layout schema.
        /// </summary>
        public VisualLayout(IntSize size, Int32Thickness padding)
        {
            Size = size;
            Padding = padding;
        }

        /// <summary>
        /// visual面板的大小
        /// </summary>
        public IntSize Size { get; private set; }

        /// <summary>
        /// visual面板的外边距,这个属性的主要作用是让visual面板排布得更紧凑
        /// <para>
        /// 如果不使用这个属性，Order2模层包含了Order1模层，而Order2的visual面板可以自动扩大自身，
        /// 这导致Order2得到的visual面板的布局除去容纳自身的屏幕空间之外，还包含了屏幕的空闲区域。
        /// 当Order1被冻结，Order1的live面板被替换为replay面板，而这个replay面板具有和live面板相同的布局，
        /// 但由于replay面板自身的大小更小导致留出了更多的屏幕空闲区域，进而可以留出更多的扩展空间给Order2。
        /// </para>
        /// <para>
        /// 这就导致了live面板和对应的replay面板具有相同的布局大小，对应的Order2的visual却具有不同的布局大小和布局信息，
        /// 这也会导致MAM线条偏移，ELAXTO校正线不一致，等等。
        /// </para>
        /// <para>
        /// 通过外边距属性可以让Order2的visual面板不会变得过大，从而让Order1的所有类型的visual面板具有相同的布局信息。
        /// </para>
        /// </summary>
        public Int32Thickness Padding { get; private set; }
    }
}
