/*
 * Shows the STC map as a row of bands and writes edits back to the STCMap string parameter. The
 * nested adapter splits the parameter's ';'-separated value. A meta change passes the whole list
 * to UpdateValues, while a value change passes each entry with its position to UpdateValue. Band
 * edits go the other way through OnBandValueChanged, which restarts a dispatcher timer so a burst
 * of edits leads to one upload after the delay. UploadParameter then joins every band back into
 * one string. The delay and band limits come from resources, with defaults of 100 ms and -20 to
 * 20.
 */
namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    using System;
    using System.Collections.ObjectModel;
    using System.Text;
    using System.Windows.Threading;
    using Alsaren.DataManager.Infrastructure;
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
    using Alsaren.Modules.SystemSettingModule.ViewModels.Specials;
    using Alsaren.Models.Base.Parameters;

    /// <summary>
    /// STC的ViewModel.
    /// </summary>
    public class STCViewModel : NamedViewModelBase
    {
        /// <summary>
        ///   Band的集合。
        /// </summary>
        private readonly ObservableCollection<RangeViewModel> _bands;

        /// <summary>
        /// 最小值。
        /// </summary>
        private readonly int _minValue;

        /// <summary>
        /// 最大值。
        /// </summary>
        private readonly int _maxValue;

        /// <summary>
        ///   STC投射到B图上的延时间隔。
        /// </summary>
        private readonly int _stcAdjustDelay;

        /// <summary>
        ///   STC投射到B图上的Timer。
        /// </summary>
        private readonly DispatcherTimer _triggerTimer;

        /// <summary>
        ///  STC的适配器。
        /// </summary>
        private readonly STCAdapter _adapter;

        /// <summary>
        ///  初始化STCViewModel的新实例。
        /// </summary>
        public STCViewModel()
            : base("STC")
        {
            Description = "SGC";
            _stcAdjustDelay = ResourceManager.GetValue("STC", "STCAdjustDelay", 100);
            _minValue = ResourceManager.GetValue("STC", "MinValue", -20);
            _maxValue = ResourceManager.GetValue("STC", "MaxValue", 20);
            _bands = new ObservableCollection<RangeViewModel>();
            Bands = new ReadOnlyObservableCollection<RangeViewModel>(_bands);
            _adapter = new STCAdapter();
            Adapter = _adapter;

            // A delay of zero or less leaves _triggerTimer null, and each band edit then uploads
            // at once.
            if (_stcAdjustDelay > 0)
            {
                // A DispatcherTimer ticks on the dispatcher of the thread that builds it, so the
                // delayed upload runs there.
                _triggerTimer = new DispatcherTimer(DispatcherPriority.Normal);
                _triggerTimer.Interval = TimeSpan.FromMilliseconds(_stcAdjustDelay);
                _triggerTimer.Tick += OnTriggerTimerTimeOut;
            }
        }

        /// <summary>
        /// Gets Band的集合。
        /// </summary>
        public ReadOnlyObservableCollection<RangeViewModel> Bands { get; private set; }

        /// <summary>
        /// 更新其中的数值。
        /// </summary>
        /// <param name="displayValues">
        ///    值。
        /// </param>
        public override void UpdateValues(params string[] displayValues)
        {
            // The band list is rebuilt only when the number of values differs; with the same count
            // the existing bands are updated in place and keep their bindings.
            if (displayValues.Length != _bands.Count)
            {
                _bands.Clear();
                int i = 1;
                foreach (string t in displayValues)
                {
                    // Bands are named 1, 2, 3 and so on; Convert.ToInt32 throws on an entry that
                    // is not an integer.
                    _bands.Add(new RangeViewModel(string.Format("{0}", i), OnBandValueChanged, 5) 
                    { 
                        CurrentValue = Convert.ToInt32(t), 
                        MinValue = _minValue,
                        MaxValue = _maxValue
                    });
                    i++;
                }

                // The new bands already carry their values, so the in-place update below is
                // skipped.
                return;
            }

            for (int i = 0; i < displayValues.Length; i++)
            {
                _bands[i].CurrentValue = Convert.ToInt32(displayValues[i]);
            }
        }

        /// <summary>
        /// 更新其中的某一个数值。
        /// </summary>
        /// <param name="displayValue">
        ///   显示的值。
        /// </param>
        /// <param name="index">
        ///   下标索引。
        /// </param>
        public override void UpdateValue(string displayValue, int index)
        {
            // Out-of-range indexes are ignored, for example when the parameter holds more entries
            // than there are bands.
            if (index >= 0 && index < _bands.Count)
            {
                _bands[index].CurrentValue = Convert.ToInt32(displayValue);
            }
        }

        /// <summary>
        /// 记录修改的STC延时触发。
        /// </summary>
        private void OnBandValueChanged()
        {
            if (_triggerTimer != null)
            {
                // Stop then Start resets the interval, so with 100 ms the upload happens 100 ms
                // after the last edit, not the first.
                _triggerTimer.Stop();
                _triggerTimer.Start();
            }
            else
            {
                UploadParameter();
            }
        }

        /// <summary>
        /// Timer超时。 
        /// </summary>
        /// <param name="sender">
        ///   发送源。
        /// </param>
        /// <param name="e">
        ///   参数。
        /// </param>
        private void OnTriggerTimerTimeOut(object sender, EventArgs e)
        {
            if (_triggerTimer != null)
            {
                // Stopping makes the timer one-shot, so it does not upload again until the next
                // edit restarts it.
                _triggerTimer.Stop();
            }

            UploadParameter();
        }

        /// <summary>
        /// 将当前值上传到Parameter。
        /// </summary>
        private void UploadParameter()
        {
            var builder = new StringBuilder();
            foreach (RangeViewModel vm in Bands)
            {
                int value = vm.CurrentValue;
                // Values from -4 to 4 are written as 0. For example, bands 3, -7 and 12 give
                // "0;-7;12" once the trailing ';' is trimmed.
                builder.Append(Math.Abs(value) < 5 ? 0 : value);
                builder.Append(";");
            }

            string s = builder.ToString().TrimEnd(new[] { ';' });

            if (_adapter != null)
            {
                _adapter.UploadParameterValue(s);
            }
        }

        /// <summary>
        ///   STC的Adapter.
        /// </summary>
        private class STCAdapter : ParameterAdapterBase
        {
            /// <summary>
            ///   构造函数。
            /// </summary>
            public STCAdapter()
                : base(RecordParams.STCMap)
            {
            }

            /// <summary>
            ///   当Meta发生变化时。
            /// </summary>
            protected override void OnParamterMetaChanged()
            {
                // A parameter that is not a StringParameter yields an empty list, which leaves no
                // bands.
                var stringParameter = Parameter as StringParameter;
                string[] array = new string[0];
                if (stringParameter != null)
                {
                    // RemoveEmptyEntries drops empty pieces, such as the one after a trailing ';'.
                    array = stringParameter.Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                }

                TargetViewModel.UpdateValues(array);
            }

            /// <summary>
            ///  当Parameter的Value发生变化时。
            /// </summary>
            /// <param name="sender">
            ///   发送源。
            /// </param>
            /// <param name="e">
            ///   参数。
            /// </param>
            protected override void OnParamterValueChanged(object sender, EventArgs e)
            {
                var stringParameter = Parameter as StringParameter;
                if (stringParameter != null)
                {
                    // Unlike a meta change, this path never adds or removes bands; entries beyond
                    // the band count are dropped by UpdateValue.
                    string[] array = stringParameter.Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < array.Length; i++)
                    {
                        TargetViewModel.UpdateValue(array[i], i);
                    }
                }
            }

            /// <summary>
            /// 将ViewModel的值上传到Parameter。
            /// </summary>
            /// <param name="value">
            ///    value。
            /// </param>
            public void UploadParameterValue(string value)
            {
                var stringParameter = Parameter as StringParameter;
                if (stringParameter != null)
                {
                    stringParameter.Value = value;
                }
            }
        }
    }
}
