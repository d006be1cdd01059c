/*
 * Runs a modal window where the user places, moves and deletes text and arrow annotations on
 * scan-image visual areas, and keeps a per-application list of preset comment texts. Touch and
 * pointer positions arrive through the render service's PositionChanged event and go to
 * OnPositionChanged. There, the current ManipulatingState decides whether a touch activates,
 * moves, edits, drops or creates an annotation. Every annotation that is added or changed is also
 * reported to the sequence manager. OnActive subscribes all handlers and loads the preset list,
 * and OnDeActive saves the list and unsubscribes. The current manipulated item is mirrored into
 * the comment manager's ItemInRotation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Alsaren.Models.Base.Utilities;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ClipboardModule.CustomEventArgs;
using Alsaren.Modules.CommentModule;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.RenderModule.CustomEventArgs;
using Alsaren.Modules.RenderModule.View.Adorners;
using Alsaren.Modules.RenderModule.View.Containers.Common;
using Alsaren.Modules.RenderModule.View.Containers.MainMonitor;
using Alsaren.Modules.SequenceModule;
using Alsaren.Models.Base.VisualAreas;


namespace Alsaren.Modules.CommentModule.View
{
	/// <summary>
	/// Touch handling is a state machine: each transition replaces ManipulatingObject with a new
	/// instance through UpdateManiplatingState, and the previous state is kept in LastState.
	/// </summary>
	public class CommentWindowViewModel : ModalUiViewModel
	{
		#region fields

		public const double ImageWidth = 960;

		private readonly Size _commentWindowSize;
		/// <summary>
		/// A value of -1 means no touch device is tracked. The first PreviewTouchMove claims its
		/// device id, and PreviewTouchUp releases it.
		/// </summary>
		private int _currentTouchId = -1;
		/// <summary>
		/// Preset texts are saved with every Seprator replaced by EscapeCharacter, and the
		/// replacement is reversed on reload. For example, "a*b" is stored with the escape
		/// character in place of the star and comes back as "a*b".
		/// </summary>
		private const string Seprator = "*";
		private const string EscapeCharacter = "□";
		/// <summary>
		/// Set by SaveAndReloadComments from the active probe. While it is null, UpdateComments
		/// writes nothing.
		/// </summary>
		private Alsaren.Models.Base.ProbeAndApplications.ApplicationInfo _currentApplication;
		private ManipulatingObject _manipulatingObject;
		private IVisualArea _holdGestureVisualArea;
		private bool _isDragDroping;
		/// <summary>
		/// Non-null only after a touch that picked or placed an annotation. TouchMove and TouchMenu
		/// move an annotation only while it is set.
		/// </summary>
		private PointInfo _initialPoint;
		/// <summary>
		/// The logical point of the previous step. Moves apply the difference between the new point
		/// and this one, so they are relative rather than absolute.
		/// </summary>
		private Point _lastMovePoint;
		private ICommentManager _commentManager;
		#endregion

		#region properties
		public VisualAreaControlBase LastClickedVisualArea { get; private set; }
		/// <summary>
		/// Dirty flag for the preset list. It is set by AddPresetAnnotationText and cleared once
		/// UpdateComments has saved the list.
		/// </summary>
		public bool CommentsChanged { get; set; }
		public ButtonCommand Clear { get; private set; }
		public Command PreviewTouchMoveCommand { get; private set; }
		public Command TouchLeaveCommand { get; private set; }
		public Command PreviewTouchUpCommand { get; private set; }
		public ToggleCommand DeleteMode { get; private set; }
		public ObservableCollection<PresetAnnotation> Comments { get; private set; }
		public ReadOnlyObservableCollection<Arrow> IconComments { get; private set; }
		public ButtonCommand DeleteAnnotation { get; private set; }

		public bool IsDragDroping
		{
			get { return _isDragDroping; }
			set
			{
				_isDragDroping = value;
				RaisePropertyChanged(() => IsDragDroping);
			}
		}

		public bool IsHoldOnText { get; set; }

		/// <summary>
		/// The reference check keeps the same instance from re-raising. UpdateManiplatingState
		/// always builds a new instance, so each of its calls raises the change.
		/// </summary>
		public ManipulatingObject ManipulatingObject
		{
			get { return _manipulatingObject; }
			set
			{
				if (!ReferenceEquals(_manipulatingObject, value))
				{
					_manipulatingObject = value;
					RaisePropertyChanged(() => ManipulatingObject);
					// The assigned value must be non-null, because its ManipulatingItem is read
					// here. ItemInRotation becomes null unless the item is an IconAnnotation.
					ServiceManager.Instance.GetService<ICommentManager>().ItemInRotation =
					_manipulatingObject.ManipulatingItem as IconAnnotation;
				}
			}
		}

		public DraggedAdorner DraggedAdorner { get; set; }

		public ScanImageViewModel ScanImageViewModel { get; private set; }

		#endregion
		#region ctor
		/// <summary>
		/// The window size is kept so the ScanImageViewModel can be created later, in the first
		/// OnActive.
		/// </summary>
		public CommentWindowViewModel(Size commentWindowSize)
		{
			_commentWindowSize = commentWindowSize;
			Name = "CommentWindow";
			DeleteMode = new ToggleCommand("Delete", OnDeleteModeExecuted)
			{
				Description = "Delete",
				IsChecked = false,
				Icon = Infrastructure.Enums.IconEnum.Delete
			};
			Clear = new ButtonCommand("DeleteAll", OnDeleteAllCommandExecute)
			{
				Description = "DeleteAll",
				Icon = Infrastructure.Enums.IconEnum.Clear
			};
			Cancel.Description = "Exit";
			TouchLeaveCommand = new Command("TouchLeave", OnTouchLeaveCommandExecute)
			{
				Description = "TouchLeave"
			};
			PreviewTouchMoveCommand = new Command("PreviewTouchMove", OnPreviewTouchMoveCommandExecute)
			{
				Description = "PreviewTouchMove"
			};
			PreviewTouchUpCommand = new Command("PreviewTouchUp", OnPreviewTouchUpCommandExecute)
			{
				Description = "PreviewTouchUp"
			};
			DeleteAnnotation = new ButtonCommand("DeleteAnnotation", OnDeleteAnnotationCommandExecute);
			Comments = new ObservableCollection<PresetAnnotation>();
			// A fixed palette with one arrow per orientation. The read-only wrapper stops the view
			// from adding or removing entries.
			var arrows = new ObservableCollection<Arrow>
							 {
								 new Arrow(ArrowOrientation.BottomLeft),
								 new Arrow(ArrowOrientation.TopLeft),
								 new Arrow(ArrowOrientation.TopRight),
								 new Arrow(ArrowOrientation.BottomRight),
							 };
			IconComments = new ReadOnlyObservableCollection<Arrow>(arrows);
			// Gives UpdateManiplatingState a previous state to read on its first call.
			ManipulatingObject = new ManipulatingObject();

			var clips = ServiceManager.Instance.GetService<IClipboardService>();
			// Displaying a clip image closes this window through OnCancel.
			clips.ClipImageDisplayed += OnClipImageDisplayed;
			_commentManager = ServiceManager.Instance.GetService<ICommentManager>();
		}

		private void OnClipImageDisplayed(object sender, ClipImageDisplayedEventArgs e)
		{
			OnCancel(null);
		}
		#endregion

		#region methods
		/// <summary>
		/// Returns to the given state with no item. This overload is the one used to go back to
		/// Idle.
		/// </summary>
		public void UpdateManiplatingState(ManipulatingState state)
		{
			UpdateManiplatingState(state, null);
			IsDragDroping = false;
		}

		/// <summary>
		/// IsDragDroping is updated before ManipulatingObject is replaced, so handlers of the
		/// ManipulatingObject change already see the matching flag.
		/// </summary>
		public void UpdateManiplatingState(ManipulatingState state, object obj)
		{
			var lastState = _manipulatingObject.ManipulatingState;

			ManipulatingObject manipulatingObject = new ManipulatingObject
			{
				ManipulatingItem = obj,
				ManipulatingState = state,
				LastState = lastState
			};
			IsDragDroping = state == ManipulatingState.DragDroping;
			ManipulatingObject = manipulatingObject;
		}

		private void EndTouchDragDrop()
		{
			DraggedAdorner = null;
		}

		/// <summary>
		/// Runs from a delete button inside an annotation's view. The button's ancestor
		/// VisualAreaControlBase gives the area, and the button's adorner view model gives the
		/// annotation. The sequence entry is removed only when the adorner was really in that area.
		/// Failed casts are caught and logged.
		/// </summary>
		private void OnDeleteAnnotationCommandExecute(object arg)
		{
			try
			{
				var element = (FrameworkElement)arg;
				var visualAreaControlBase = element.GetParentObject<VisualAreaControlBase>();
				if (visualAreaControlBase == null)
					return;

				var visualAreaViewModel = (VisualAreaViewModel)visualAreaControlBase.DataContext;
				var annotation = (Annotation)((IAdornerViewModel)element.DataContext).Adorner;
				var isRemove = visualAreaViewModel.VisualArea.Adorners.Remove(annotation);
				if (isRemove)
				{
					var sequenceManager = ServiceManager.Instance.GetService<ISequenceManager>();
					sequenceManager.RemoveEntry(annotation);
				}
			}
			catch (Exception exp)
			{
				Logger.WriteLineError("OnDeleteAnnotationCommandExecute failed. ex:{0}", exp);
			}
		}

		public void StartToEdit(Annotation annotation)
		{
			// Replayed annotations are not handed to the sequence manager for editing.
			if (annotation.IsReplayed)
			{
				return;
			}
			var sequenceManager = ServiceManager.Instance.GetService<ISequenceManager>();
			sequenceManager.EditEntry(annotation);
		}

		/// <summary>
		/// Ends the drag visual but keeps the tracked touch id. Only PreviewTouchUp releases it.
		/// </summary>
		private void OnTouchLeaveCommandExecute(object obj)
		{
			if (DraggedAdorner != null)
			{
				DraggedAdorner.Detach();
			}

		}

		private void OnPreviewTouchUpCommandExecute(object obj)
		{
			if (DraggedAdorner != null)
			{
				DraggedAdorner.Detach();
			}
			// Releases the tracked device so the next PreviewTouchMove can claim any finger.
			_currentTouchId = -1;
		}

		private void OnPreviewTouchMoveCommandExecute(object args)
		{
			var e = (TouchEventArgs)args;
			// Touches from any other finger are ignored until the first finger lifts.
			if (_currentTouchId == -1) _currentTouchId = e.TouchDevice.Id;
			if (_currentTouchId != e.TouchDevice.Id)
				return;
			if (DraggedAdorner != null && ManipulatingObject.ManipulatingState == ManipulatingState.DragDroping)
			{
				// The position is taken relative to the adorned element, which is the coordinate
				// space SetPosition receives.
				var point = e.GetTouchPoint(DraggedAdorner.AdornedElement).Position;
				DraggedAdorner.SetPosition(point.X, point.Y);
			}
		}

		public void AddPresetAnnotationText(string comment)
		{
			// Blank texts and exact, case-sensitive duplicates are ignored, so adding "Liver"
			// twice leaves a single entry.
			if (string.IsNullOrWhiteSpace(comment) || Comments.Any((item) => item.Text == comment))
				return;
			Comments.Add(new PresetAnnotation { Text = comment });
			CommentsChanged = true;
		}

		private void OnDeleteAllCommandExecute(object arg)
		{
			var commentManager = ServiceManager.Instance.GetService<ICommentManager>();
			commentManager.ClearComments();
			// Returning to Idle drops any item still held for placement or moving.
			UpdateManiplatingState(ManipulatingState.Idle);
		}

		private void OnDeleteModeExecuted(object arg)
		{
			DeleteMode.IsChecked = !DeleteMode.IsChecked;
			// Clearing the initial point stops a pending move from continuing once delete mode is
			// toggled.
			_initialPoint = null;
			UpdateManiplatingState(ManipulatingState.Idle);
		}

		/// <summary>
		/// Order matters here. UpdateComments saves the list for the previous application before
		/// the list is cleared and _currentApplication is replaced. Without an active probe
		/// application the list stays empty, and nothing is saved later.
		/// </summary>
		private void SaveAndReloadComments(object sender, EventArgs e)
		{
			UpdateComments();
			Comments.Clear();
			var commentManager = ServiceManager.Instance.GetService<ICommentManager>();
			var probe = ServiceManager.Instance.GetService<IProbeManager>().ActiveVisualProbe;
			if (probe != null && probe.Application != null)
			{
				_currentApplication = probe.Application;
				foreach (var comment in commentManager.GetComments(_currentApplication))
				{
					var item = new PresetAnnotation
					{
						Text = comment.Contains(EscapeCharacter) ? comment.Replace(EscapeCharacter, Seprator) : comment
					};
					Comments.Add(item);
				}
			}
			else
			{
				_currentApplication = null;
			}
		}

		/// <summary>
		/// Writes the preset list only when it changed and an application is known, escaping
		/// Seprator in each text first.
		/// </summary>
		private void UpdateComments()
		{
			if (CommentsChanged && _currentApplication != null)
			{
				var commentManager = ServiceManager.Instance.GetService<ICommentManager>();
				var comments = new List<string>();
				foreach (var item in Comments)
				{
					comments.Add(item.Text.Contains(Seprator) ? item.Text.Replace(Seprator, EscapeCharacter) : item.Text);
				}
				commentManager.UpdateComments(_currentApplication, comments);
				CommentsChanged = false;
			}
		}

		public override void OnActive()
		{
			var commentManager = ServiceManager.Instance.GetService<ICommentManager>();
			var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
			var renderService = ServiceManager.Instance.GetService<IRenderService>();
			// SaveAndReloadComments handles both the comment manager's updates and a change of
			// probe application, so either one reloads the list.
			commentManager.CommentsUpdated += SaveAndReloadComments;
			probeManager.ScanImage.ActiveVisualProbeApplicationChanged += SaveAndReloadComments;
			renderService.PositionChanged += OnPositionChanged;
			renderService.VisualSelected += OnVisualSelected;
			commentManager.CurrntCommentFinished += OnCurrntCommentFinished;
			commentManager.CommentRemoved += OnCommentRemoved;
			probeManager.ScanImage.LiveVisual.FreezedChanged += OnLiveVisualFreezedChanged;
			// Fills the preset list immediately, since no event may arrive while the window is
			// open.
			SaveAndReloadComments(null, null);

			// The scan image view model is created once and reused on later activations; only its
			// IsActive flag is toggled.
			if (ScanImageViewModel == null)
			{
				ScanImageViewModel = new ScanImageViewModel(false);
				ScanImageViewModel.Initialize(probeManager, _commentWindowSize);
				RaisePropertyChanged(() => ScanImageViewModel);
			}
			ScanImageViewModel.IsActive = true;


			var sequenceManager = ServiceManager.Instance.GetService<ISequenceManager>();
			if (sequenceManager != null)
			{
				// Delete mode and delete-all are usable only while the sequence holds at least one
				// Annotation. When they are disabled, delete mode is also switched off.
				DeleteMode.IsEnabled = Clear.IsEnabled = sequenceManager.Entries.Any(x => x is Annotation);
				if (!DeleteMode.IsEnabled)
				{
					DeleteMode.IsChecked = false;
				}
				sequenceManager.EntriesCollectinChanged += OnEntriesCollectinChanged;
			}
		}

		private void OnCommentRemoved(object sender, EventArgs eventArgs)
		{
			UpdateManiplatingState(ManipulatingState.Idle);
		}

		/// <summary>
		/// A finished comment ends any active item and any touch drag still in progress.
		/// </summary>
		private void OnCurrntCommentFinished(object sender, EventArgs eventArgs)
		{
			UpdateManiplatingState(ManipulatingState.Idle);
			if (DraggedAdorner != null)
			{
				DraggedAdorner.Detach();
				EndTouchDragDrop();
			}
		}
		/// <summary>
		/// Acts only when this window is on top and delete mode is off. In that case it marks the
		/// selection as handled.
		/// </summary>
		private void OnVisualSelected(object sender, VisualSelectedEventArgs e)
		{
			var uiService = ServiceManager.Instance.GetService<IUiService>();
			if (uiService != null && uiService.Top.ViewModel != this)
			{
				return;
			}
			if (DeleteMode.IsChecked)
				return;
			if (!e.Handled)
			{
				e.Handled = true;
			}
		}

		private void OnEntriesCollectinChanged(object sender, CollectionChangedArgs<IAdornerEntry> e)
		{
			// Recomputing happens only when the change added or removed an Annotation; other entry
			// types do not affect the buttons.
			if (e.AddedItems.Any(x => x is Annotation) || e.RemovedItems.Any(x => x is Annotation))
			{
				var sequenceManager = (ISequenceManager)sender;
				DeleteMode.IsEnabled = Clear.IsEnabled = sequenceManager.Entries.Any(x => x is Annotation);
				if (!DeleteMode.IsEnabled)
				{
					DeleteMode.IsChecked = false;
				}
			}
		}

		/// <summary>
		/// Clamps a point into the area's viewport region. Edges are swapped first, because the
		/// region can be flipped. For example, Left 100 and Right 20 become left 20 and right 100,
		/// so an X of 150 is clamped to 100 and an X of 5 to 20.
		/// </summary>
		private Point LimitPointBoundary(IVisualArea visualArea, Point point)
		{
			var left = visualArea.ViewPort.Region.Left;
			var right = visualArea.ViewPort.Region.Right;
			if (left > right)
			{
				left = visualArea.ViewPort.Region.Right;
				right = visualArea.ViewPort.Region.Left;
			}

			var top = visualArea.ViewPort.Region.Top;
			var bottom = visualArea.ViewPort.Region.Bottom;
			if (top > bottom)
			{
				top = visualArea.ViewPort.Region.Bottom;
				bottom = visualArea.ViewPort.Region.Top;
			}

			if (point.X > right)
			{
				point.X = right;
			}
			else if (point.X < left)
			{
				point.X = left;
			}

			if (point.Y > bottom)
			{
				point.Y = bottom;
			}
			else if (point.Y < top)
			{
				point.Y = top;
			}
			return point;
		}

		/// <summary>
		/// Reacts to pointer actions on the image only while this window is on top and delete mode
		/// is off.
		/// </summary>
		private void OnPositionChanged(object sender, VisualAreaEventArgs e)
		{
			var uiService = ServiceManager.Instance.GetService<IUiService>();
			if (uiService != null && uiService.Top.ViewModel != this)
			{
				return;
			}
			var pointInfo = e.PointInfo;
			AnnotationOnImage annotationOnImage = null;
			if (DeleteMode.IsChecked)
				return;
			switch (pointInfo.Action)
			{
				// With the cursor hidden, touch moves are ignored entirely.
				case PointAction.TouchMove:
					{
						if (!_commentManager.IsCursorShow)
						{
							return;
						}
						var annotation = _manipulatingObject.ManipulatingItem as Annotation;
						if (annotation != null && !annotation.IsReplayed && _initialPoint != null)
						{
							// A move beyond the tolerance of Equals from the starting touch ends
							// text editing and reactivates the annotation. Small jitter keeps
							// editing alive.
							if (!Equals(pointInfo, _initialPoint))
							{
								OnCancelEdit();
								UpdateManiplatingState(ManipulatingState.Activating, annotation);
							}
							// Activating switches to Moving straight away, so the same event
							// already moves the annotation.
							if (_manipulatingObject.ManipulatingState == ManipulatingState.Activating)
							{
								UpdateManiplatingState(ManipulatingState.Moving, annotation);
							}

							if (_manipulatingObject.ManipulatingState == ManipulatingState.Moving)
							{
								if (pointInfo.VisualArea.Adorners.Contains(annotation))
								{
									// The annotation shifts by the pointer's delta and is then
									// clamped into the viewport. Setting Activating afterwards
									// lets the next move repeat the cycle.
									annotation.TopLeft += (Point)pointInfo.LogicPoint - _lastMovePoint;
									annotation.TopLeft = LimitPointBoundary(pointInfo.VisualArea, annotation.TopLeft);
									var sequenceManager = ServiceManager.Instance.GetService<ISequenceManager>();
									sequenceManager.EditEntry(annotation);
									_lastMovePoint = pointInfo.LogicPoint;
									UpdateManiplatingState(ManipulatingState.Activating, annotation);
								}
								else
								{
									// The annotation belongs to another visual area, so moving
									// stops.
									UpdateManiplatingState(ManipulatingState.Idle);
                                }
                            }
						}
						break;
					}
				case PointAction.TouchDown:
					{
						// Each touch down starts with no move armed. A move is armed only when the
						// touch hits an annotation or places a new one.
						_initialPoint = null;
						if (!_commentManager.IsCursorShow)
						{
							OnCancelEdit();
							UpdateManiplatingState(ManipulatingState.Idle);
						}
						else
						{
							// The touched element's AnnotationOnImage ancestor tells whether the
							// touch landed on an existing annotation.
							annotationOnImage = ((DependencyObject)pointInfo.OriginalSource).GetParentObject<AnnotationOnImage>();
							if (annotationOnImage != null)
							{
								_initialPoint = pointInfo;
								_lastMovePoint = pointInfo.LogicPoint;
								var annotation = (Annotation)((IAdornerViewModel)annotationOnImage.DataContext).Adorner;
								if (!annotation.IsReplayed)
								{
									// Touching an annotation toggles it: Activating goes to Idle,
									// while Editing and Idle go to Activating. Other states are
									// left unchanged.
									switch (_manipulatingObject.ManipulatingState)
									{
										case ManipulatingState.Activating:
											UpdateManiplatingState(ManipulatingState.Idle);
											break;
										case ManipulatingState.Editing:
											OnCancelEdit();
											UpdateManiplatingState(ManipulatingState.Activating, annotation);
											break;
										case ManipulatingState.Idle:
											UpdateManiplatingState(ManipulatingState.Activating, annotation);
											break;
									}
								}
							}
							else
							{
								switch (_manipulatingObject.ManipulatingState)
								{
									// An item picked from the palette is placed where the touch
									// landed.
									case ManipulatingState.Selettinng:
										_initialPoint = pointInfo;
										_lastMovePoint = pointInfo.LogicPoint;
										AddAnnotationToImage(_manipulatingObject.ManipulatingItem, pointInfo.VisualArea, pointInfo.LogicPoint);
										break;
									case ManipulatingState.Editing:
										OnCancelEdit();
										UpdateManiplatingState(ManipulatingState.Idle);
										break;
									// In Idle, touching an empty spot creates an empty text
									// annotation there and records the clicked visual area
									// control.
									case ManipulatingState.Idle:
										_initialPoint = pointInfo;
										_lastMovePoint = pointInfo.LogicPoint;
										LastClickedVisualArea = ((DependencyObject)e.PointInfo.OriginalSource).GetParentObject<VisualAreaControlBase>();
										var annotation = new TextAnnotation { TopLeft = new Point(pointInfo.LogicPoint.X, pointInfo.LogicPoint.Y) };
										pointInfo.VisualArea.Adorners.Add(annotation);
										var sequenceManager = ServiceManager.Instance.GetService<ISequenceManager>();
										sequenceManager.AddEntry(annotation);
										break;
									// An active icon is deactivated by touching elsewhere. An
									// active text annotation stays active.
									case ManipulatingState.Activating:
										if (_manipulatingObject.ManipulatingItem is IconAnnotation)
										{
											UpdateManiplatingState(ManipulatingState.Idle);
										}
										break;
								}
							}
						}
						break;
					}
				case PointAction.TouchUp:
					{
						_initialPoint = null;
						// On lift, a touch over an unreplayed annotation ends any editing and
						// leaves that annotation active. A lift elsewhere clears Activating or
						// Editing, or places a selected palette item.
						annotationOnImage = ((DependencyObject)pointInfo.OriginalSource).GetParentObject<AnnotationOnImage>();
						if (annotationOnImage != null)
						{
							OnCancelEdit();
							_initialPoint = pointInfo;
							_lastMovePoint = pointInfo.LogicPoint;
							var annotation = (Annotation)((IAdornerViewModel)annotationOnImage.DataContext).Adorner;
							if (!annotation.IsReplayed)
							{
								UpdateManiplatingState(ManipulatingState.Activating, annotation);
							}
						}
						else
						{
							switch (_manipulatingObject.ManipulatingState)
							{
								case ManipulatingState.Activating:
									UpdateManiplatingState(ManipulatingState.Idle);
									break;
								case ManipulatingState.Idle:
									break;
								case ManipulatingState.Editing:
									OnCancelEdit();
									UpdateManiplatingState(ManipulatingState.Idle);
									break;
								case ManipulatingState.Selettinng:
									_initialPoint = pointInfo;
									_lastMovePoint = pointInfo.LogicPoint;
									AddAnnotationToImage(_manipulatingObject.ManipulatingItem, pointInfo.VisualArea, pointInfo.LogicPoint);
									break;
							}
						}

						// The main window's cursor follows the point where the finger lifted.
						SynCursorPostionTouchPanelToMainWindow(pointInfo);
						break;
					}
				// Moves like TouchMove, but with no jitter check and no return to Activating, so
				// the state stays Moving until the mouse-up.
				case PointAction.TouchMenu:
					{
						var annotation = _manipulatingObject.ManipulatingItem as Annotation;
						if (annotation != null && !annotation.IsReplayed && _initialPoint != null)
						{
							if (_manipulatingObject.ManipulatingState == ManipulatingState.Activating)
							{
								UpdateManiplatingState(ManipulatingState.Moving, annotation);
							}
							if (_manipulatingObject.ManipulatingState == ManipulatingState.Moving)
							{
								if (pointInfo.VisualArea.Adorners.Contains(annotation))
								{
									annotation.TopLeft += (Point)pointInfo.LogicPoint - _lastMovePoint;
									annotation.TopLeft = LimitPointBoundary(pointInfo.VisualArea, annotation.TopLeft);
									_lastMovePoint = pointInfo.LogicPoint;
									var sequenceManager = ServiceManager.Instance.GetService<ISequenceManager>();
									sequenceManager.EditEntry(annotation);
								}
								else
								{
									UpdateManiplatingState(ManipulatingState.Idle);
                                }
                            }
						}
						break;
					}
				case PointAction.MouseUpForTouchDrag:
					{
						// Drops the dragged palette item. When an adorner is being dragged, the
						// drop point is corrected by half the adorner's size before the annotation
						// is added, and then the adorner is removed.
						if (this.ManipulatingObject.ManipulatingState == ManipulatingState.DragDroping)
						{
							_initialPoint = pointInfo;
							_lastMovePoint = pointInfo.LogicPoint;
							if (DraggedAdorner != null)
							{
								var rawPixel = DraggedAdorner.DesiredSize;
								var point = ConvertPointToLogical(pointInfo, rawPixel);
								_lastMovePoint = point;
							}

							AddAnnotationToImage(_manipulatingObject.ManipulatingItem, pointInfo.VisualArea, _lastMovePoint);
							SynCursorPostionTouchPanelToMainWindow(pointInfo, _lastMovePoint);
							if (DraggedAdorner != null)
							{
								DraggedAdorner.Detach();
								EndTouchDragDrop();
							}
						}
						else if (this.ManipulatingObject.ManipulatingState == ManipulatingState.Moving)
						{
							// Ends a move and leaves the annotation active.
							UpdateManiplatingState(ManipulatingState.Activating, _manipulatingObject.ManipulatingItem);
							SynCursorPostionTouchPanelToMainWindow(pointInfo);
						}

						// The hold-on-text flag lasts only until this mouse-up.
						IsHoldOnText = false;
						break;
					}
				// Holding on a non-text annotation arms a move, while holding on a text annotation
				// arms nothing. Holding on an empty spot creates a text annotation, unless
				// IsHoldOnText is set.
				case PointAction.TouchHold:
					annotationOnImage = ((DependencyObject)pointInfo.OriginalSource).GetParentObject<AnnotationOnImage>();
					_initialPoint = null;
					if (annotationOnImage != null)
					{
						var an = (Annotation)((IAdornerViewModel)annotationOnImage.DataContext).Adorner;
						if (!(an is TextAnnotation))
						{
							_initialPoint = pointInfo;
							_lastMovePoint = pointInfo.LogicPoint;
						}
					}
					else
					{
						if (!IsHoldOnText)
						{
							_holdGestureVisualArea = pointInfo.VisualArea;
							var annotation = new TextAnnotation { TopLeft = new Point(pointInfo.LogicPoint.X, pointInfo.LogicPoint.Y) };
							pointInfo.VisualArea.Adorners.Add(annotation);
							var sequenceManager = ServiceManager.Instance.GetService<ISequenceManager>();
							sequenceManager.AddEntry(annotation);
							LastClickedVisualArea = ((DependencyObject)e.PointInfo.OriginalSource).GetParentObject<VisualAreaControlBase>();
						}
					}
					break;
			}
		}

		private void SynCursorPostionTouchPanelToMainWindow(PointInfo pointInfo, Point? logicPoint = null)
		{
			// Nothing happens when the FactoryDebug setting debugShowCursor is "1" or when the
			// cursor is hidden.
			if (ResourceManager.AppSettings("FactoryDebug", "debugShowCursor", "0") == "1" || !_commentManager.IsCursorShow)
				return; 
			var service = ServiceManager.Instance.GetService<ICommentManager>();
			if (service == null)
				return;
			var control = VisualAreaControlManager.GetVisualAreaControl(pointInfo.VisualArea);
			if (control == null)
				return;
			Point mainPosition;
			if (logicPoint != null)
			{
				// The logical point is turned into control coordinates by ConvertMatrix, and
				// PointToScreen then gives the screen position passed to MoveCursor.
				mainPosition = control.ConvertMatrix.Transform(logicPoint.Value);
			}
			else
			{
				mainPosition = control.ConvertMatrix.Transform(pointInfo.LogicPoint);
			}
			var screenPosition = control.PointToScreen(mainPosition);
			service.MoveCursor(screenPosition);
		}

		/// <summary>
		/// Shifts the point right by half the width and up by half the height in control
		/// coordinates, then maps it back through ReverseMatrix. For example, a 40×20 adorner moves
		/// the point by +20 and -10 before the reverse transform. The method returns (0,0) when the
		/// service or the control is missing.
		/// </summary>
		private Point ConvertPointToLogical(PointInfo pointInfo, Size sizInpixel)
		{
			var service = ServiceManager.Instance.GetService<ICommentManager>();
			if (service == null)
				return new Point();
			var control = VisualAreaControlManager.GetVisualAreaControl(pointInfo.VisualArea);
			if (control == null)
				return new Point();
			var logic = control.ConvertMatrix.Transform(pointInfo.LogicPoint);
			logic.Offset(sizInpixel.Width / 2, -(sizInpixel.Height / 2));
			var newlogic = control.ReverseMatrix.Transform(logic);
			return newlogic;

		}

		/// <summary>
		/// A TextAnnotation item is copied with its content, and a PresetAnnotation becomes a
		/// TextAnnotation with its text. Any other item is cast to Arrow and becomes an
		/// IconAnnotation. Each new annotation is added to the area, made active and recorded in
		/// the sequence.
		/// </summary>
		private void AddAnnotationToImage(object item, IVisualArea area, Point topLeft)
		{
			var text = item as TextAnnotation;
			var obj = item as PresetAnnotation;
			if (text != null || obj != null)
			{
				Annotation annotation;
				if (text != null)
				{
					annotation = new TextAnnotation { Content = text.Content, TopLeft = topLeft };
					area.Adorners.Add(annotation);
					UpdateManiplatingState(ManipulatingState.Activating, annotation);
                }
				else
				{
					annotation = new TextAnnotation { Content = obj.Text, TopLeft = topLeft };
					area.Adorners.Add(annotation);
					UpdateManiplatingState(ManipulatingState.Activating, annotation);
                }
				var sequenceManager = ServiceManager.Instance.GetService<ISequenceManager>();
				sequenceManager.AddEntry(annotation);
			}
			else
			{
				var arrow = (Arrow)item;
				var annotation = new IconAnnotation(arrow.ArrowOrientation) { TopLeft = topLeft };
				area.Adorners.Add(annotation);
				UpdateManiplatingState(ManipulatingState.Activating, annotation);
				var sequenceManager = ServiceManager.Instance.GetService<ISequenceManager>();
				sequenceManager.AddEntry(annotation);
			}
		}

		private void OnLiveVisualFreezedChanged(object sender, EventArgs eventArgs)
		{
			var clips = ServiceManager.Instance.GetService<IClipboardService>();
			var visual = (ILiveVisual)sender;
			// Unfreezing the live image clears all comments, unless a clip image is currently
			// being taken.
			if (!visual.Freezed && !clips.IsTakingClipImage)
			{
				Clear.Execute(null);
			}
		}

		/// <summary>
		/// Two points match when they share the same container bound and each coordinate differs by
		/// at most precision times that dimension. With a bound 800 wide and 600 high, the
		/// tolerances are 8 and 6.
		/// </summary>
		private static bool Equals(PointInfo point1, PointInfo point2, double precision = 0.01)
		{
			return NumericTools.AlmostEquals(point1.LogicPoint.X, point2.LogicPoint.X, point1.ContainerBound.Width * precision)
				&& NumericTools.AlmostEquals(point1.LogicPoint.Y, point2.LogicPoint.Y, point1.ContainerBound.Height * precision)
				&& point1.ContainerBound == point2.ContainerBound;
		}

		public override void OnDeActive()
		{
			// Going back to Idle also clears ItemInRotation on the comment manager.
			ScanImageViewModel.IsActive = false;
			UpdateManiplatingState(ManipulatingState.Idle);
			// The following two statements must be in front of the statements that raises the events.
			UpdateComments();
			Comments.Clear();

			// Delete mode never carries over to the next activation.
			DeleteMode.IsChecked = false;
			var commentManager = ServiceManager.Instance.GetService<ICommentManager>();
			var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
			var renderService = ServiceManager.Instance.GetService<IRenderService>();
			commentManager.CommentsUpdated -= SaveAndReloadComments;
			probeManager.ScanImage.ActiveVisualProbeApplicationChanged -= SaveAndReloadComments;
			renderService.PositionChanged -= OnPositionChanged;
			renderService.VisualSelected -= OnVisualSelected;
			probeManager.ScanImage.LiveVisual.FreezedChanged -= OnLiveVisualFreezedChanged;
			commentManager.CurrntCommentFinished -= OnCurrntCommentFinished;
			commentManager.CommentRemoved -= OnCommentRemoved;
			var sequenceManager = ServiceManager.Instance.GetService<ISequenceManager>();
			sequenceManager.EntriesCollectinChanged -= OnEntriesCollectinChanged;
			base.OnDeActive();
		}

		#endregion

		#region events

		/// <summary>
		/// Static, so subscribers from any instance hear it. It is raised to end text editing
		/// whenever a touch moves, re-targets or dismisses an annotation.
		/// </summary>
		public static event EventHandler CancelEdit;

		private void OnCancelEdit()
		{
			var handler = CancelEdit;
			if (handler != null) handler(this, EventArgs.Empty);
		}
		#endregion
	}
}
