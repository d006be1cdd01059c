// Written for the build: declared nowhere in the sources; only the members its callers use, as
// SequenceManagerImpl implements them.
using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.SequenceModule
{
    public interface ISequenceManager
    {
        event EventHandler ClearEntries;

        event EventHandler<CancelNotifyEventArgs<IAdornerEntry>> DeleteAdornerEntryRequest;

        event EventHandler<CancelNotifyEventArgs<IAdornerEntry>> DeleteLastEntryRequest;

        event EventHandler<CollectionChangedArgs<IAdornerEntry>> EntriesCollectinChanged;

        IReadableList<IAdornerEntry> Entries { get; }

        void AddEntry(IAdornerEntry entry);

        void RemoveEntry(IAdornerEntry entry);

        void EditEntry(IAdornerEntry entry);

        void Clear();

        void DelelteLastEntry();
    }
}
