using System;
using System.Collections.Generic;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Functions
{
    /// <summary>
    /// Written from its callers (the touch panel's biopsy guide control): the biopsy guides of the visual's probe; the chosen one (CurrentBiopsyIndex) is drawn. A new list of guides raises BiopsyMetaChanged.
    /// A visual lists it under the name "Biopsy"; each change of its state raises StateChanged.
    /// </summary>
    public class BiopsyFunction : FunctionBase
    {
        public BiopsyFunction(IVisual visual)
        {
            Name = "Biopsy";
            Visual = visual;
        }

        public IVisual Visual { get; private set; }

        private IList<string> _currentBiopsies = new List<string>();
        private int _currentBiopsyIndex;

        public event EventHandler BiopsyMetaChanged;

        public bool IsBiopsyEnable
        {
            get { return _currentBiopsies.Count > 0; }
        }

        public string BiopsyDescription { get; private set; }

        /// <summary>
        /// The names of the probe's guides.
        /// </summary>
        public IList<string> CurrentBiopsies
        {
            get { return _currentBiopsies; }
        }

        public int CurrentBiopsyIndex
        {
            get { return _currentBiopsyIndex; }
            set
            {
                if (_currentBiopsyIndex == value) return;
                _currentBiopsyIndex = value;
                OnStateChanged();
            }
        }

        /// <summary>
        /// The name of the chosen guide; null when the index names none.
        /// </summary>
        public string CurrentBiopsy
        {
            get
            {
                return _currentBiopsyIndex >= 0 && _currentBiopsyIndex < _currentBiopsies.Count
                    ? _currentBiopsies[_currentBiopsyIndex]
                    : null;
            }
        }

        /// <summary>
        /// Takes the guides of a probe (its description and the guides' names); the first is chosen.
        /// </summary>
        public void UpdateBiopsies(string description, IList<string> biopsies)
        {
            BiopsyDescription = description;
            _currentBiopsies = biopsies ?? new List<string>();
            _currentBiopsyIndex = 0;
            var handler = BiopsyMetaChanged;
            if (handler != null) handler(this, EventArgs.Empty);
            OnStateChanged();
        }
    }
}
