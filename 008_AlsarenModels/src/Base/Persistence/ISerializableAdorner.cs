/*
 * Lets an adorner be persisted as a list of AdornerProperty entries. GetAdornerProperties reads
 * them out, SetAdornerProperties applies a list back, and TypeName is exposed alongside them.
 */
using System;
using System.Collections.Generic;
using Alsaren.Models.Base.Adorners;
using Alsaren.Models.Base.Utils;
using Alsaren.Core.Collections;

namespace Alsaren.Models.Base.Persistence
{
    public interface ISerializableAdorner
    {
        IList<AdornerProperty> GetAdornerProperties();
        void SetAdornerProperties(IList<AdornerProperty> adornerProperties);
        String TypeName { get; }
    }
}
