/*
 * Declares access to class types implementing ISychroAdorner: CheckModify takes a modification
 * type, and Download takes one adorner and returns a Boolean.
 */
using Alsaren.DataManager;
using Alsaren.Core.Interface.Container;

namespace Alsaren.Models.Base.Adorners
{
    public interface IAdornerAccessor<T> where T: class,ISychroAdorner
    {
        bool CheckModify(UpdateIdEnum modificationType);
        bool Download(T sychroAdorner);
    }
}
