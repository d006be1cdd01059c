/*
 * A GroupViewModel subclass that adds nothing beyond passing its name to the base.
 */
namespace Alsaren.Modules.SystemSettingModule.ViewModels
{
    public class FakeGroupViewModel : GroupViewModel
    {
        public FakeGroupViewModel(string name) : base(name) { }
    }
}
