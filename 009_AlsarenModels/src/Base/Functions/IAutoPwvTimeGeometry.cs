/*
 * Adorner geometry exposing heart cycles as a readable list, with Update accepting any enumerable
 * of cycles and a Reset.
 */
using Alsaren.Infrastructure.Collections;
using System.Collections.Generic;

namespace Alsaren.Models.Base.Functions
{
    public interface IAutoPwvTimeGeometry : IAdornerGeometry
    {
        IReadableList<HeartCycle> HeartCycles { get; }
        void Reset();
        void Update(IEnumerable<HeartCycle> heartCycles);
    }
}
