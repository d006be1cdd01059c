using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Modules.ClipboardModule.Models;

namespace Alsaren.Modules.ClipboardModule.View
{
    /// <summary>
    /// Deletes the clipboard image given as the command parameter through the clipboard service; anything that is not a
    /// clipboard image is ignored.
    /// </summary>
    public class DeleteClipImageCommand : Command
    {
        public DeleteClipImageCommand()
            : base("DeleteClipImage", OnExecute, parameter => parameter is ClipImageSource)
        {
        }

        private static void OnExecute(object parameter)
        {
            var image = parameter as ClipImageSource;
            if (image == null) return;
            ServiceManager.Instance.GetService<IClipboardService>().RemoveImages(new[] { image });
        }
    }
}
