/*
 * Wraps a render target that can take a snapshot and expose itself as a bitmap source.
 */
namespace Alsaren.Models.Base
{
    public interface IRenderTargetBitmap
    {
        object Control { get; }

        void TakeSnapshot();

        IBitmapSource ToImageSource();
    }
}
