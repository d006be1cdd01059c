/*
 * Builds the view models for the image-adjustment panel. For each processor held by the registered
 * image processor manager, it creates a brightness or contrast view model that steps the level by
 * one within a fixed range. Each view model reads and writes the level straight through to its
 * processor. Processors of any other type get no view model. The panel's reset command goes back
 * to the same manager. It resets and notifies only when at least one processor reports a change.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using vCloud.Windows.Displayers.AlsarenDisplayer.Services.ImageProcessors;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels
{
    /// <summary>
    /// Base for one adjustable processor. Min and Max stay 0 unless a subclass sets them, and both
    /// step commands do nothing until a subclass overrides the handlers.
    /// </summary>
    internal class ImageProcessorViewModel : ViewModel
    {
        public int Min { get; protected set; }

        public int Max { get; protected set; }

        public IImageProcessor Processor { get; private set; }

        public ButtonCommand IncreaseCommand { get; private set; }

        public ButtonCommand DecreaseCommand { get; private set; }

        public ImageProcessorViewModel(IImageProcessor processor)
        {
            this.Processor = processor;
            // The commands are bound to the virtual handlers, so a subclass override takes effect
            // even though the commands are built in this base constructor.
            this.IncreaseCommand = new ButtonCommand("Increase", OnIncreaseCommandExecuted);
            this.DecreaseCommand = new ButtonCommand("Decrease", OnDecreaseCommandExecuted);
        }

        protected virtual void OnDecreaseCommandExecuted(object state)
        {
        }

        protected virtual void OnIncreaseCommandExecuted(object state)
        {
        }
    }

    internal class BrightnessProcessorViewModel : ImageProcessorViewModel
    {
        private readonly BrightnessProcessor _brightnessProcessor;

        public int Brightness
        {
            get { return _brightnessProcessor.Brightness; }
            set { _brightnessProcessor.Brightness = value; }
        }

        public BrightnessProcessorViewModel(IImageProcessor processor)
            : base(processor)
        {
            // Both step commands use this range. The cast below throws InvalidCastException for
            // any processor that is not a BrightnessProcessor; ImageAdjusterViewModel checks the
            // type before it calls this constructor.
            Min = -255;
            Max = 255;
            _brightnessProcessor = (BrightnessProcessor)processor;
            // Brightness has no backing field of its own, so the processor's change event is
            // relayed as PropertyChanged to keep bindings current.
            _brightnessProcessor.BrightnessChanged += (sender, args) =>
            {
                RaisePropertyChanged(() => Brightness);
            };
        }

        protected override void OnDecreaseCommandExecuted(object state)
        {
            // Nothing happens at the floor. Within one step of it the value is clamped to Min, so
            // -254 becomes -255; otherwise it drops by one, so 10 becomes 9.
            if (Brightness > Min)
            {
                if (Brightness - Min <= 1)
                {
                    Brightness = Min;
                }
                else
                {
                    int reduce = Brightness % 1;
                    if (reduce == 0)
                    {
                        Brightness -= 1;
                    }
                    else
                    {
                        Brightness -= reduce;
                    }
                }
            }
        }

        protected override void OnIncreaseCommandExecuted(object state)
        {
            // Mirrors the decrease: 254 becomes 255, 10 becomes 11, and at 255 nothing happens.
            if (Brightness < Max)
            {
                if (Max - Brightness <= 1)
                {
                    Brightness = Max;
                }
                else
                {
                    int reduce = Brightness % 1;
                    if (reduce == 0)
                    {
                        Brightness += 1;
                    }
                    else
                    {
                        Brightness += 1 - reduce;
                    }
                }
            }
        }
    }

    internal class ContrastProcessorViewModel : ImageProcessorViewModel
    {
        private readonly ContrastProcessor _contrastProcessor;

        public int Contrast
        {
            get { return _contrastProcessor.Contrast; }
            set { _contrastProcessor.Contrast = value; }
        }

        public ContrastProcessorViewModel(IImageProcessor processor)
            : base(processor)
        {
            // Contrast runs from -99 to 99. As with brightness, the cast requires a
            // ContrastProcessor.
            Min = -99;
            Max = 99;
            _contrastProcessor = (ContrastProcessor)processor;
            _contrastProcessor.ContrastChanged += (sender, args) =>
            {
                RaisePropertyChanged(() => Contrast);
            };
        }

        protected override void OnDecreaseCommandExecuted(object state)
        {
            // Same stepping rule as brightness within -99 to 99: -98 becomes -99, 0 becomes -1,
            // and at -99 nothing happens.
            if (Contrast > Min)
            {

                if (Contrast - Min <= 1)
                {
                    Contrast = Min;
                }
                else
                {
                    int reduce = Contrast % 1;
                    if (reduce == 0)
                    {
                        Contrast -= 1;
                    }
                    else
                    {
                        Contrast -= reduce;
                    }
                }
            }
        }

        protected override void OnIncreaseCommandExecuted(object state)
        {
            // 98 becomes 99, and at 99 the command does nothing.
            if (Contrast < Max)
            {
                if (Max - Contrast <= 1)
                {
                    Contrast = Max;
                }
                else
                {
                    int reduce = Contrast % 1;
                    if (reduce == 0)
                    {
                        Contrast += 1;
                    }
                    else
                    {
                        Contrast += 1 - reduce;
                    }
                }
            }
        }
    }

    internal class ImageAdjusterViewModel : ViewModel
    {
        public Command ResetCommand { get; private set; }

        public IList<ImageProcessorViewModel> Processors { get; private set; }

        public ImageAdjusterViewModel()
        {
            List<ImageProcessorViewModel> processorViewModels = new List<ImageProcessorViewModel>();
            // If no image processor manager is registered, Processors stays empty and the reset
            // command does nothing.
            var imageProcessorManager = ServiceManager.Instance.GetService<IImageProcessorManager>();
            if (imageProcessorManager != null)
            {
                foreach (var processor in imageProcessorManager.Processors)
                {
                    // Both type checks run for every processor. A processor of neither type is
                    // skipped, and the list keeps the manager's order.
                    if (processor is BrightnessProcessor)
                    {
                        processorViewModels.Add(new BrightnessProcessorViewModel(processor));
                    }
                    if (processor is ContrastProcessor)
                    {
                        processorViewModels.Add(new ContrastProcessorViewModel(processor));
                    }
                }
            }
            Processors = new List<ImageProcessorViewModel>(processorViewModels);
            this.ResetCommand = new Command("Reset", (o) =>
            {
                if (imageProcessorManager != null)
                {
                    // Reset and the notification run only if some processor reports Changed, so
                    // pressing Reset on untouched settings raises nothing. Reset runs before
                    // NotifyChanged so listeners see the reset values.
                    bool anyChanged = imageProcessorManager.Processors.Any(x => x.Changed == true);
                    if (anyChanged)
                    {
                        imageProcessorManager.Reset();
                        imageProcessorManager.NotifyChanged();
                    }
                }
            });
        }
    }
}
