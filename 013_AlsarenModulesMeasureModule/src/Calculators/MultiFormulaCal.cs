/*
 * Extends the calculator base with a list of formula names, which subclasses fill through
 * InnerAvailableFormulas and outside code can only read. SelectedFormula accepts only a name from
 * that list, and each accepted assignment raises SelectedFormulaChanged through the overridable
 * OnSelectedFormulaChanged.
 */
using System;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Items;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    public abstract class MultiFormulaCal<T> : Calculator<T> where T : IMeasureItem
    {
        private NotificationList<string> _availableFormulas = new NotificationList<string>();
        private string _selectedFormula;

        public IReadableList<string> AvailableFormulas { get { return _availableFormulas; } }

        protected NotificationList<string> InnerAvailableFormulas { get { return _availableFormulas; } }

        public string SelectedFormula
        {
            get { return _selectedFormula; }
            // A new value is accepted only when it is non-null and present in
            // AvailableFormulas.
            set
            {
                if (value != null && AvailableFormulas.Contains(value))
                {
                    // Assigning the formula that is already selected still counts as accepted and
                    // raises the change notification again.
                    _selectedFormula = value;
                    OnSelectedFormulaChanged();
                }
            }
        }

        public event EventHandler SelectedFormulaChanged;

        protected MultiFormulaCal(T measureItem) : base(measureItem)
        {
            
        }

        protected virtual void OnSelectedFormulaChanged()
        {
            // Raises the event with empty arguments; handlers read SelectedFormula for the new
            // value.
            if (SelectedFormulaChanged != null) SelectedFormulaChanged(this, EventArgs.Empty);
        }
    }
}
