/*
 * Carries a leaf id, either newly generated by IdHelper or, from within the assembly, passed in
 * directly.
 */
using System.ComponentModel;
using Alsaren.IUS.Common.Utilities;

namespace Alsaren.IUS.Common.Network.Leaf
{
    public class LeafIdContext
    {
        public string Id { get; }

        public LeafIdContext()
            : this(IdHelper.Generate<string>())
        {

        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal LeafIdContext(string id)
        {
            Id = id;
        }
    }
}
