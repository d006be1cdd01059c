// Written for the build: declared nowhere in the sources. The scene the product is set up for
// (Product-GeneralSpecification, ApplicableSceneMode): 0 for people, 1 for animals, as the OB table
// loader reads the same setting.
namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    internal enum ApplicationMode
    {
        Other = 0,
        Veterinary = 1
    }
}
