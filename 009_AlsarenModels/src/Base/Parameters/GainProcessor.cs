/*
 * Wraps another processor and, after running it, pushes the changed parameter's float value to the
 * mode's visual system in BeforeOther mode. It then marks the event handled and asks for the
 * parameter to be updated.
 */
namespace Alsaren.Models.Base.Parameters
{
    internal class GainProcessor : ParameterProcessor
    {
        private readonly ParameterProcessor _originalProcessor;

        public GainProcessor(ParameterProcessor originalProcessor)
        {
            _originalProcessor = originalProcessor;
        }

        protected override void OnExecuted(ParameterProcessEventArgs e)
        {
            // The wrapped processor may be null and always runs first.
            _originalProcessor?.Execute(e);
            if (e.ProcessMode == ProcessMode.BeforeOther)
            {
                // Should set Gain param to visual system when Gain changed.
                var fParameter = (FloatParameter)e.Parameter;
                e.Mode.Visual.SetParameter(e.Mode, e.Parameter.NameId(), fParameter.Value);
                e.Handled = true;
                e.UpdateParam = true;
            }
        }
    }
}
