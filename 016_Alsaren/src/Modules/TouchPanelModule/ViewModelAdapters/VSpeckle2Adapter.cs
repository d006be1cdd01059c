/*
 * String parameter adapter for VSpeckle that labels the control with its level group. After each
 * value change, the description becomes the view model's name followed by " Ⅰ" or " Ⅱ".
 */
namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    using System;
    using Alsaren.DataManager.Infrastructure;

    /// <summary>
    ///   VSpeckle 参数的适配器。
    /// </summary>
    internal class VSpeckle2Adapter : StringParameterAdapter
    {
        /// <summary>
        /// 初始化VSpeckle2Adapter的新实例。
        /// </summary>
        /// <param name="paramId">
        ///    RecordParams。
        /// </param>
        public VSpeckle2Adapter(RecordParams paramId)
            : base(paramId)
        {
        }

        /// <summary>
        /// Value发生变化。
        /// </summary>
        /// <param name="sender">
        ///    发送源。
        /// </param>
        /// <param name="e">
        ///    参数。
        /// </param>
        protected override void OnParamterValueChanged(object sender, EventArgs e)
        {
            base.OnParamterValueChanged(sender, e);
            if (Parameter != null)
            {
                // Indexes up to 5 count as group Ⅰ, and 6 and above as Ⅱ; for example, index 6
                // gives the name plus " Ⅱ".
                bool isTwo = Parameter.Index > 5;

                if (TargetViewModel != null)
                {
                    string pattern = isTwo ? " Ⅱ" : " Ⅰ";
                    TargetViewModel.Description = TargetViewModel.Name + pattern;
                }
            }
        }
    }
}
