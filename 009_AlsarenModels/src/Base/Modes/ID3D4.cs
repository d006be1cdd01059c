namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    /// Written from its callers (016 FourD D3D4ViewModelProvider): a replayed 3D/4D volume's mode, shown by the
    /// replay 3D/4D page. No members are called through it.
    /// </summary>
    public interface ID3D4 : IMode
    {
    }
}
