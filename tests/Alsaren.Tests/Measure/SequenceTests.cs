/*
 * Checks the undo sequence from the started workstation's registry. AddEntry appends an entry, and
 * EditEntry moves an entry to the end. DelelteLastEntry removes the last entry unless a
 * DeleteLastEntryRequest handler sets Cancel. Clear raises ClearEntries and leaves the list empty.
 * The whole-list assertions hold only because each test's fresh start gives an empty sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.CommentModule;
using Alsaren.Modules.SequenceModule;
using Alsaren.Tests.Foundation;
using Xunit;

namespace Alsaren.Tests.Measure
{
    /// <summary>
    /// The sequence of measures and comments of the workstation's start that the Undo key takes back, last made
    /// or last edited first; its entries here are the comment module's text comments.
    /// </summary>
    [Collection("Foundation statics")]
    public class SequenceTests : IDisposable
    {
        private readonly ShippedStart _shipped = new ShippedStart();
        private readonly ISequenceManager _sequence;

        /// <summary>
        /// Start has to run first, because the sequence manager is looked up in the registry that
        /// the start installs.
        /// </summary>
        public SequenceTests()
        {
            _shipped.Start();
            _sequence = ServiceManager.Instance.GetService<ISequenceManager>();
        }

        public void Dispose() => _shipped.Dispose();

        [Fact]
        public void UndoTakesBackTheLastEditedEntryUnlessItsOwnerKeepsIt()
        {
            TextAnnotation a = new TextAnnotation(), b = new TextAnnotation(), c = new TextAnnotation();
            _sequence.AddEntry(a);
            _sequence.AddEntry(b);
            _sequence.AddEntry(c);

            // Editing a moves it from first to last, so a, b, c becomes b, c, a, and the next undo
            // takes a rather than c.
            _sequence.EditEntry(a);
            Assert.Equal(new IAdornerEntry[] { b, c, a }, _sequence.Entries.ToList());
            _sequence.DelelteLastEntry();
            Assert.Equal(new IAdornerEntry[] { b, c }, _sequence.Entries.ToList());

            // The handler cancels only when the entry is c, which is now last, so this undo leaves
            // b, c as they were.
            _sequence.DeleteLastEntryRequest += (s, e) => e.Cancel = e.Instance == c;
            _sequence.DelelteLastEntry();
            Assert.Equal(new IAdornerEntry[] { b, c }, _sequence.Entries.ToList());
        }

        [Fact]
        public void ClearingLetsTheOwnersSeeTheEntriesFirstAndUndoOrEditOfWhatIsNotThereDoesNothing()
        {
            var entry = new TextAnnotation();
            _sequence.AddEntry(entry);
            var seen = new List<IAdornerEntry>();
            // The handler reads Entries while the event runs, so seen holds the entry only if
            // ClearEntries is raised before the list is emptied.
            _sequence.ClearEntries += (s, e) => seen.AddRange(_sequence.Entries);

            _sequence.Clear();

            Assert.Equal(new IAdornerEntry[] { entry }, seen);
            Assert.Empty(_sequence.Entries);
            // On the emptied sequence, neither an undo nor an edit of an entry that is no longer
            // there may throw or bring the entry back.
            _sequence.DelelteLastEntry();
            _sequence.EditEntry(entry);
            Assert.Empty(_sequence.Entries);
        }
    }
}
