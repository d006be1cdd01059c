using System.Collections.Generic;
using System.Linq;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.SequenceModule;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.Measure
{
    /// <summary>
    /// The sequence of measures and comments the Undo key takes back, last made or last edited
    /// first.
    /// </summary>
    [Collection("Foundation statics")]
    public class SequenceTests
    {
        private sealed class Entry : IAdornerEntry
        {
            public bool IsReplayed { get; set; }
        }

        [Fact]
        public void UndoTakesBackTheLastEditedEntryUnlessItsOwnerKeepsIt()
        {
            using (new ModelSettings())
            {
                var sequence = new SequenceManagerImpl();
                Entry a = new Entry(), b = new Entry(), c = new Entry();
                sequence.AddEntry(a);
                sequence.AddEntry(b);
                sequence.AddEntry(c);

                sequence.EditEntry(a);
                Assert.Equal(new IAdornerEntry[] { b, c, a }, sequence.Entries.ToList());
                sequence.DelelteLastEntry();
                Assert.Equal(new IAdornerEntry[] { b, c }, sequence.Entries.ToList());

                sequence.DeleteLastEntryRequest += (s, e) => e.Cancel = e.Instance == c;
                sequence.DelelteLastEntry();
                Assert.Equal(new IAdornerEntry[] { b, c }, sequence.Entries.ToList());
            }
        }

        [Fact]
        public void ClearingLetsTheOwnersSeeTheEntriesFirstAndUndoOrEditOfWhatIsNotThereDoesNothing()
        {
            using (new ModelSettings())
            {
                var sequence = new SequenceManagerImpl();
                var entry = new Entry();
                sequence.AddEntry(entry);
                var seen = new List<IAdornerEntry>();
                sequence.ClearEntries += (s, e) => seen.AddRange(sequence.Entries);

                sequence.Clear();

                Assert.Equal(new IAdornerEntry[] { entry }, seen);
                Assert.Empty(sequence.Entries);
                sequence.DelelteLastEntry();
                sequence.EditEntry(entry);
                Assert.Empty(sequence.Entries);
            }
        }
    }
}
