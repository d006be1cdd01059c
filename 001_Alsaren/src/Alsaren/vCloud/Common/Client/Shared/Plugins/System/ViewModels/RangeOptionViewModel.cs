/*
 * Setting rows for bounded numeric parameters. Unlike the plain option rows, setting Value here
 * only updates the parameter and raises change notifications. Saving to user settings happens when
 * the view runs LostFocusCommand, so each intermediate edit is not saved. The int and long rows
 * expose the parameter's bounds and a ValueDescription text built from a format string. The long
 * row also has a "DiskSize" mode that scales a byte count into KB, MB, GB or TB.
 */
using System.Windows.Input;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels
{
    public abstract class RangeOptionViewModel<T> : SettingOptionViewModel<T> where T : IParameter
    {
        public ICommand LostFocusCommand { get; }


        protected RangeOptionViewModel(T parameter) : base(parameter)
        {
            this.LostFocusCommand = new RelayCommand(this.OnExecuteLostFocus);
        }

        /// <summary>
        /// This is the only save path for range options, because the Value setters below do not
        /// call SaveValue.
        /// </summary>
        private void OnExecuteLostFocus(object o)
        {
            this.SaveValue();
        }
    }

    public class RangeIntOptionViewModel : RangeOptionViewModel<RangeIntParameter>
    {
        private readonly string _valueFormat;

        public int Value
        {
            get { return this.Parameter.Value; }
            set
            {
                if (this.Parameter.Value != value)
                {
                    this.Parameter.Value = value;
                    this.OnPropertyChanged(() => this.Value);
                    // ValueDescription is computed from Value, so it is announced again whenever
                    // Value changes.
                    this.OnPropertyChanged(() => this.ValueDescription);
                }
            }
        }

        public int MinValue
        {
            get { return this.Parameter.MinValue; }
        }

        public int MaxValue
        {
            get { return this.Parameter.MaxValue; }
        }

        public string ValueDescription
        {
            get
            {
                // A zero or negative value gives an empty description instead of a formatted one.
                // The format string receives the value as argument {0}.
                if (this.Value <= 0)
                {
                    return string.Empty;
                }
                return string.Format(_valueFormat, this.Value);
            }
        }

        public RangeIntOptionViewModel(RangeIntParameter parameter, string valueFormat) : base(parameter)
        {
            _valueFormat = valueFormat;
        }
    }

    public class RangeLongOptionViewModel : RangeOptionViewModel<RangeLongParameter>
    {
        private readonly string _valueFormat;

        public long Value
        {
            get { return this.Parameter.Value; }
            set
            {
                if (this.Parameter.Value != value)
                {
                    this.Parameter.Value = value;
                    this.OnPropertyChanged(() => this.Value);
                    // The description is recomputed from Value, so it must be announced alongside
                    // it.
                    this.OnPropertyChanged(() => this.ValueDescription);
                }
            }
        }

        public long MinValue
        {
            get { return this.Parameter.MinValue; }
        }

        public long MaxValue
        {
            get { return this.Parameter.MaxValue; }
        }

        public string ValueDescription
        {
            get
            {
                // Byte scaling uses powers of 1024: 1048576 is 1024², 1073741824 is 1024³ and
                // 1099511627776 is 1024⁴. For example, 1536 gives 1536 / 1024 = 1.5, shown as
                // "1.50 KB", and 3221225472 gives "3.00 GB". The ToString("f2") results use the
                // current culture's decimal separator.
                if (_valueFormat == "DiskSize")
                {
                    if (Value == 1024L)
                    {
                        return "1.00 KB";
                    }
                    if (Value > 1024L && Value < 1048576)
                    {
                        return (Value / 1024d).ToString("f2") + " KB";
                    }
                    if (Value == 1048576)
                    {
                        return "1.00 MB";
                    }
                    if (Value > 1048576 && Value < 1073741824)
                    {
                        return (Value / 1048576d).ToString("f2") + " MB";
                    }
                    if (Value == 1073741824)
                    {
                        return "1.00 GB";
                    }
                    if (Value > 1073741824 && Value < 1099511627776)
                    {
                        return (Value / 1073741824d).ToString("f2") + " GB";
                    }
                    if (Value == 1099511627776)
                    {
                        return "1.00 TB";
                    }
                    if (Value > 1099511627776)
                    {
                        return (Value / 1099511627776d).ToString("f2") + " TB";
                    }
                    // Anything below 1024 lands here, including zero and negative values, for
                    // example "500 Byte". The empty-text rule further down does not apply in
                    // DiskSize mode.
                    return Value + " Byte";
                }

                // This path is reached only for formats other than "DiskSize".
                if (this.Value <= 0)
                {
                    return string.Empty;
                }
                return string.Format(_valueFormat, this.Value);
            }
        }

        public RangeLongOptionViewModel(RangeLongParameter parameter, string valueFormat) : base(parameter)
        {
            _valueFormat = valueFormat;
        }
    }
}
