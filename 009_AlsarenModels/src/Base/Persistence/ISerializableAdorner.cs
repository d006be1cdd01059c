/*
 * Persists an adorner as a type name plus a list of AdornerProperty values that can be read out
 * and written back.
 */
using System.Collections.Generic;

namespace Alsaren.Models.Base.Persistence
{
    public interface ISerializableAdorner
    {
        string TypeName { get; }
        IList<AdornerProperty> GetAdornerProperties();
        void SetAdornerProperties(IList<AdornerProperty> adornerProperties);
    }
}
