namespace Alsaren.Models.Base
{
    /// <summary>
    /// Abstract the container interface
    /// Generic visual interface is used for operating Wpf UIElement or Direct3dImage control(DxObject in Alsaren) indirectly
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public interface IContainer<out T>
    {
        /// <summary>
        /// Abstract the common container interface
        /// </summary>
        T      Control { get; }
    }
}
