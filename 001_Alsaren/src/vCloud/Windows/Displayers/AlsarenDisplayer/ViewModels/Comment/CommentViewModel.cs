/*
 * Runs the comment tool of the displayer. It keeps the preset comment texts of the current probe
 * application and places, drags and moves text and arrow annotations on visual areas. Added,
 * edited and removed annotations are reported to the sequence manager. Pointer input arrives
 * through the render service's PositionChanged event and is routed by its PointAction, while drops
 * from the preset list are tracked through ManipulatingObject and DraggedAdorner.
 * ManipulatingObject is the shared state: each state change replaces it with a new object that
 * records the previous state. Preset texts are loaded per application in ReloadComments and
 * written back by UpdateComments, where the escape character marks custom entries.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
// using Alsaren.IUS.Common.Localizer; // no version holds this namespace
using Alsaren.Models.Base;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Modules.CommentModule;
using Alsaren.Modules.CommentModule.View;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.RenderModule.CustomEventArgs;
using Alsaren.Modules.RenderModule.View.Containers;
using Alsaren.Modules.RenderModule.View.Containers.Common;
using Alsaren.Modules.RenderModule.View.Containers.MainMonitor;
using Alsaren.Modules.SequenceModule;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
// using vCloud.Windows.Displayers.AlsarenDisplayer.Views.DisplayerContentHosts.Comments; // no version holds this namespace
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using Alsaren.Infrastructure.Utilities;
using vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Measure;
using Alsaren.Modules.RenderModule.View.Adorners;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.VisualAreas;
using vCloud.Windows.Displayers.AlsarenDisplayer.Services;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Comment
{
	/// <summary>
	/// viewmodel class of comment 
	/// </summary>
	public class CommentViewModel : MenuItemViewModel
	{
		#region Private Members

		/// <summary>
		/// UpdateComments replaces every occurrence of this character in a text with the escape
		/// character before saving.
		/// </summary>
		private const string Seprator = "*";

		/// <summary>
		/// escape character 
		/// </summary>
		private const string EscapeCharacter = "□";
		/// <summary>
		/// Resolved once here; several other methods fetch ICommentManager from the service manager
		/// again on each call.
		/// </summary>
		private readonly ICommentManager _commentManager;
		private readonly IUIManager _uiManager;
		/// <summary>
		/// The application whose presets fill Comments. Null makes the next ReloadComments rebuild
		/// the list, and UpdateComments saves nothing while it is null.
		/// </summary>
		private ApplicationInfo _currentApplication;
		private ManipulatingObject _manipulatingObject;
		/// <summary>
		/// Point of the press that created a text annotation, or of the last drop. MouseMoved does
		/// nothing while it is null, and toggling delete mode clears it.
		/// </summary>
		private PointInfo _initialPoint;
		/// <summary>
		/// Logical point of the previous move step; each move shifts the annotation by the
		/// difference from this point.
		/// </summary>
		private Point _lastMovePoint;
		private bool _isDragDroping;
		/// <summary>
		/// Annotation that was already being manipulated when the button went down. It is moved in
		/// preference to the current item and cleared on button up.
		/// </summary>
		private Annotation _selectAnnotation;
		/// <summary>
		/// Texts loaded without the escape character. It stays null until ReloadComments first
		/// loads an application.
		/// </summary>
		private List<string> _systemComments;
		#endregion

		#region Public Properties
		/// <summary>
		/// Dirty flag: UpdateComments saves only when it is set, and clears it after saving.
		/// </summary>
		public bool CommentsChanged { get; set; }

		public Command PreviewMouseMoveCommand { get; private set; }
		public Command MouseLeaveCommand { get; private set; }
		public Command PreviewMouseUpCommand { get; private set; }
		public ObservableCollection<PresetAnnotation> Comments { get; private set; }

		public ReadOnlyObservableCollection<Arrow> IconComments { get; private set; }


		public bool IsDragDroping
		{
			get { return _isDragDroping; }
			set
			{
				_isDragDroping = value;
				RaisePropertyChanged(() => IsDragDroping);
			}
		}

		/// <summary>
		/// The manipulated items of shape on this viewmodel
		/// </summary>
		public ManipulatingObject ManipulatingObject
		{
			get { return _manipulatingObject; }
			set
			{
				if (_manipulatingObject != value)
				{
					_manipulatingObject = value;
					RaisePropertyChanged(() => ManipulatingObject);
					// Runs for each new object assigned. The comment manager gets the item only
					// when it is an IconAnnotation; any other item, or none, sets ItemInRotation
					// to null.
					ServiceManager.Instance.GetService<ICommentManager>().ItemInRotation = _manipulatingObject.ManipulatingItem as IconAnnotation;
				}
			}
		}

		/// <summary>
		/// when this viewModel began to execute AttachToViewModel method of this class,it will return a instance
		/// </summary>
		public DraggedAdorner DraggedAdorner { get; set; }
		public bool IsHoldOnText { get; set; }
		public VisualAreaControlBase LastClickedVisualArea { get; private set; }
		#endregion

		#region Public Commands

		/// <summary>
		/// Gets the DeleteMode ToggleCommand
		/// </summary>
		public ToggleCommand DeleteMode { get; private set; }

		/// <summary>
		/// Gets the DeleteAll ButtonCommand
		/// </summary>
		public ButtonCommand Clear { get; private set; }
		public ButtonCommand DeleteAnnotation { get; private set; }
		#endregion


		/// <summary>
		/// Builds the commands and the four fixed arrow icons, then subscribes to render, sequence
		/// and comment manager events. Delete and DeleteAll start enabled only if the sequence
		/// already holds an Annotation.
		/// </summary>
		public CommentViewModel()
		{
			_commentManager = ServiceManager.Instance.GetService<ICommentManager>();
			_uiManager = AppManager.Instance.GetManager<IUIManager>();

			DeleteMode = new ToggleCommand("Delete", OnDeleteModeExecuted)
			{
				Description = "Delete",
				IsChecked = false,
				Icon = IconEnum.icon_shape_new_shapeeraser
			};

			Clear = new ButtonCommand("DeleteAll", OnDeleteAllCommandExecute)
			{
				Description = "DeleteAll",
				Icon = IconEnum.icon_shape_new_delete
			};

			DeleteAnnotation = new ButtonCommand("DeleteAnnotation", OnDeleteAnnotationCommandExecute);

			MouseLeaveCommand = new Command("MouseLeave", OnMouseLeaveCommandExecute)
			{
				Description = "MouseLeave"
			};

			PreviewMouseMoveCommand = new Command("PreviewMouseMove", OnPreviewMouseMoveCommandExecute)
			{
				Description = "PreviewMouseMove"
			};
			PreviewMouseUpCommand = new Command("PreviewMouseUp", OnPreviewMouseUpCommandExecute)
			{
				Description = "PreviewMouseUp"

			};

			Comments = new ObservableCollection<PresetAnnotation>();
			var comments = new ObservableCollection<Arrow>
			{
				new Arrow(ArrowOrientation.Right),
				new Arrow(ArrowOrientation.Left),
				new Arrow(ArrowOrientation.Up),
				new Arrow(ArrowOrientation.Down)
			};

			// The read-only wrapper lets the view bind to the arrows without being able to add or
			// remove any.
			IconComments = new ReadOnlyObservableCollection<Arrow>(comments);
			// Set before any event is hooked, so later state changes can read LastState from a
			// non-null object.
			ManipulatingObject = new ManipulatingObject();
			// refresh columns and rows
			ServiceManager.Instance.GetService<IRenderService>().PositionChanged += OnPositionChanged;

			// redo and undo.

			var service = ServiceManager.Instance.GetService<ISequenceManager>();
			if (service != null)
			{
				DeleteMode.IsEnabled = Clear.IsEnabled = service.Entries.Any(x => (x is Annotation));

				if (!DeleteMode.IsEnabled)
				{
					DeleteMode.IsChecked = false;
				}

				service.EntriesCollectinChanged += OnEntriesCollectinChanged;
			}

			var commentManager = ServiceManager.Instance.GetService<ICommentManager>();
			commentManager.CommentsUpdated += SaveAndReloadComments;
			commentManager.CurrntCommentFinished += OnCurrntCommentFinished;
			commentManager.CommentRemoved += OnCommentRemoved;

		}

		/// <summary>
		/// True when the stored list for the current application holds the text with the escape
		/// character in front. UpdateComments writes that form for texts that are not in
		/// _systemComments and contain no separator.
		/// </summary>
		public bool CheckIsDefault(PresetAnnotation annotation)
		{
			return _commentManager.GetComments(_currentApplication).Any(a => a == EscapeCharacter + annotation.Text);
		}

		/// <summary>
		/// Runs the activation or deactivation work first, and only then the base handling.
		/// </summary>
		protected override void OnIsActiveChanged()
		{
			if (IsActive)
			{
				OnActive();
			}
			else
			{
				OnDeActive();
			}
			base.OnIsActiveChanged();
		}

		protected override void OnExecuteClickToStart(object o)
		{
			base.OnExecuteClickToStart(o);
			IsActive = true;
		}

		/// <summary>
		/// A running measurement is paused before commenting starts.
		/// </summary>
		private void OnActive()
		{
			IsVisible = true;

			// pause measuring
			IMeasureService service = ServiceManager.Instance.GetService<IMeasureService>();
			if (service.IsMeasureRunning)
			{
				service.PauseMeasuring();
			}
			_commentManager.DoComment();
			IsVisible = true;
			ClickToStart.IsVisible = false;
		}

		/// <summary>
		/// Only changes that add or remove an Annotation recompute the state. The sender is taken
		/// as the sequence manager, and delete mode is unchecked once no annotation is left.
		/// </summary>
		private void OnEntriesCollectinChanged(object sender, CollectionChangedArgs<IAdornerEntry> e)
		{
			if (e.AddedItems.Any(x => (x is Annotation)) || e.RemovedItems.Any(x => (x is Annotation)))
			{
				var toggleCommand = (ISequenceManager)sender;
				DeleteMode.IsEnabled = Clear.IsEnabled = toggleCommand.Entries.Any(x => (x is Annotation));
				if (!DeleteMode.IsEnabled)
				{
					DeleteMode.IsChecked = false;
				}
			}
		}

		/// <summary>
		/// on deActive
		/// </summary>
		private void OnDeActive()
		{
			ClickToStart.IsVisible = true;

			// Drops any item being manipulated, so nothing stays attached to the pointer after the
			// tool closes.
			UpdateManiplatingState(ManipulatingState.None);
			DeleteMode.IsChecked = false;
			var commentManager = ServiceManager.Instance.GetService<Alsaren.Modules.CommentModule.ICommentManager>();


			// The registered comment manager must be a LorvizoCommentManager; otherwise the cast
			// on the next line throws InvalidCastException.
			commentManager.FinishCurrentComment();
			((LorvizoCommentManager)commentManager).EndComment();
		}

		#region Commands Execute Handler
		/// <summary>
		/// delete all the comments
		/// </summary>
		/// <param name="arg"></param>
		private void OnDeleteAllCommandExecute(object arg)
		{
			var service = ServiceManager.Instance.GetService<ICommentManager>();
			// clear the current comment.
			service.ClearComments();
			// Resets the manipulating state, since the item it points to may have been among those
			// cleared.
			UpdateManiplatingState(ManipulatingState.None);
		}

		private void OnDeleteModeExecuted(object arg)
		{
			// Flips the toggle by hand. Clearing _initialPoint stops MouseMoved from moving
			// anything until the next press.
			DeleteMode.IsChecked = !DeleteMode.IsChecked;
			_initialPoint = null;

			// clear current annotation item to avoid item moved when input point.
			UpdateManiplatingState(ManipulatingState.None);
		}

		/// <summary>
		/// The argument is the element that raised the command. The method walks up to its visual
		/// area and removes the annotation behind the element's adorner view model. The sequence
		/// entry is removed only if the area really held the annotation. A wrong type anywhere
		/// throws, and the exception is logged and swallowed.
		/// </summary>
		private void OnDeleteAnnotationCommandExecute(object arg)
		{
			try
			{
				var fre = (FrameworkElement)arg;
				var areaControl = fre.GetParentObject<VisualAreaControlBase>();
				if (areaControl == null)
					return;
				var viewModel = (VisualAreaViewModel)areaControl.DataContext;
				var adornerViewModel = (IAdornerViewModel)fre.DataContext;
				var annotation = (Annotation)adornerViewModel.Adorner;
				if (viewModel.VisualArea.Adorners.Remove(annotation))
				{
					ServiceManager.Instance.GetService<ISequenceManager>().RemoveEntry(annotation);
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLineError("OnDeleteAnnotationCommandExecute failed. ex:{0}", ex);
			}
		}


		public void StartToEdit(Annotation annotation)
		{
			// Replayed annotations are not recorded as edits in the sequence.
			if (!annotation.IsReplayed)
			{
				// put current annotation to sequence.
				ServiceManager.Instance.GetService<ISequenceManager>().EditEntry(annotation);
			}
		}

		/// <summary>
		/// Detaches the drag preview but leaves DraggedAdorner set; only EndTouchDragDrop clears
		/// it.
		/// </summary>
		private void OnMouseLeaveCommandExecute(object obj)
		{
			if (DraggedAdorner != null)
				DraggedAdorner.Detach();
		}

		private void OnPreviewMouseUpCommandExecute(object obj)
		{
			if (DraggedAdorner != null)
				DraggedAdorner.Detach();
		}

		/// <summary>
		/// While dragging, the preview follows the pointer, measured relative to the adorned
		/// element.
		/// </summary>
		private void OnPreviewMouseMoveCommandExecute(object args)
		{
			MouseEventArgs e = (MouseEventArgs)args;
			if (DraggedAdorner != null)
			{
				if (ManipulatingObject.ManipulatingState == ManipulatingState.Dragging)
				{
					Point position = e.GetPosition(DraggedAdorner.AdornedElement);
					DraggedAdorner.SetPosition(position.X, position.Y);
				}
			}
		}
		#endregion

		#region Private Methods

		private void SaveAndReloadComments(object sender, EventArgs e)
		{
			// Pending preset changes are saved before the reload.
			UpdateComments();
			ReloadComments();
		}

		public List<string> SystemComments
		{
			get { return _systemComments; }
		}


		/// <summary>
		/// Rebuilds Comments only when the active probe's application id differs from the cached
		/// one, so calls for the same application keep in-memory edits. A missing probe or
		/// application clears the cache, so the next call reloads. A missing active visual leaves
		/// everything as it was.
		/// </summary>
		public void ReloadComments()
		{

			IScanImage scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
			if (scanImage.ActiveVisual != null)
			{
				IProbe probe = scanImage.ActiveVisual.Probe;
				if (probe != null && probe.Application != null)
				{
					var application = probe.Application;
					if (_currentApplication == null || (_currentApplication != null && _currentApplication.Id != application.Id))
					{

						Comments.Clear();

						_currentApplication = probe.Application;
						_systemComments = new List<string>();
						//Load Comments from DB
						foreach (var item in _commentManager.GetComments(_currentApplication))
						{
							PresetAnnotation annotation = new PresetAnnotation();
							// if item contains '□', then is a custom comment.
							if (item.Contains(EscapeCharacter))
							{
								// Replace strips every escape character, not just the first. For
								// example, a stored "□Note" becomes the custom text "Note", while
								// a stored "Liver" becomes a system text.
								annotation.Text = item.Replace(EscapeCharacter, "");
							}
							else
							{
								// default comment
								annotation.Text = item;

								// keep it into systemComments.
								_systemComments.Add(annotation.Text);
							}
							Comments.Add(annotation);
						}
					}
				}
				else
				{
					_currentApplication = null;
				}
			}
		}

		public void ClearCommentItems()
		{
			// Turns the tool off and forgets the application, so the next ReloadComments loads the
			// list again.
			IsActive = false;
			Comments.Clear();
			_currentApplication = null;
		}
		private void OnCurrntCommentFinished(object sender, EventArgs eventArgs)
		{
			// When the current comment finishes, the manipulated item is dropped and any drag
			// preview is detached and released.
			UpdateManiplatingState(ManipulatingState.None);
			if (DraggedAdorner != null)
			{
				DraggedAdorner.Detach();
				EndTouchDragDrop();
			}
		}

		private void OnCommentRemoved(object sender, EventArgs eventArgs)
		{
			UpdateManiplatingState(ManipulatingState.None);
		}

		/// <summary>
		/// Add custom commment into current comment tree.
		/// </summary>
		/// <param name="comment"></param>
		public void AddPresetAnnotationText(string comment)
		{
			// Blank input and exact, case-sensitive duplicates are rejected with a hint. Otherwise
			// the text is added and saved at once.
			if (String.IsNullOrWhiteSpace(comment))
			{
				_uiManager.ShowHintMessage("CommetEmpty");
				return;
			}

			if (Comments.Any(item => item.Text == comment))
			{
				_uiManager.ShowHintMessage("CommetExisted");
				return;
			}

			Comments.Add(new PresetAnnotation { Text = comment });
			CommentsChanged = true;
			UpdateComments();
		}

		/// <summary>
		/// Save custom comments onto db
		/// </summary>
		public void UpdateComments()
		{
			// Encodes each text by rule. For example, the system text "Liver" is saved unchanged,
			// the custom text "Note" as "□Note", and "A*B" as "A□B" with no prefix.
			// _systemComments is non-null here because ReloadComments sets it together with
			// _currentApplication.
			if (CommentsChanged && _currentApplication != null)
			{
				ICommentManager service = ServiceManager.Instance.GetService<ICommentManager>();
				List<string> updatedComments = new List<string>();
				foreach (PresetAnnotation item in Comments)
				{
					if (_systemComments.Contains(item.Text))
					{
						// don't add the prefix (the escape character) to system comments.
						updatedComments.Add(item.Text.Contains(Seprator)
							? item.Text.Replace(Seprator, EscapeCharacter)
							: item.Text);
					}
					else
					{
						updatedComments.Add(item.Text.Contains(Seprator)
						? item.Text.Replace(Seprator, EscapeCharacter)
						: EscapeCharacter + item.Text);
					}
				}

				// The whole list replaces the stored one for the application, and the dirty flag
				// is then cleared.
				service.UpdateComments(_currentApplication, updatedComments);
				CommentsChanged = false;
			}
		}

		/// <summary>
		/// update the manipulated items
		/// </summary>
		/// <param name="state">the manipulating state</param>
		public void UpdateManiplatingState(ManipulatingState state)
		{
			// Clears the item and the drag flag. The flag is set again after the overload, which
			// may already have raised it.
			UpdateManiplatingState(state, null);
			IsDragDroping = false;
		}

		/// <summary>
		/// A new object is built on each call, so the property setter always notifies and updates
		/// ItemInRotation. The old state is kept as LastState.
		/// </summary>
		public void UpdateManiplatingState(ManipulatingState state, object obj)
		{
			var lastState = _manipulatingObject.ManipulatingState;
			var manipulatingObject = new ManipulatingObject { ManipulatingItem = obj, ManipulatingState = state, LastState = lastState };
			IsDragDroping = state == ManipulatingState.Dragging;
			ManipulatingObject = manipulatingObject;
		}

		private void EndTouchDragDrop()
		{
			DraggedAdorner = null;
		}

		private void OnPositionChanged(object sender, VisualAreaEventArgs e)
		{
			// Pointer input is ignored while the tool is inactive or delete mode is on.
			if (!IsActive)
			{
				return;
			}
			var pointInfo = e.PointInfo;
			if (DeleteMode.IsChecked)
			{
				return;
			}
			switch (pointInfo.Action)
			{
				case PointAction.LeftButtonDown:
				case PointAction.TouchDown:
					#region prepare object
					// A press with nothing being manipulated creates an empty text annotation at
					// the press point. It is added to the area and to the sequence, unless the
					// comment cursor is showing.
					if (ManipulatingObject.ManipulatingItem == null)
					{
						_initialPoint = null;

						if (_commentManager.IsCursorShow)
							return;

						OnCancelEdit();

						_initialPoint = pointInfo;
						_lastMovePoint = pointInfo.LogicPoint;

						// store on which visual area the mouse is clicked
						LastClickedVisualArea = (e.PointInfo.OriginalSource as DependencyObject).GetParentObject<VisualAreaControlBase>();

						// create an new text annotation.
						TextAnnotation entry = new TextAnnotation { TopLeft = new Point(pointInfo.LogicPoint.X, pointInfo.LogicPoint.Y) };
						// add the adorner to visual area
						pointInfo.VisualArea.Adorners.Add(entry);
						// put the current item to sequence.
						ServiceManager.Instance.GetService<ISequenceManager>().AddEntry(entry);
						UpdateManiplatingState(ManipulatingState.None);
					}
					else
					{
						// store the item which is edited and to be edited(the item's start point can be changed due to dragging).
						_selectAnnotation = ManipulatingObject.ManipulatingItem as Annotation;
					}
					#endregion
					break;
				case PointAction.MouseMoved:
					#region Move item
					{
						// Without a stored selection, the current manipulating item is moved, but
						// only while the comment cursor is shown.
						if (_selectAnnotation == null)
						{
							if (_commentManager.IsCursorShow == false)
								return;

							Annotation annotation = _manipulatingObject.ManipulatingItem as Annotation;
							if (annotation == null || annotation.IsReplayed || _initialPoint == null)
								return;

							// if it's a new point, then cancel the edited item.
							if (!Point.Equals(pointInfo, _initialPoint))
							{
								OnCancelEdit();
								UpdateManiplatingState(ManipulatingState.MoveHover, annotation);
							}
							if (_manipulatingObject.ManipulatingState == ManipulatingState.MoveHover)
							{
								UpdateManiplatingState(ManipulatingState.MoveDown, annotation);
							}
							if (_manipulatingObject.ManipulatingState != ManipulatingState.MoveDown)
								return;

							if (pointInfo.VisualArea.Adorners.Contains(annotation))
							{
								// Example: TopLeft (10,10), last point (50,50) and current point
								// (53,48) give (13,8), which is then clamped to the viewport.
								annotation.TopLeft = annotation.TopLeft + ((Point)pointInfo.LogicPoint - _lastMovePoint);
								// put the current item into sequence.
								annotation.TopLeft = LimitPointBoundary(pointInfo.VisualArea, annotation.TopLeft);
								ServiceManager.Instance.GetService<ISequenceManager>().EditEntry(annotation);
								_lastMovePoint = pointInfo.LogicPoint;
								UpdateManiplatingState(ManipulatingState.MoveHover, annotation);
							}
							else
							{
								// An item that is not on this area ends the manipulation.
								UpdateManiplatingState(ManipulatingState.None);
							}
						}
						else
						{
							// Same steps as above, applied to the annotation stored at the press.
							Annotation annotation = _selectAnnotation;

							if (annotation == null || annotation.IsReplayed || _initialPoint == null)
								return;

							// if it's a new point, then cancel the edited item.
							if (!Point.Equals(pointInfo, _initialPoint))
							{
								OnCancelEdit();
								UpdateManiplatingState(ManipulatingState.MoveHover, annotation);
							}
							if (_manipulatingObject.ManipulatingState == ManipulatingState.MoveHover)
							{
								UpdateManiplatingState(ManipulatingState.MoveDown, annotation);
							}
							if (_manipulatingObject.ManipulatingState != ManipulatingState.MoveDown)
								return;

							if (pointInfo.VisualArea.Adorners.Contains(annotation))
							{
								annotation.TopLeft = annotation.TopLeft + ((Point)pointInfo.LogicPoint - _lastMovePoint);
								// put the current item into sequence.
								annotation.TopLeft = LimitPointBoundary(pointInfo.VisualArea, annotation.TopLeft);
								ServiceManager.Instance.GetService<ISequenceManager>().EditEntry(annotation);
								_lastMovePoint = pointInfo.LogicPoint;
								UpdateManiplatingState(ManipulatingState.MoveHover, annotation);
							}
							else
							{
								UpdateManiplatingState(ManipulatingState.None);
							}
						}
					}
					#endregion
					break;
				case PointAction.LeftButtonUp:
					#region drag item
					// Only a drop that ends a drag adds an annotation; any other release resets
					// the state.
					if (ManipulatingObject.ManipulatingState == ManipulatingState.Dragging)
					{

						// it's a new point which need to add
						_initialPoint = pointInfo;
						_lastMovePoint = pointInfo.LogicPoint; // get the logic point of the visual area when mouse is up.
						// the left top of the shape is offset by half of the dragged graph's width and height
						if (DraggedAdorner != null)
						{
							Size adornerSize = DraggedAdorner.DesiredSize;
							// The drop point is shifted by half the preview size, so the
							// annotation lands where the preview was shown.
							Point position = ConvertPointToLogical(pointInfo, adornerSize);
							_lastMovePoint = position;
						}
						AddAnnotationToImage(_manipulatingObject.ManipulatingItem, pointInfo.VisualArea, _lastMovePoint);

						if (DraggedAdorner != null)
						{
							DraggedAdorner.Detach();
							EndTouchDragDrop();

						}

					}
					else
					{
						UpdateManiplatingState(ManipulatingState.None);
					}
					// Every release forgets the selection, so the next press decides afresh what
					// to move.
					_selectAnnotation = null;
					#endregion
					IsHoldOnText = false;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Clamps a point into the viewport region. It swaps the bounds when the region is
		/// inverted. Example: Left 0, Right 100, Top 80, Bottom 20 gives a Y range of 20 to 80, so
		/// (120,10) becomes (100,20).
		/// </summary>
		private Point LimitPointBoundary(IVisualArea visualArea, Point point)
		{
			double minX = visualArea.ViewPort.Region.Left;
			double maxX = visualArea.ViewPort.Region.Right;
			if (minX > maxX)
			{
				minX = visualArea.ViewPort.Region.Right;
				maxX = visualArea.ViewPort.Region.Left;
			}
			double minY = visualArea.ViewPort.Region.Top;
			double maxY = visualArea.ViewPort.Region.Bottom;
			if (minY > maxY)
			{
				minY = visualArea.ViewPort.Region.Bottom;
				maxY = visualArea.ViewPort.Region.Top;
			}
			if (point.X > maxX)
			{
				point.X = maxX;
			}
			else if (point.X < minX)
			{
				point.X = minX;
			}
			if (point.Y > maxY)
			{
				point.Y = maxY;
			}
			else if (point.Y < minY)
			{
				point.Y = minY;
			}
			return point;
		}

		/// <summary>
		/// Maps the logical point to pixels, moves it half the width right and half the height up,
		/// and maps it back. For a 40×20 preview the pixel offset is (+20,−10). It returns (0,0)
		/// when the comment manager or the area control is missing.
		/// </summary>
		private Point ConvertPointToLogical(PointInfo pointInfo, Size sizInpixel)
		{
			if (ServiceManager.Instance.GetService<ICommentManager>() != null)
			{
				VisualAreaControlBase areaControl = VisualAreaControlManager.GetVisualAreaControl(pointInfo.VisualArea);
				if (areaControl != null)
				{
					Point mouseDownPoint = areaControl.ConvertMatrix.Transform(pointInfo.LogicPoint);
					mouseDownPoint.Offset(sizInpixel.Width / 2, -sizInpixel.Height / 2);
					Point paintPosition = areaControl.ReverseMatrix.Transform(mouseDownPoint);
					return paintPosition;
				}
			}
			return new Point();
		}
		/// <summary>
		/// A method for adding commnet to lorvizo model
		/// </summary>
		/// <param name="item"></param>
		private void AddAnnotationToImage(object item, IVisualArea area, Point topLeft)
		{
			// Always creates a new annotation. Text and preset items become a TextAnnotation with
			// the same content. Any other item must be an Arrow, or the cast throws.
			TextAnnotation ta = item as TextAnnotation;
			PresetAnnotation pa = item as PresetAnnotation;
			Annotation annotation;
			if (ta != null || pa != null)
			{
				if (ta != null)
				{
					TextAnnotation textAnnotation = new TextAnnotation { Content = ta.Content };
					textAnnotation.TopLeft = topLeft;
					annotation = textAnnotation;
					area.Adorners.Add(annotation);
					// The new annotation becomes the manipulating item, so the following moves can
					// reposition it.
					UpdateManiplatingState(ManipulatingState.MoveHover, annotation);
				}
				else
				{
					TextAnnotation textAnnotation = new TextAnnotation { Content = pa.Text };
					textAnnotation.TopLeft = topLeft;
					annotation = textAnnotation;
					area.Adorners.Add(annotation);
					UpdateManiplatingState(ManipulatingState.MoveHover, annotation);
				}

			}
			else
			{
				IconAnnotation iconAnnotation = new IconAnnotation(((Arrow)item).ArrowOrientation);
				iconAnnotation.TopLeft = topLeft;
				annotation = iconAnnotation;
				area.Adorners.Add(annotation);
				UpdateManiplatingState(ManipulatingState.MoveHover, annotation);
			}


			// put the annotation to sequence.
			ServiceManager.Instance.GetService<ISequenceManager>().AddEntry(annotation);
		}
		#endregion

		/// <summary>
		/// Static, so every instance raises the same event and handlers stay subscribed regardless
		/// of which view model fired it.
		/// </summary>
		public static event EventHandler CancelEdit;

		private void OnCancelEdit()
		{
			EventHandler handler = CancelEdit;
			if (handler != null) handler(this, EventArgs.Empty);
		}
	}
}
