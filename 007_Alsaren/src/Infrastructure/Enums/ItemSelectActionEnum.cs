namespace Alsaren.Infrastructure.Enums
{
    public enum ItemSelectActionEnum
    {
        /// <summary>
        /// These values describe bulk selection actions.
        /// </summary>
        None,
        SelectAll,
        UnSelectAll
    }
}
