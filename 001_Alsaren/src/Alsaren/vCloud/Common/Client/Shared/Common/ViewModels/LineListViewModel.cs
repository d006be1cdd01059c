/*
 * Splits a flat list of client models into rows of a fixed column count, creating one line view
 * model per row in a bound observable collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Common.ViewModels
{
    public abstract class LineListViewModel<T> : BasePageViewModel
        where T : ILineViewModel, new()
    {
        protected ObservableCollection<T> _lineItemsSource;

        public ObservableCollection<T> LineItemsSource
        {
            get => _lineItemsSource;
            set
            {
                _lineItemsSource = value;
                OnPropertyChanged(() => LineItemsSource);
            }
        }

        /// <summary>
        /// Clears the existing lines and then fills rows of size columns, with the remainder in the
        /// last row; e.g. 7 items and 3 columns give rows of 3, 3 and 1. Zero columns or a null
        /// list leaves the lines untouched, and an empty list just clears them. LineItemsSource
        /// must already be set.
        /// </summary>
        public void ReloadLineViewModels(IReadOnlyList<IClientModel> lists, int columns)
        {
            if (columns == 0 || lists == null)
                return;

            _lineItemsSource.Clear();

            var tempList = new List<IClientModel>();
            for (var i = 0; i < lists.Count; i++)
            {
                tempList.Add(lists[i]);
                if (i == lists.Count - 1)
                {
                    AddLineItemsSource(tempList, columns);
                    continue;
                }

                if (tempList.Count == columns)
                {
                    AddLineItemsSource(tempList, columns);
                }
            }
        }

        private void AddLineItemsSource(ICollection<IClientModel> lists, int columns)
        {
            var lineVm = new T
            {
                ColumnNums = columns
            };
            lineVm.Initialize(lists);
            _lineItemsSource.Add(lineVm);
            // Empties the shared buffer so the caller's loop starts the next row from zero.
            lists.Clear();
        }
    }
}
