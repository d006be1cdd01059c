/*
 * Holds the selected patient's exam list and the exam chosen in it, and raises SelectedExamChanged
 * whenever a different exam is chosen. Exams has a public setter, so callers may swap the list
 * without the selection being reset.
 */
using System;
using System.Collections.ObjectModel;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ArchiveModule.View.Archive
{
    /// <summary>
    /// The exam list of the selected patient and the exam selected in it, whose change it
    /// announces.
    /// </summary>
    public class ExamsWrapper
    {
        private ExamInfo _selectedExam;

        public ExamsWrapper(ReadOnlyObservableCollection<ExamInfo> exams)
        {
            Exams = exams;
        }

        public event EventHandler SelectedExamChanged;

        public ReadOnlyObservableCollection<ExamInfo> Exams { get; set; }

        public ExamInfo SelectedExam
        {
            get { return _selectedExam; }
            set
            {
                // Assigning the exam already selected raises nothing, so listeners react only to a
                // real change.
                if (_selectedExam != value)
                {
                    _selectedExam = value;
                    // The handler is copied first so that an unsubscribe between the null check
                    // and the call cannot leave a null delegate.
                    var handler = SelectedExamChanged;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
        }
    }
}
