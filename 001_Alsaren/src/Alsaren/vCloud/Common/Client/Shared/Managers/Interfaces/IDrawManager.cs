/*
 * Declares the manager for shapes drawn over a displayed image. It keeps a current ISimpleShape
 * and a shape collection whose changes are reported through CollectionChanged, plus a pan offset
 * and a scale. It offers calls to start, undo, clear and save shapes, and raises Refresh and
 * SaveImage events for the view. Undo, UndoAll and ClearCurrentShape are generic and limited to
 * ISimpleShape types.
 */
using System.Collections.Generic;
using System;
using System.Collections.Specialized;
using System.Drawing;
using Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo.Measure;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public interface IDrawManager : IClientManager
    {
        RegionRect DrawingRect { get; }

        bool CanDraw { get; }

        float OffsetX { get; set; }

        float OffsetY { get; set; }

        float Scale { get; set; }

        ISimpleShape CurrentShape { get; }

        IEnumerable<ISimpleShape> Shapes { get; }

        event NotifyCollectionChangedEventHandler CollectionChanged;

        event EventHandler Refresh;

        event EventHandler SaveImage;

        /// <summary>
        /// Carries a Type, the same kind of argument StartNewShape takes.
        /// </summary>
        event EventHandler<Type> NextSameShapeStarted;

        void ReAssignImageRect(int playIndex, int canvasHeight, int canvasWidth);

        /// <summary>
        /// Takes the image's original height and width together with the canvas height and width,
        /// and returns the image's Rectangle on that canvas.
        /// </summary>
        Rectangle GetImageRect(int imageOriginalHeight, int imageOriginalWidth, int canvasHeight, int canvasWidth);

        void SetCurrentShape(ISimpleShape shape);

        void StartNewShape(Type shapeType);

        void Undo<T>() where T : ISimpleShape;

        void UndoAll<T>() where T : ISimpleShape;

        void ClearAllShapes(bool isRefresh = true);

        void OnRefresh();

        void ClearCurrentShape<T>() where T : ISimpleShape;

        void Clear();

        void SaveDrawedImage();
    }
}
