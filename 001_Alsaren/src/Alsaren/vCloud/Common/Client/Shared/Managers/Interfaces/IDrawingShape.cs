/*
 * Declares a shape that is drawn interactively and joins ISimpleShape with IShape. It has a state,
 * an index, and start and end CrossGuider handles, one of which can be selected. It exposes a
 * DisplayValue with its change event, and calls to activate either guider, start an end circle
 * guider at a point, check validity and end the shape.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo.Measure;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// 可绘制形状接口。
    /// </summary>
    public interface IDrawingShape : ISimpleShape, IShape
    {
        DrawingShapeState State { get; }

        int Index { get; set; }

        CrossGuider StartCrossGuider { get; set; }

        CrossGuider EndCrossGuider { get; set; }

        CrossGuider SelectedCrossGuider { get; }

        void End();

        bool IsValidShape();

        void StartEndCircleGuider(float x, float y);

        string DisplayValue { get; }

        bool IsStartCorssGuiderSelected();

        bool CanEndCrossGuiderStart();

        void ActiveStartCrossGuider();

        void ActiveEndCrossGuider();

        event EventHandler DisplayValueChanged;

        event EventHandler EndCrossGuiderChanged;
    }
}
