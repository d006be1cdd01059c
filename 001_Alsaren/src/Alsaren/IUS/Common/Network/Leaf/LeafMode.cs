/*
 * Enumerations of channel direction and of leaf mode: single, dual or none.
 */
namespace Alsaren.IUS.Common.Network.Leaf
{
    public enum ChannelType
    {
        Input,
        Output
    }

    public enum LeafMode
    {
        Single,
        Dual,
        None
    }
}
