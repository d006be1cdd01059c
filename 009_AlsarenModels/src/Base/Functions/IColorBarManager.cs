/*
 * Contract to restore the color bar origin or set it by orientation.
 */
namespace Alsaren.Models.Base.Functions
{
    public interface IColorBarManager
    {
        void RestoreColorBarOrgin();

        void UpdateColorBarOrginBasedOnSimutaneousTF(bool isVertical);
    }
}
