/*
 * NotSelected is zero, and ApplicationInfo.GetSpecies returns it when no species matches.
 */
namespace Alsaren.Mode.Interfaces
{
    public enum SpeciesType
    {
        NotSelected = 0,
        Bovine = 1,
        Canine = 2,
        Equine = 3,
        Feline = 4,
        Ovine = 5,
        Swine = 6,
    }
}
