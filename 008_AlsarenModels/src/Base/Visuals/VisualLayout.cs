using Alsaren.Infrastructure.DataTypes;
using Alsaren.Models.Base.Utilities;

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// Visual area layout.
    /// </summary>
    public class VisualLayout
    {
        /// <summary>
        /// Initializes a new instance of <see cref="VisualLayout"/> with size and padding.
        /// </summary>
        /// <param name="size">Layout size.</param>
        /// <param name="padding">Padding data.</param>
        public VisualLayout(Int32Size size, Int32Thickness padding)
        {
            // Size and padding are fixed once the object is built.
            Size = size;
            Padding = padding;
        }

        /// <summary>Gets the size of layout.</summary>
        public Int32Size Size { get; private set; }

        /// <summary>Gets the padding of each (fan).</summary>
        public Int32Thickness Padding { get; private set; }
    }
}
