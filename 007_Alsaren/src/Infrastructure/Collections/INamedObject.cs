namespace Alsaren.Infrastructure.Collections
{
    /// <summary>
    /// Summary description for INamedObject.
    /// </summary>
    public interface INamedObject<out T>
    {
        #region Properties
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        T Name { get; }
        #endregion
    }
}
