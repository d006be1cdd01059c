/*
 * Mirrors the draw manager's shape collection into Shapes for binding and creates new line or area
 * shapes on request. Adds and removes are copied item by item, keeping only drawing shapes, and
 * Reset empties the list. A NextSameShapeStarted event starts another shape of the given type
 * through the base class's drawability check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo.Measure;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels.Measure
{
  public class ImageDrawingViewModel : ImageBaseViewModel<IDrawingShape>
  {

    #region Fields

    private readonly Dictionary<Type, Func<int, RegionRect, IDrawingShape>> _shapeCreator;

    #endregion

    #region Properties

    public ObservableCollection<IDrawingShape> Shapes { get; }

    #endregion

    #region Constructor

    public ImageDrawingViewModel()
    {
      Shapes =new ObservableCollection<IDrawingShape>();
      DrawManager.NextSameShapeStarted += OnNextSameShapeStarted;
      DrawManager.CollectionChanged += OnCollectionChanged;
      // Only StraightLine and TraceArea can be created; CreateShape ignores any other type.
      _shapeCreator = new Dictionary<Type, Func<int, RegionRect, IDrawingShape>>()
      {
        {typeof (StraightLine), (index,rect) =>new StraightLine(index, rect)},
        {typeof (TraceArea), (index, rect) => new TraceArea(index, rect)}
      };
    }

    #endregion

    #region Private Members

    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          AddItems(e);
          break;
        case NotifyCollectionChangedAction.Remove:
          RemoveItems(e);
          break;
        case NotifyCollectionChangedAction.Reset:
          Shapes.Clear();
          break;
      }
    }

    private void RemoveItems(NotifyCollectionChangedEventArgs e)
    {
      foreach (var item in e.OldItems)
      {
        if (item is IDrawingShape)
          Shapes.Remove(item as IDrawingShape);
      }
    }

    private void AddItems(NotifyCollectionChangedEventArgs e)
    {
      foreach (var item in e.NewItems)
      {
        if (item is IDrawingShape)
          Shapes.Add(item as IDrawingShape);
      }
    }

    private void OnNextSameShapeStarted(object sender, Type e)
    {
      StartNewDrawingShape(e);
    }

    protected override void CreateShape(Type type)
    {
      if (_shapeCreator.ContainsKey(type))
      {
        DrawManager.ClearCurrentShape<IDrawingShape>();
        // The new shape's index is one past the current count: with two shapes in Shapes, the new
        // one gets 3. Any unfinished current shape is cleared first.
        DrawManager.SetCurrentShape(_shapeCreator[type].Invoke(Shapes.Count + 1, DrawManager.DrawingRect));
      }

    }

    #endregion

    #region Override Members

    public override void Dispose()
    {
      // Dispose must run to detach from the draw manager's events; until then this instance stays
      // subscribed.
      base.Dispose();
      Shapes.Clear();
      DrawManager.NextSameShapeStarted -= OnNextSameShapeStarted;
      DrawManager.CollectionChanged -= OnCollectionChanged;
    }

    #endregion
  }
}
