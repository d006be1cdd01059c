using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Alsaren.Infrastructure.ViewModels
{
    /// <summary>
    /// Base of objects that tell bindings about property changes. A property is named by a string
    /// or by a lambda that reads it: RaisePropertyChanged(() => Name).
    /// </summary>
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            RaisePropertyChanged(ExtractPropertyName(propertyExpression));
        }

        /// <summary>
        /// The name of the member the lambda reads; throws when the body is no member access.
        /// </summary>
        protected static string ExtractPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }

            var memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException("The expression is not a member access expression.", "propertyExpression");
            }

            return memberExpression.Member.Name;
        }
    }
}
