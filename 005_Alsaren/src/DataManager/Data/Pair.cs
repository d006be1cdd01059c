/*
 * Mutable key and value struct with public fields, copied by value on assignment.
 */
namespace Alsaren.DataManager.Data;

public struct Pair<T1, T2>
{
    public T1 Key;
    public T2 Value;
}
