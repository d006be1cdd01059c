/*
 * Binds one ImageParameter to a view. Min, Max and Value read through to the parameter, and the
 * two commands step Value by one inside the parameter's range. Every ValueChanged from the
 * parameter is re-announced as a Value change, so resets and outside edits reach the view.
 */
using System;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid.ImageProcess;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels
{
    internal abstract class ImageProcessorViewModel : ViewModel, IImageProcessorViewModel, IDisposable
    {
        protected readonly ImageParameter Parameter;

        public int Max => Parameter.Max;

        public int Min => Parameter.Min;

        public virtual int Value
        {
            get => Parameter.Value;
            set
            {
                // Passes any value through unchanged; only the step commands check Min and Max.
                Parameter.Value = value;
            }
        }

        public ButtonCommand IncreaseCommand { get; }

        public ButtonCommand DecreaseCommand { get; }

        protected ImageProcessorViewModel(ImageParameter parameter)
        {
            Parameter = parameter;
            parameter.ValueChanged += OnValueChanged;
            IncreaseCommand = new ButtonCommand("Increase", OnIncreaseCommandExecuted);
            DecreaseCommand = new ButtonCommand("Decrease", OnDecreaseCommandExecuted);
        }

        public virtual void Reset()
        {
            Parameter.Reset();
        }

        private void OnValueChanged(object sender, System.EventArgs e)
        {
            RaisePropertyChanged(nameof(Value));
        }

        protected void OnIncreaseCommandExecuted(object state)
        {
            // Example: with Min 0, Max 10 and Value 10, Increase does nothing and Decrease sets 9.
            if (Value < Max)
            {
                Value = Value + 1;
            }
        }

        protected void OnDecreaseCommandExecuted(object state)
        {
            if (Value > Min)
            {
                Value = Value - 1;
            }
        }

        /// <summary>
        /// Removes the ValueChanged subscription taken in the constructor.
        /// </summary>
        public void Dispose()
        {
            Parameter.ValueChanged -= OnValueChanged;
        }
    }
}
