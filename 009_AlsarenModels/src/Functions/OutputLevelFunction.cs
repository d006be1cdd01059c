using System;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;

namespace Alsaren.Models.Functions
{
    /// <summary>
    /// The acoustic output (MI and TI) of a visual, as the acquisition engine reports it; each new
    /// value raises OutputLevelChanged.
    /// </summary>
    public class OutputLevelFunction : FunctionBase, IOutputLevelFunction
    {
        private bool _supportShow;
        private string _tiDescription;
        private double _mi;
        private double _ti;
        private double _cbiMi;
        private double _cbiTi;
        private double _therapyMi;
        private double _therapyTi;

        public OutputLevelFunction()
        {
            Name = FunctionIds.OutputLevelFunction;
        }

        public event EventHandler OutputLevelChanged;

        public bool SupportShow { get { return _supportShow; } set { _supportShow = value; OnOutputLevelChanged(); } }

        public string TiDescription { get { return _tiDescription; } set { _tiDescription = value; OnOutputLevelChanged(); } }

        public double Mi { get { return _mi; } set { _mi = value; OnOutputLevelChanged(); } }

        public double Ti { get { return _ti; } set { _ti = value; OnOutputLevelChanged(); } }

        public double CbiMi { get { return _cbiMi; } set { _cbiMi = value; OnOutputLevelChanged(); } }

        public double CbiTi { get { return _cbiTi; } set { _cbiTi = value; OnOutputLevelChanged(); } }

        public double TherapyMi { get { return _therapyMi; } set { _therapyMi = value; OnOutputLevelChanged(); } }

        public double TherapyTi { get { return _therapyTi; } set { _therapyTi = value; OnOutputLevelChanged(); } }

        /// <summary>
        /// The key of a thermal index kind as the title bar shows it (TIS, TIB, TIC): a value naming the kind
        /// (soft tissue, bone, cranial, or its letter) gives "TI" and its first letter; a key stays as it is.
        /// </summary>
        public static string GetTIKey(string value)
        {
            if (string.IsNullOrEmpty(value) || value.StartsWith("TI", StringComparison.OrdinalIgnoreCase))
            {
                return value;
            }
            return "TI" + char.ToUpperInvariant(value[0]);
        }

        private void OnOutputLevelChanged()
        {
            var handler = OutputLevelChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
