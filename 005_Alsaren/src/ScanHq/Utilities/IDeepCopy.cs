/*
 * Deep-copy contracts: an untyped version marked Obsolete and a covariant generic version
 * returning T.
 */
using System;
using System.Reflection;

namespace Alsaren.ScanHq.Utilities
{
    [Obsolete("TODO Dana, think about more for this interface")]
    public interface IDeepCopy
    {
        object DeepCopy();
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public interface IDeepCopy<out T>
    {
        T DeepCopy();
    }
}
