/*
 * Presents a formula item by its name and description for binding.
 */
namespace Alsaren.Modules.MeasureModule.View.Config
{
    using Alsaren.Infrastructure.ViewModels;
    using Alsaren.Modules.MeasureModule.Config;

    public class FormularItemVM : ViewModel
    {
        public string Name
        {
            get
            {
                return FormularItem.Name;
            }
        }

        public ConfigFormularItem FormularItem { get; private set; }

        public FormularItemVM(ConfigFormularItem formularItem)
        {
            FormularItem = formularItem;
            Description = FormularItem.Description;
        }
    }
}
