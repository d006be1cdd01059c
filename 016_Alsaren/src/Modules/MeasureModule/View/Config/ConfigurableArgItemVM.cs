/*
 * Exposes one configurable argument, with its fixed list of choices, for binding, and writes the
 * chosen value straight into the argument model.
 */
namespace Alsaren.Modules.MeasureModule.View.Config
{
    using System.Collections.ObjectModel;
    using Alsaren.Infrastructure.ViewModels;
    using Alsaren.Modules.MeasureModule.Config;

    public class ConfigurableArgItemVM : ViewModel
    {
        private readonly ConfigurableArgItem _item;

        public string Name
        {
            get
            {
                return _item.Name;
            }
        }

        /// <summary>
        /// A copy of the choices taken at construction. Later changes to the model's list are not
        /// reflected.
        /// </summary>
        public ObservableCollection<string> Values { get; private set; }

        public string Value
        {
            get
            {
                return _item.Value;
            }

            // A null write (nothing picked) is dropped and no notification is raised.
            set
            {
                // The value is written as given and is not checked against Values.
                if (value != null)
                {
                    _item.Value = value;
                    RaisePropertyChanged(() => Value);
                }
            }
        }

        public ConfigurableArgItemVM(ConfigurableArgItem argItem)
        {
            _item = argItem;
            Description = _item.Name;
            Values = new ObservableCollection<string>(_item.Values);
        }
    }
}
