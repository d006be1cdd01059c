/*
 * Control for a visual area. It exposes a conversion matrix and a reverse matrix, point-to-screen
 * conversion and a data context.
 */
using Alsaren.DataTypes;

namespace Alsaren.Models.Base.RenderModule
{
    public interface IVisualAreaControl
    {
        DMatrix ConvertMatrix { get; }
        DMatrix ReverseMatrix { get; }
        DPoint PointToScreen(DPoint point);

        object DataContext { get; }

        void InitializeCursorStartPositionOnComment(DPoint phyPoint);
    }
}
