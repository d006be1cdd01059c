using System;
using Alsaren.DataManager;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Adorners
{
    /// <summary>
    /// sychro adorner for replay mode
    /// </summary>
    public interface ISychroAdorner : IAdorner, IUpdateTransaction
    {
        /// <summary>
        /// Visibility is separate from the update notifications, so hiding an adorner does not by
        /// itself raise Updated.
        /// </summary>
        bool IsVisible { get; set; }

        event EventHandler IsVisibleChanged;

        /// <summary>
        /// event for update adorner
        /// </summary>
        event EventHandler Updated;

        /// <summary>
        /// adorner name
        /// </summary>
		string Name { get; }

        /// <summary>
        /// check the modification to decide if needs to be redownload or rerender
        /// Attention: it's triggered by SychroReplay, If Update point array must be called UpdateTransaction.EndUpdate() not UpdateTransactioin.SuppressPropagation()
        /// </summary>
        /// <param name="modificationType">modification type</param>
        void CheckModify(UpdateIdEnum modificationType);

        /// <summary>
        /// Reload the adorner.
        /// It's always triggerd by function area.
        /// </summary>
        void Reload();

        /// <summary>
        /// lock on updating status for rendering
        /// </summary>
        IDisposable LockOnUpdating();
    }

    /// <summary>
    /// Accessor pairs a change check with a download, so an adorner is only refetched when
    /// CheckModify reports that the modification concerns it.
    /// </summary>
    public interface IAdornerAccessor<T> where T : class, ISychroAdorner
    {
        bool CheckModify(UpdateIdEnum modificationType);

        bool Download(T sychroAdorner);
    }
}
