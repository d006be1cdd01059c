/*
 * Holds one report title item's text and formatting as strings, plus the inherited IsEnabled flag.
 * Each property raises a change notification only when its value changes. The constructor applies
 * its arguments through UpdateProperties and also keeps them as defaults, so SetToDefaultValue can
 * return the item to its initial state after edits.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.ViewModels
{
    internal class TitleItemViewModel : ViewModel
    {
        /// <summary>
        /// Read-only copies of the constructor arguments. Nothing changes them after construction,
        /// so every reset restores the same values.
        /// </summary>
        private readonly string _defaultValue;

        private readonly string _defaultFontFamily;

        private readonly string _defaultFontSize;

        private readonly string _defaultFontWeight;

        private readonly string _defaultFontStyle;

        private readonly string _defaultFontColor;

        private readonly string _defaultHorizontalAlignment;

        private readonly string _defaultVerticalAlignment;

        private readonly bool _defaultIsEnabled;

        /// <summary>
        /// Current values behind the bindable properties. They are null until the constructor runs
        /// UpdateProperties.
        /// </summary>
        private string _value;

        private string _fontFamily;

        private string _fontSize;

        private string _fontWeight;

        private string _fontStyle;

        private string _fontColor;

        private string _horizontalAlignment;

        private string _verticalAlignment;

        /// <summary>
        /// Gets or sets the string value.
        /// </summary>
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                // String inequality compares content, so setting an equal string raises no
                // notification. The same holds for every property below.
                if (_value != value)
                {
                    _value = value;
                    OnPropertyChanged(() => Value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the font family value.
        /// </summary>
        public string FontFamily
        {
            get
            {
                return _fontFamily;
            }
            set
            {
                if (value != _fontFamily)
                {
                    _fontFamily = value;
                    OnPropertyChanged(() => FontFamily);
                }
            }
        }

        /// <summary>
        /// Gets or sets the font size value.
        /// </summary>
        public string FontSize
        {
            get
            {
                return _fontSize;
            }
            set
            {
                if (value != _fontSize)
                {
                    _fontSize = value;
                    OnPropertyChanged(() => FontSize);
                }
            }
        }

        /// <summary>
        /// Gets or sets the font weight value.
        /// </summary>
        public string FontWeight
        {
            get
            {
                return _fontWeight;
            }
            set
            {
                if (value != _fontWeight)
                {
                    _fontWeight = value;
                    OnPropertyChanged(() => FontWeight);
                }
            }
        }

        /// <summary>
        /// Gets or sets the font style value.
        /// </summary>
        public string FontStyle
        {
            get
            {
                return _fontStyle;
            }
            set
            {
                if (value != _fontStyle)
                {
                    _fontStyle = value;
                    OnPropertyChanged(() => FontStyle);
                }
            }
        }

        /// <summary>
        /// Gets or sets the font color value.
        /// </summary>
        public string FontColor
        {
            get
            {
                return _fontColor;
            }
            set
            {
                if (value != _fontColor)
                {
                    _fontColor = value;
                    OnPropertyChanged(() => FontColor);
                }
            }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment value.
        /// </summary>
        public string HorizontalAlignment
        {
            get
            {
                return _horizontalAlignment;
            }
            set
            {
                if (value != _horizontalAlignment)
                {
                    _horizontalAlignment = value;
                    OnPropertyChanged(() => HorizontalAlignment);
                }
            }
        }

        /// <summary>
        /// Gets or sets the vertical alignment value.
        /// </summary>
        public string VerticalAlignment
        {
            get
            {
                return _verticalAlignment;
            }
            set
            {
                if (value != _verticalAlignment)
                {
                    _verticalAlignment = value;
                    OnPropertyChanged(() => VerticalAlignment);
                }
            }
        }

        /// <summary>
        /// Applies the values through the property setters first; each non-null argument raises a
        /// notification as it replaces the initial null. The same arguments are then recorded as
        /// defaults.
        /// </summary>
        public TitleItemViewModel(
            string value,
            string fontFamily,
            string fontSize,
            string fontWeight,
            string fontStyle,
            string fontColor,
            string horizontalAlignment,
            string verticalAlignment,
            bool isEnabled)
        {
            UpdateProperties(value, fontFamily, fontSize, fontWeight, fontStyle, fontColor, horizontalAlignment,
                verticalAlignment, isEnabled);

            _defaultValue = value;
            _defaultFontFamily = fontFamily;
            _defaultFontSize = fontSize;
            _defaultFontWeight = fontWeight;
            _defaultFontStyle = fontStyle;
            _defaultFontColor = fontColor;
            _defaultHorizontalAlignment = horizontalAlignment;
            _defaultVerticalAlignment = verticalAlignment;
            _defaultIsEnabled = isEnabled;
        }

        /// <summary>
        /// Restores all nine values captured by the constructor. Properties already at their
        /// default raise nothing.
        /// </summary>
        public void SetToDefaultValue()
        {
            UpdateProperties(_defaultValue, _defaultFontFamily, _defaultFontSize, _defaultFontWeight, _defaultFontStyle,
                _defaultFontColor, _defaultHorizontalAlignment, _defaultVerticalAlignment, _defaultIsEnabled);
        }

        /// <summary>
        /// Sets each property through its own setter in a fixed order, so listeners get one
        /// notification per changed value, not one for the whole item. IsEnabled is inherited from
        /// the base ViewModel.
        /// </summary>
        public void UpdateProperties(
            string value,
            string fontFamily,
            string fontSize,
            string fontWeight,
            string fontStyle,
            string fontColor,
            string horizontalAlignment,
            string verticalAlignment,
            bool isEnabled)
        {
            Value = value;
            FontFamily = fontFamily;
            FontSize = fontSize;
            FontWeight = fontWeight;
            FontStyle = fontStyle;
            FontColor = fontColor;
            HorizontalAlignment = horizontalAlignment;
            VerticalAlignment = verticalAlignment;
            IsEnabled = isEnabled;
        }
    }
}
