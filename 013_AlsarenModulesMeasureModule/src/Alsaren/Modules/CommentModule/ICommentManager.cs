// Written for the build: declared nowhere in the sources; only the members its callers use, as
// CommentManagerImpl implements them.
using System;
using System.Collections.Generic;
using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Modules.CommentModule
{
    public interface ICommentManager
    {
        event EventHandler CommentsUpdated;

        event EventHandler CommentWindowOpenedChanged;

        event EventHandler CurrntCommentFinished;

        event EventHandler CommentRemoved;

        bool IsCommentWindowOpened { get; }

        bool IsCursorShow { get; set; }

        IconAnnotation ItemInRotation { get; set; }

        void DoComment();

        void FinishCurrentComment();

        void ClearComments();

        void UpdateComments(ApplicationInfo application, IEnumerable<string> comments);

        IEnumerable<string> GetComments(ApplicationInfo application);

        void MoveCursor(System.Windows.Point position);
    }
}
