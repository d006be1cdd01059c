/*
 * A notifying holder for the object being manipulated plus two state values; only ManipulatingItem
 * raises change notification, while LastState and ManipulatingState change silently.
 */
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Modules.CommentModule.View
{
    public class ManipulatingObject : NotificationObject
    {
        private object _maniplatingObject;
        public object ManipulatingItem
        {
            get { return _maniplatingObject; }
            set
            {
                _maniplatingObject = value;
                RaisePropertyChanged(() => ManipulatingItem);
            }
        }
        public ManipulatingState LastState { get; set; }
        public ManipulatingState ManipulatingState { get; set; }
    }
}
