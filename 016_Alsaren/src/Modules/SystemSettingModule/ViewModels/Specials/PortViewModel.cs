/*
 * Keeps a port-number string within 0 to 65535, with at most 5 characters allowed by the base.
 */
using System.Globalization;

namespace Alsaren.Modules.SystemSettingModule.ViewModels
{
    // Port
    public class PortViewModel : SingleStringViewModel
    {
        public PortViewModel(string name)
            : base(name, 5, false)
        {
        }

        /// <summary>
        /// Text that parses as an integer is clamped and rewritten in invariant form; other text
        /// stays as typed. For example, "70000" becomes "65535", "-3" becomes "0", and "080"
        /// becomes "80". Value is written only when it differs, so a second pass over the same text
        /// changes nothing.
        /// </summary>
        protected override void OnValueChanged()
        {
            int result;
            if (int.TryParse(Value, out result))
            {
                if (result < 0)
                    result = 0;
                if (result > 65535)
                    result = 65535;

                string str = result.ToString(CultureInfo.InvariantCulture);

                if (Value == null || Value != str)
                {
                    Value = str;
                }
            }
        }

    }
}
