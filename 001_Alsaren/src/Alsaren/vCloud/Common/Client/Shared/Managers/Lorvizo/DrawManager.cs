/*
 * Keeps the shapes drawn over the current image and the region they may be drawn in, and tells
 * views to redraw through events. ReAssignImageRect reads a frame from the current display
 * channel, places it on the canvas with GetImageRect and sets CanDraw from the resulting region.
 * Shapes are added with SetCurrentShape and removed by type with Undo, UndoAll, ClearCurrentShape
 * or ClearAllShapes, and each change raises CollectionChanged. NextSameShapeStarted and SaveImage
 * are only raised here, for listeners to act on.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Reflection;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Vid2;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo
{
	public class DrawManager : IDrawManager
	{
		private readonly List<ISimpleShape> _shapes;
		/// <summary>
		/// Platform display scale. GetImageRect divides canvas sizes by it and multiplies its
		/// results back by it.
		/// </summary>
		private readonly float _scaleDenisty = 1;
		public event EventHandler Refresh;

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		public event EventHandler<Type> NextSameShapeStarted;

		public event EventHandler SaveImage;

		public DrawManager()
		{
			_shapes = new List<ISimpleShape>();
			var platformManager = AppManager.Instance.GetManager<IPlatformManager>();
			_scaleDenisty       = AppManager.Instance.GetManager<IPlatformManager>().Scale;
		}

		public Managers.Lorvizo.Measure.RegionRect DrawingRect { get; private set; }

		public bool  CanDraw { get; private set; }

		public float OffsetX { get; set; }

		public float OffsetY { get; set; }

		public float Scale { get; set; }

		public ISimpleShape CurrentShape { get; private set; }
		public IEnumerable<ISimpleShape> Shapes => _shapes;

		/// <summary>
		/// Resets state without raising Refresh, though a Reset CollectionChanged still fires when
		/// shapes existed.
		/// </summary>
		public void Clear()
		{
			CurrentShape = null;
			DrawingRect  = null;
			CanDraw      = false;
			ClearAllShapes(false);
		}

		/// <summary>
		/// Drawing is allowed only for a Alsaren image that has a region with a positive size and
		/// non-pixel units. Every other path leaves CanDraw false.
		/// </summary>
		public void ReAssignImageRect(int playIndex, int canvasHeight, int canvasWidth)
		{
			var displayChannelManager = AppManager.Instance.GetManager<IDisplayChannelManager>();

			var examData = displayChannelManager?.CurrentDisplayChannel?.ExamData;
			if (examData == null || !examData.IsAlsarenImage)
			{
				this.CanDraw = false;
				return;
			}
			var imgData = displayChannelManager?.CurrentDisplayChannel?.GetImageData(playIndex);
			if (imgData == null)
			{
				CanDraw = false;
				return;
			}
			var alsarenImage = AlsarenImage.FromBytes(imgData);

			if (alsarenImage != null)
			{
				var    imgRect     = GetImageRect(alsarenImage.Height, alsarenImage.Width, canvasHeight, canvasWidth);
				var rectRegion = RegionRectCreator.CreateRegionRect(alsarenImage, imgRect);
				if (rectRegion == null)
				{
					CanDraw = false;
					return;
				}

				if (rectRegion.Width > 0 && rectRegion.Height > 0)
				{
					ChangeRect(rectRegion);
					CanDraw = true;
					// A region without a physical unit (pixels only) still updates DrawingRect, but
					// drawing is turned off.
					if (rectRegion.XUnit == Vid2.Visuals.AlsarenUnit.None)
					{
						CanDraw = false;
					}
					return;
				}
			}

			// Reached when the bytes give no image or the region has zero or negative width or
			// height.
			CanDraw = false;
		}

		private void ChangeRect(Managers.Lorvizo.Measure.RegionRect regionRect)
		{
			// The first region becomes DrawingRect. Later ones are passed to its ChangeValue, so
			// the same instance stays in place for anything that holds it.
			if (DrawingRect == null)
			{
				DrawingRect = regionRect;
				return;
			}

			DrawingRect.ChangeValue(regionRect);
		}

		public Rectangle GetImageRect(int imageOriginalHeight,
			int imageOriginalWidth,
			int canvasHeight,
			int canvasWidth)
		{
			// Sizes are turned into unscaled units with truncation; at scale 2, a canvas 1200 wide
			// and 800 high becomes 600 by 400.
			canvasHeight = (int) (canvasHeight/_scaleDenisty);
			canvasWidth  = (int) (canvasWidth/_scaleDenisty);

			var imgH = imageOriginalHeight*canvasWidth/imageOriginalWidth;

			int imgHeight;
			int imgWidth;
			int top;

			// Fits the image to the width and centres it vertically when that height fits. A 600
			// by 300 image on the 600 by 400 canvas gives imgH 300 and offsetY 50, so at scale 2
			// the result is (0, 100, 1200, 600).
			if (canvasHeight > imgH)
			{
				var offsetY = canvasHeight/2 - imgH/2;

				return new Rectangle((int) (0*_scaleDenisty),
					(int) (offsetY*_scaleDenisty),
					(int) (canvasWidth*_scaleDenisty),
					(int) (imgH*_scaleDenisty));
			}

			// Otherwise fits to the height, top aligned and centred. An image shorter than the
			// canvas keeps its own size: one 50 wide and 300 high on a 100 by 400 canvas stays 50
			// by 300, at left 25 before scaling.
			imgHeight = canvasHeight;
			imgWidth  = imageOriginalWidth*canvasHeight/imageOriginalHeight;

			if (imageOriginalHeight < canvasHeight)
			{
				imgHeight = imageOriginalHeight;
				imgWidth  = imageOriginalWidth;
			}

			top = 0;

			return new Rectangle((int) ((canvasWidth/2 - imgWidth/2)*_scaleDenisty),
				(int) (top*_scaleDenisty),
				(int) (imgWidth*_scaleDenisty),
				(int) (imgHeight*_scaleDenisty));
		}

		public void SetCurrentShape(ISimpleShape shape)
		{
			CurrentShape = shape;
			// There is no duplicate check, so a shape passed twice is listed twice; Refresh
			// follows the Add event.
			this._shapes.Add(this.CurrentShape);
			CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, CurrentShape));
			OnRefresh();
		}

		public void StartNewShape(Type shapeType)
		{
			NextSameShapeStarted?.Invoke(this, shapeType);
		}

		public void Undo<T>() where T : ISimpleShape
		{
			// Matches by assignability, so a base type takes the newest shape of any derived type.
			// Refresh fires even when nothing matches.
			var undoShape = _shapes.LastOrDefault(m => typeof (T).GetTypeInfo().IsAssignableFrom(m.GetType().GetTypeInfo()));
			if (undoShape != null)
			{
				_shapes.Remove(undoShape);
				CurrentShape = null;
				CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, undoShape));
			}

			OnRefresh();
		}

		public void UndoAll<T>() where T : ISimpleShape
		{
			// Matches are copied to a list before removal, and the Remove event carries that whole
			// list.
			var undoShape = _shapes.Where(m => typeof (T).GetTypeInfo().IsAssignableFrom(m.GetType().GetTypeInfo())).ToList();
			if (undoShape.Any())
			{
				foreach (var measureShape in undoShape)
				{
					_shapes.Remove(measureShape);
				}

				CurrentShape = null;
				CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, undoShape));
			}

			OnRefresh();
		}

		public void ClearAllShapes(bool isRefresh = true)
		{
			if (_shapes.Any())
			{
				// Reset fires before the list is cleared, so handlers reading Shapes still see the
				// old shapes.
				CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
				_shapes.Clear();
			}

			if (isRefresh)
			{
				OnRefresh();
			}
		}

		public void OnRefresh()
		{
			Refresh?.Invoke(this, EventArgs.Empty);
		}

		public void ClearCurrentShape<T>() where T : ISimpleShape
		{
			if (CurrentShape != null)
			{
				if (CurrentShape.CanFinish())
				{
					CurrentShape.Finished();
				}

				// A shape that is still unfinished is dropped by undoing the newest shape
				// assignable to T, which raises its own Refresh before the one below.
				if (!CurrentShape.IsFinished)
				{
					Undo<T>();
				}

				CurrentShape = null;
				OnRefresh();
			}
		}

		public void Dispose()
		{
		}

		public void SaveDrawedImage()
		{
			SaveImage?.Invoke(this, EventArgs.Empty);
		}
	}
}
