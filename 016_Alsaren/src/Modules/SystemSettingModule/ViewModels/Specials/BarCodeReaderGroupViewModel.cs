/*
 * A settings group named "BarCodeGroup" with one boolean parameter keyed "UseBarCodeReader". The
 * parameter is exposed as Enable and added to the inherited Parameters list, so the group carries
 * it.
 */
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class BarCodeReaderGroupViewModel:GroupViewModel
    {
        public const string GroupTitle = "BarCodeGroup";
        public const string BarCodeEnable = "UseBarCodeReader";

        public BoolViewModel Enable { get; private set; }

        public BarCodeReaderGroupViewModel() : base(GroupTitle)
        {
            Enable = new BoolViewModel(BarCodeEnable);
            Parameters.Add(Enable);
        }


    }
}
