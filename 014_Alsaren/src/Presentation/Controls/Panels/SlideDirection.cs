/*
 * Two-valued slide direction: Forward or Back.
 */
namespace Alsaren.Presentation.Controls.Panels
{
    public enum SlideDirection
    {
        Forward,
        Back
    }
}
