/*
 * A bindable error entry whose Message and Index raise property-change notifications on every set,
 * even when the value is unchanged, while Sender records the originating object and is fixed after
 * construction.
 */
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Infrastructure.DataTypes
{
    public class ErrorMessage : NotificationObject
    {
        private int _index;

        private string _message;

        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                RaisePropertyChanged(() => Index);
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                RaisePropertyChanged(() => Message);
            }
        }

        public object Sender { get; private set; }


        /// <summary>
        /// Sender is passed to Validator before being stored. Message defaults to an empty string
        /// and is assigned through its setter, so construction already raises a change for Message.
        /// </summary>
        public ErrorMessage(object sender, string message = "")
        {
            Validator.CheckArgumentNotNull(sender,"sender");

            Sender = sender;

            Message = message;
        }
    }
}
