/*
 * Numbers the areas Gloable, A, B, C and ThreeD from 0 to 4.
 */
namespace Alsaren.Models.FourDMode
{
    public enum VisualAreaIndicator
    {
        Gloable = 0,
        A = 1,
        B = 2,
        C = 3,
        ThreeD = 4
    }
}
