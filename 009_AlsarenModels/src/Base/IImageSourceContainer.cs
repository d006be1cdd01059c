/*
 * Lets a type expose a read-only WPF ImageSource to display.
 */
using System.Windows.Media;

namespace Alsaren.Models.Base
{
    public interface IImageSourceContainer
    {
        ImageSource ImageSource { get; }
    }
}
