/*
 * Declares an empty internal class, Class1, with no members.
 */
namespace Alsaren.Visuals
{
    class Class1
    {
    }
}
