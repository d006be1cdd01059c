/*
 * Wraps one key/value pair for display, with the key as the Id and the value as the Description.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Modules.MeasureModule.View.Specifics
{
    public class KeyValueItemVM : ViewModel
    {
        private string _id;
        public string Id
        {
            get
            {
                return _id;
            }
            private set
            {
                // Notification is raised only when the Id actually changes.
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged(() => Id);
                }
            }
        }


        public KeyValueItemVM(KeyValuePair<string,string> type)
        {
            Id = type.Key;
            Description = type.Value;
        }
    }
}
