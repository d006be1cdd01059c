/*
 * Builds brightness, contrast and sharpness controls for the carotid image from the shared
 * parameter wrapper of ICarotidModelAdjustManager. It resets all of them either through
 * ResetCommand or whenever ICarotidManager reports a new selected exam. Each control wraps one
 * parameter object, so a reset goes through that parameter and reaches the view through the
 * control's ValueChanged handler.
 */
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid.ImageProcess;
using vCloud.Windows.Displayers.CarotidDisplayer.Manager;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels
{
    public class ImageAdjusterViewModel : ViewModel, IDisposable
    {
        /// <summary>
        /// Kept so that Dispose can unsubscribe from SelectedExamDataChanged.
        /// </summary>
        private readonly ICarotidManager _carotidManager;

        public Command ResetCommand { get; }

        /// <summary>
        /// 图像处理器
        /// </summary>
        public IList<IImageProcessorViewModel> Processors { get; }

        public ImageAdjusterViewModel()
        {
            _carotidManager = AppManager.Instance.GetManager<ICarotidManager>();
            _carotidManager.SelectedExamDataChanged += OnSelectedExamDataChanged;

            //图像参数业务对象
            var processors = new List<IImageProcessorViewModel>();
            //赋值
            ICarotidModelAdjustManager paraManager = AppManager.Instance.GetManager<ICarotidModelAdjustManager>();
            // Without the manager, the list stays empty and a reset has nothing to do.
            if (paraManager != null)
            {
                processors.Add(new BrightnessProcessorViewModel(paraManager.ParameterWrapper.Brightness));
                processors.Add(new ContrastProcessorViewModel(paraManager.ParameterWrapper.Contrast));
                processors.Add(new SharpnessProcessorViewModel(paraManager.ParameterWrapper.Sharpness));
            }

            // Fixed after construction, in the order brightness, contrast, sharpness.
            Processors = new List<IImageProcessorViewModel>(processors);
            //重置按钮
            ResetCommand = new Command("Reset", OnReset);
        }

        /// <summary>
        /// 当更换病人时 重置参数
        /// </summary>
        private void OnSelectedExamDataChanged(object sender, System.EventArgs e)
        {
            // Same as pressing Reset; the command parameter is unused.
            OnReset(null);
        }

        private void OnReset(object obj)
        {
            foreach (IImageProcessorViewModel processor in Processors)
            {
                processor.Reset();
            }
        }

        /// <summary>
        /// Releases the exam subscription taken in the constructor.
        /// </summary>
        public void Dispose()
        {
            _carotidManager.SelectedExamDataChanged -= OnSelectedExamDataChanged;
        }
    }

    /// <summary>
    /// 调整明亮度view
    /// </summary>
    internal class BrightnessProcessorViewModel : ImageProcessorViewModel
    {
        /// <summary>
        /// Like the contrast and sharpness classes below, it adds nothing to the base class except
        /// requiring the matching parameter type.
        /// </summary>
        public BrightnessProcessorViewModel(BrightnessParameter bParameter) : base(bParameter)
        {
        }
    }

    /// <summary>
    /// 调整对比度view
    /// </summary>
    internal class ContrastProcessorViewModel : ImageProcessorViewModel
    {
        public ContrastProcessorViewModel(ContrastParameter cParameter) : base(cParameter)
        {
        }
    }

    /// <summary>
    /// 调整锐度view
    /// </summary>
    internal class SharpnessProcessorViewModel : ImageProcessorViewModel
    {
        public SharpnessProcessorViewModel(SharpnessParameter sParameter) : base(sParameter)
        {
        }
    }
}
