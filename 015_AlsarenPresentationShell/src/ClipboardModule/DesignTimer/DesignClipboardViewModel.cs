/*
 * Design-time view model that fills the inherited ClipImages collection with nine view models. All
 * nine wrap a single DefaultClipImage marked IsCine, so a designer previews a full list of cine
 * clips.
 */
using System.IO;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Modules.ClipboardModule.View;
using Alsaren.Modules.ClipboardModule.View.ClipImage;

namespace Alsaren.Presentation.Shell.ClipboardModule.DesignTimer
{
    public class DesignClipboardViewModel : ClipboardViewModel
    {
        public DesignClipboardViewModel()
        {
            string file = Path.Combine(Directory.GetCurrentDirectory(), @"..\..\DotNet\Core\Alsaren.Modules\Alsaren.Modules.ClipboardModule.View\DesignTimer\DesignCilpImage.jpg");
            // This one model instance is shared by every entry added below, so a change to it
            // appears in all nine.
            var clipImage = new DefaultClipImage() { IsCine = true };

            ClipImages.Add(new ClipImageViewModel(clipImage));
            ClipImages.Add(new ClipImageViewModel(clipImage));
            ClipImages.Add(new ClipImageViewModel(clipImage));
            ClipImages.Add(new ClipImageViewModel(clipImage));
            ClipImages.Add(new ClipImageViewModel(clipImage));
            ClipImages.Add(new ClipImageViewModel(clipImage));
            ClipImages.Add(new ClipImageViewModel(clipImage));
            ClipImages.Add(new ClipImageViewModel(clipImage));
            ClipImages.Add(new ClipImageViewModel(clipImage));
        }
    }
}
