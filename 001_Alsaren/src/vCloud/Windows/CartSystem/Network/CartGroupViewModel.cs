using System.Linq.Expressions;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace vCloud.Windows.CartSystem.Network
{
    /// <summary>
    /// A named group of parameter view models.
    /// </summary>
    public class CartGroupViewModel : ViewModel
    {
        /// <summary>
        /// Local variable of Name Property
        /// </summary>
        private string _name;

        /// <summary>
        /// gets or sets name property
        /// </summary>
        public string Name 
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(() => Name);
                }
            }
        }

        /// <summary>
        /// gets or sets parameters property
        /// </summary>
        public NamedList<NamedViewModelBase> Parameters { get; set; }

        /// <summary>
        /// Initialize a new instance of the <see cref="CartGroupViewModel"/> class
        /// </summary>
        /// <param name="name">the description of the instance</param>
        public CartGroupViewModel(string name)
        {
            // The constructor argument sets Description, not Name, so Name stays null until it is
            // assigned. Parameters starts empty.
            this.Description = name;
            Parameters = new NamedList<NamedViewModelBase>();
        }
    }
}
