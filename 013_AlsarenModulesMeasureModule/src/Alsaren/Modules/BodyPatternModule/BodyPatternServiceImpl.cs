/*
 * Provides the body pattern service. It scans a root folder of category subfolders for pattern
 * images, and it tracks which visual's body pattern is highlighted under the pointer. It moves,
 * rotates or replaces the active visual's body pattern while keeping the sequence manager's
 * entries in step. It also imports outside image files into a category through a background task
 * shown in a wizard. PostInitialize must run before the pointer, state and sequence handlers can
 * work, because it fetches the sequence manager, UI service and scan image and subscribes to their
 * events. State moves among Idle, Running and Pause only through ForceChangeState, and
 * highlighting is allowed only while the touch panel root or the body pattern window is on top.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using UtilityService;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.UtilityService;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.RenderModule.CustomEventArgs;
using Alsaren.Modules.SequenceModule;
using Alsaren.Services.MessageService;

#endregion

namespace Alsaren.Modules.BodyPatternModule
{
	public class BodyPatternServiceImpl : IBodyPatternService, IPostInitialize
	{
		#region Static and Constant fields

		/// <summary>
		/// Folder holding one subfolder per category. It is built from the service root path plus a
		/// configurable relative folder, and it is used to resolve both image names and import
		/// targets.
		/// </summary>
		private readonly string _rootPath;
		private readonly string _userDefinedPath;
		/// <summary>
		/// Degrees added to MarkAngle per unit of Rotate's value. It is 10 unless the setting
		/// parses as an integer.
		/// </summary>
		private readonly int _annotationStepAngle = 10;
		/// <summary>
		/// Handle to the running import task, kept so the wizard's Cancel button can cancel it.
		/// </summary>
		private TaskProxy _importBodyPatternTask;

		#endregion

		#region Instance fields and Constructors

		public BodyPatternServiceImpl()
		{
			// Changes to this list are forwarded to listeners as BodyPatternsChanged through
			// OnBodyMarkCollectionChanged.
			_bodyMarks = new NotificationList<BodyPatternInfo>(OnBodyMarkCollectionChanged, 4);

			_rootPath = Path.Combine(ServiceManager.RootPath,
							ResourceManager.GetValue("PathManager", "BodyPatternFolder", @"..\etc\BodyPatterns"));

			// If the setting yields no enum meta or an empty list, the three built-in extensions
			// stay in force. Extensions are later compared with FileInfo.Extension by exact,
			// case-sensitive string match.
			EnumMeta metaSection = ParamMetaSection.CreateMeta(
			ResourceManager.AppSettings("BodyPattern", "FileExtesions", "[\".bmp\" \".png\" \".jpg\"]"), null) as EnumMeta;
			_bodyMarkFileExtesions = new[] { ".bmp", ".png", ".jpg" };
			if (metaSection != null && metaSection.Values.Length > 0)
			{
				_bodyMarkFileExtesions = metaSection.Values.ToArray();
			}

			int stepAngle;
			// A non-numeric setting leaves the field initializer's 10.
			if (int.TryParse(ResourceManager.AppSettings("TrackBallAndKeyboard", "AnnotationRotateStepAngle", "10"), out stepAngle))
			{
				_annotationStepAngle = stepAngle;
			}
		}

		protected virtual void OnCanHightlightBodyPatternChanged()
		{
			EventHandler handler = CanHighlightBodyPatternChanged;
			if (handler != null) handler(this, EventArgs.Empty);
		}

		protected virtual void OnHighlightedBodyPatternChanged()
		{
			EventHandler handler = HighlightedBodyPatternChanged;
			if (handler != null) handler(this, EventArgs.Empty);
		}
		#endregion

		#region Event handling mothods
		private void VisualOnAdornersChanged(object sender, CollectionChangedArgs<IAdorner> e)
		{
			// Reacts only when a BodyPattern adorner was added or removed on the highlighted
			// visual. If that visual no longer has a body pattern, the highlight is cleared, which
			// also unsubscribes this handler; otherwise listeners are told the highlighted pattern
			// changed.
			if (((IEnumerable<IAdorner>)e.AddedItems).Any(x => x is BodyPattern) || ((IEnumerable<IAdorner>)e.RemovedItems).Any(x => x is BodyPattern))
			{
				if (_highlightedBodyPattern.Visual.BodyPattern == null)
				{
					HighlightedBodyPattern = null;
				}
				else
				{
					OnHighlightedBodyPatternChanged();
				}
			}
		}
		#endregion

		#region Implement ISppPostinitialier

		/// <summary>
		/// Must run once after the services exist. The pointer, state, Rotate and
		/// SetActiveImageBodyPattern paths all depend on the fields and subscriptions set here.
		/// </summary>
		void IPostInitialize.PostInitialize()
		{
			_sequenceManager = ServiceManager.Instance.GetService<ISequenceManager>();
			_sequenceManager.DeleteLastEntryRequest += SequenceManagerOnDeleteLastEntryRequest;
			_sequenceManager.ClearEntries += SequenceManagerOnClearEntries;

			_uiService = ServiceManager.Instance.GetService<IUiService>();
			_uiService.TopUiChanged += OnUiServiceTopUiChanged;
			_scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
			_scanImage.ActiveVisualChanged += ScanImageOnActiveVisualChanged;
			// The live visual's tissue mode is re-read on each mode change, so the
			// FourDStateChanged subscription follows the current IThreeD.
			_scanImage.LiveVisual.WorkingModesChanged += OnLiveVisualWorkingModesChanged;

			_scanImage.ImageAreaContentChanged += ScanImageOnImageAreaContentChanged;
			ServiceManager.Instance.GetService<IRenderService>().PositionChanged += OnRenderServicePositionChanged;
		}

		/// <summary>
		/// When 3D leaves its pre-3D stage, the live visual's pattern loses any custom location by
		/// being reset to InvalidLocation.
		/// </summary>
		private void OnThreeDFourDStateChanged(object sender, EventArgs e)
		{
			if (!_threeD.InPre3D)
			{
				BodyPattern bodyPattern = _scanImage.LiveVisual.BodyPattern;
				if (bodyPattern != null)
				{
					bodyPattern.CustomizedLocation = BodyPattern.InvalidLocation;
				}
			}
		}
		private void OnLiveVisualWorkingModesChanged(object sender, CollectionChangedArgs<IMode> e)
		{
			// A tissue mode that does not implement IThreeD sets ThreeD to null, which just
			// unsubscribes the previous one.
			ThreeD = _scanImage.LiveVisual.Tissue as IThreeD;
		}

		private void ScanImageOnActiveVisualChanged(object sender, EventArgs e)
		{
			// A highlight belongs to one visual, so switching the active visual to any other
			// visual drops it.
			if (HighlightedBodyPattern != null)
			{
				if (!ReferenceEquals(HighlightedBodyPattern.Visual, _scanImage.ActiveVisual))
				{
					HighlightedBodyPattern = null;
				}
			}
		}

		private void OnUiServiceTopUiChanged(object sender, EventArgs e)
		{
			// Turning highlighting off here also clears the highlight through the
			// CanHighlightBodyPattern setter.
			if (_uiService.Top == _uiService.TouchPanelRoot || (_uiService.Top != null && _uiService.Top.ViewModel != null && _uiService.Top.ViewModel.Name == "BodyPatternWindow"))
			{
				CanHighlightBodyPattern = true;
			}
			else
			{
				CanHighlightBodyPattern = false;
			}
		}

		/// <summary>
		/// With ShowCursor on and a pattern highlighted, mouse moves over that visual's visible
		/// primary tissue area or its flow area drag the pattern, and a left-button mouse-up inside
		/// the pattern releases it. With nothing highlighted, a left-button mouse-up on an active
		/// visual that has a pattern highlights it only if the point hits the pattern. With
		/// ShowCursor off, any mouse-up clears the highlight.
		/// </summary>
		private void OnRenderServicePositionChanged(object sender, VisualAreaEventArgs e)
		{
			PointInfo point = e.PointInfo;
			if (point == null)
				return;

			if (ShowCursor)
			{
				if (!CanHighlightBodyPattern)
					return;

				if (HighlightedBodyPattern != null)
				{
					if (point.VisualArea != null && ReferenceEquals(point.VisualArea.OriginalVisual, HighlightedBodyPattern.Visual))
					{
						if (point.Action == PointAction.MouseMove)
						{
							if (HighlightedBodyPattern.Visual.PrimaryTissueArea.IsVisible)
							{
								TissueArea tissueArea = HighlightedBodyPattern.Visual.PrimaryTissueArea;
								if (ReferenceEquals(tissueArea, point.VisualArea) || ReferenceEquals(tissueArea.FlowArea, point.VisualArea))
								{
									bool highlightedContains = IsHighlightedBodyPatternContains(point.VisualArea, point.LogicPoint);
									if (highlightedContains)
									{
										IMode mode = point.VisualArea.OriginalVisual.Tissue;
										float tissueUpDown = mode.GetParameterValue(RecordParams.TISSUE_UP_DOWN, 0);
										float colorInvert = mode.GetParameterValue(RecordParams.COLOR_INVERSION, 0);

										// Normalizes the pointer to its container. y is measured
										// from the top, or from the bottom when color inversion is
										// on, and x is multiplied by -1 when tissue up/down is
										// set. Example: container Left 0, Top 100, Width 400,
										// Height 200 and point (100, 150) with no inversion give y
										// = 50, x = 0.25 and logicY = 0.25. With inversion, y =
										// 150 and logicY = 0.75.
										double y = point.LogicPoint.Y;
										if (colorInvert != 0)
										{
											y = point.ContainerBound.Top + point.ContainerBound.Height - y;
										}
										else
										{
											y -= point.ContainerBound.Top;
										}

										int ud = tissueUpDown == 0 ? 1 : -1;
										double x = (point.LogicPoint.X * ud - point.ContainerBound.Left) / point.ContainerBound.Width;
										double logicY = y / point.ContainerBound.Height;
										HighlightedBodyPattern.BodyPattern.CustomizedLocation = new Point(x, logicY);
									}
								}
							}
						}
						else if (point.Action == PointAction.MouseUp && Mouse.LeftButton == MouseButtonState.Pressed)
						{
							bool highlightedContains = IsHighlightedBodyPatternContains(point.VisualArea, point.LogicPoint);
							if (highlightedContains)
							{
								HighlightedBodyPattern = null;
							}
						}
					}
				}
				else if (point.Action == PointAction.MouseUp && Mouse.LeftButton == MouseButtonState.Pressed && point.VisualArea != null
								&& point.VisualArea.OriginalVisual.Active && point.VisualArea.OriginalVisual.BodyPattern != null)
				{
					// Highlights tentatively, because IsHighlightedBodyPatternContains needs a
					// highlight to test the click. A miss clears it again, so listeners see two
					// HighlightedBodyPatternChanged events.
					HighlightedBodyPattern = new ScreenBodyPattern(point.VisualArea.OriginalVisual);
					bool highlightedContains = IsHighlightedBodyPatternContains(point.VisualArea, point.LogicPoint);
					if (!highlightedContains)
					{
						HighlightedBodyPattern = null;
					}
				}
			}
			else // Not ShowCursor
			{
				if (point.Action == PointAction.MouseUp
						&& HighlightedBodyPattern != null)
				{
					HighlightedBodyPattern = null;
				}
			}
		}

		/// <summary>
		/// Hit test in screen coordinates. The main-monitor control's top-left and bottom-right
		/// corners are mapped to the screen, the logical point is converted through the render
		/// service, and the point is tested against that rectangle. Returns false whenever
		/// highlighting is not allowed, nothing is highlighted, or the highlight reports itself
		/// invalid.
		/// </summary>
		private bool IsHighlightedBodyPatternContains(IVisualArea visualArea, Point logicalPoint)
		{
			if (CanHighlightBodyPattern && HighlightedBodyPattern != null && HighlightedBodyPattern.IsValid())
			{
				FrameworkElement bodyPatternControl = HighlightedBodyPattern.MainMonitorBodyPatternControl;

				Point leftTopInScreen = bodyPatternControl.PointToScreen(new Point());
				Point rightBottomInScreen = bodyPatternControl.PointToScreen(new Point(bodyPatternControl.ActualWidth, bodyPatternControl.ActualHeight));
				Rect screenBodyPatternArea = new Rect(leftTopInScreen, rightBottomInScreen);

				IRenderService renderService = ServiceManager.Instance.GetService<IRenderService>();
				Point screenPoint = renderService.ConvertToScreenPosition(visualArea, logicalPoint);
				if (screenBodyPatternArea.Contains(screenPoint))
				{
					return true;
				}
			}
			return false;
		}
		#endregion

		#region IBodyPatternService Members
		/// <summary>
		/// To pause when editing body marks
		/// </summary>
		public void Pause()
		{
			// ForceChangeState accepts Pause only from Running, so calling this in any other state
			// has no effect.
			ForceChangeState(BodyPatternStates.Pause);
		}

		/// <summary>
		/// To resume the examing from editing body mark view
		/// </summary>
		public void Resume()
		{
			// The guard keeps Resume from starting the service from Idle, which ForceChangeState
			// would allow and which would open the body pattern window.
			if (State == BodyPatternStates.Pause)
				ForceChangeState(BodyPatternStates.Running);
		}

		/// <summary>
		/// To import outer bodypattern bmps into current post.
		/// </summary>
		/// <param name="targetCategory">The current category in editing process</param>
		public void EnterImportView(string targetCategory)
		{
			IUiService ui = ServiceManager.Instance.GetService<IUiService>();
			// No window is shown when CreateWindow returns null.
			IWindow window = ui.CreateWindow("ImportBodyPatternControl", targetCategory);
			if (window != null)
			{
				ui.ShowUi(window);
			}
		}

		/// <summary>
		/// The only path that changes _state. Accepted transitions are Idle from Running, Running
		/// from Idle or Pause, and Pause from Running. Any other request keeps the old state, and a
		/// refused Running request is logged as an error. StateChanged is raised only when the
		/// state really changes.
		/// </summary>
		private void ForceChangeState(BaseState newState)
		{
			if (newState == State)
				return;

			BaseState oldState = State;
			bool oldRunning = oldState == BodyPatternStates.Running || oldState == BodyPatternStates.Pause;

			// Auto state restrictions
			if (newState == BodyPatternStates.Idle)
			{
				if ((oldState == BodyPatternStates.Idle) || (oldState == BodyPatternStates.Running))
				{
					// Should be changed to Idle
				}
				else
				{
					// Can either changed to Pause
					newState = oldState;
				}
			}
			else if (newState == BodyPatternStates.Running)
			{
				if ((oldState == BodyPatternStates.Idle) || (oldState == BodyPatternStates.Pause))
				{
					// Should be changed to Running
				}
				else
				{
					newState = oldState;
					Logger.WriteLineError("Can't recall enter bodypattern view while it is open:{0}", oldState);
				}
			}
			else if (newState == BodyPatternStates.Pause)
			{
				if (oldState == BodyPatternStates.Running)
				{
					// Pause private state
				}
				else
				{
					// Maybe unexpected pause, can either changed to idle, revert back
					newState = oldState;
				}
			}

			if (newState == oldState)
				return;

			// State changed
			_state = newState;

			bool newRunning = newState == BodyPatternStates.Running || oldState == BodyPatternStates.Pause;

			// Entering Running, from Idle or from Pause, first makes sure the category cache is
			// loaded, then creates and shows a new BodyPatternWindow each time.
			if (oldState != BodyPatternStates.Running && newState == BodyPatternStates.Running)
			{
				VerifyCachedCategories();
				IUiService ui = ServiceManager.Instance.GetService<IUiService>();
				IWindow window = ui.CreateWindow("BodyPatternWindow");
				ui.ShowUi(window);
			}

			// Traced through the two flags, this clears the highlight on Running to Idle and on
			// Running to Pause.
			if (!newRunning && oldRunning)
			{
				HighlightedBodyPattern = null;
			}

			// Set before event called, or if one async operation performed across begininvoke, it would be a race condition problem
			OnStateChanged(oldState);
		}
		#endregion


		#region Implement IBodyPatternService

		public bool CanHighlightBodyPattern
		{
			get { return _canHighlightBodyPattern; }
			private set
			{
				// Only real changes raise the event. Disabling also clears the highlight before
				// listeners are told.
				if (_canHighlightBodyPattern != value)
				{
					_canHighlightBodyPattern = value;
					if (!_canHighlightBodyPattern)
					{
						HighlightedBodyPattern = null;
					}
					OnCanHightlightBodyPatternChanged();
				}
			}
		}

		public ScreenBodyPattern HighlightedBodyPattern
		{
			get { return _highlightedBodyPattern; }
			set
			{
				// Moves the AdornersChanged subscription from the old highlighted visual to the
				// new one, so only one visual is watched at a time. Assigning the same instance
				// again does nothing.
				if (!ReferenceEquals(_highlightedBodyPattern, value))
				{
					// Remove the event firstly
					if (_highlightedBodyPattern != null)
					{
						_highlightedBodyPattern.Visual.AdornersChanged -= VisualOnAdornersChanged;
					}

					_highlightedBodyPattern = value;

					// Set the event at the end
					if (_highlightedBodyPattern != null)
					{
						_highlightedBodyPattern.Visual.AdornersChanged += VisualOnAdornersChanged;
					}
					OnHighlightedBodyPatternChanged();
				}
			}
		}

		public bool ShowCursor { get; set; }

		public IReadableList<string> Categories
		{
			get
			{
				// The first read scans the root folder, which also fills BodyMarks.
				if (_categories == null)
				{
					VerifyCachedCategories();
				}
				return _categories;
			}
		}

		public IReadableList<BodyPatternInfo> BodyMarks
		{
			get { return _bodyMarks; }
		}

		/// <summary>
		/// Body pattern state: Idle, Pause, Running
		/// </summary>
		public BaseState State
		{
			get { return _state; }
		}

		/// <summary>
		/// With current visual, whether the body pattern is changed
		/// </summary>
		public bool IsRunning
		{
			get { return State == BodyPatternStates.Running; }
			// Setting true requests Running and setting false requests Idle. Setting false while
			// paused does nothing, because IsRunning already reads false then.
			set
			{
				bool oldRunning = IsRunning;
				if (oldRunning != value)
				{
					BaseState oldState = value ? BodyPatternStates.Running : BodyPatternStates.Idle;
					ForceChangeState(oldState);
				}
			}
		}

		private IThreeD ThreeD
		{
			get { return _threeD; }
			set
			{
				// Swaps the FourDStateChanged subscription so only the current IThreeD is listened
				// to.
				if (!ReferenceEquals(_threeD, value))
				{
					if (_threeD != null)
					{
						_threeD.FourDStateChanged -= OnThreeDFourDStateChanged;
					}

					_threeD = value;

					if (_threeD != null)
					{
						_threeD.FourDStateChanged += OnThreeDFourDStateChanged;
					}
				}
			}
		}

		public event EventHandler CanHighlightBodyPatternChanged;
		public event EventHandler HighlightedBodyPatternChanged;

		public event EventHandler<CollectionChangedArgs<BodyPatternInfo>> BodyPatternsChanged;
		public event EventHandler<NotifyEventArgs<BaseState>> StateChanged;

		/// <summary>
		/// Path.Combine returns the second part unchanged when it is rooted, so both relative and
		/// full image paths resolve. OnLoad reads the file during EndInit so the file is not held
		/// open, and Freeze lets the image be used from other threads.
		/// </summary>
		public ImageSource GetBodyPatternImage(string bodyPatternName)
		{
			BitmapImage bitmap = new BitmapImage();
			bitmap.BeginInit();
			bitmap.CacheOption = BitmapCacheOption.OnLoad;
			bitmap.UriSource = new Uri(Path.Combine(_rootPath, bodyPatternName), UriKind.Absolute);

			bitmap.EndInit();
			bitmap.Freeze();
			return bitmap;
		}

		public void MoveMark(double xOffset, double yOffset)
		{
			// Nothing moves unless highlighting is allowed and the highlight has a body pattern.
			// Offsets are divided by 100, so an offset of 5 changes MarkX by 0.05.
			if (CanHighlightBodyPattern && HighlightedBodyPattern != null && HighlightedBodyPattern.BodyPattern != null)
			{
				HighlightedBodyPattern.BodyPattern.MarkX += (xOffset / 100);
				HighlightedBodyPattern.BodyPattern.MarkY += (yOffset / 100);
			}
		}

		public bool Rotate(double value)
		{
			// Acts on the active visual's pattern whether or not it is highlighted. Zero means a
			// half turn; any other value counts steps, so -2 with the default step turns by -20
			// degrees. Replayed patterns turn but are not edited in the sequence. Returns false
			// only when there is no pattern.
			BodyPattern bodyPattern = _scanImage.ActiveVisual.BodyPattern;
			if (bodyPattern != null)
			{
				if (value == 0)
				{
					// Rotate by 180
					bodyPattern.MarkAngle += 180;
				}
				else
				{
					bodyPattern.MarkAngle += value * _annotationStepAngle;
				}

				if (!bodyPattern.IsReplayed)
				{
					_sequenceManager.EditEntry(bodyPattern);
				}

				return true;
			}
			return false;
		}

		public void SetActiveImageBodyPattern(BodyPatternInfo bodyPattern)
		{
			// Body pattern replay should not affect this
			if (_scanImage.ActiveVisual is ISpecialReplayVisual)
				return;

			// Choosing the same image path, name and category again does nothing. Otherwise the
			// old pattern's sequence entry is removed before the replacement, and a null argument
			// just removes the pattern.
			BodyPattern curr = _scanImage.ActiveVisual.BodyPattern;
			if (curr != null)
			{
				if (((bodyPattern != null)
					&& string.Equals(curr.ImagePath, bodyPattern.ImagePath)
					&& string.Equals(curr.Name, bodyPattern.Name)
					&& string.Equals(curr.Category, bodyPattern.Category)))
				{
					return;
				}

				_sequenceManager.RemoveEntry(curr);
			}

			if (bodyPattern == null)
			{
				_scanImage.ActiveVisual.BodyPattern = null;
			}
			else
			{
				// Each selection creates a new BodyPattern, adds it to the sequence, and
				// highlights it when nothing else is highlighted, so it can be moved at once.
				BodyPattern newBodyPattern = new BodyPattern(bodyPattern.ImagePath, bodyPattern.Name, bodyPattern.Category);
				_scanImage.ActiveVisual.BodyPattern = newBodyPattern;

				if (HighlightedBodyPattern == null)
				{
					HighlightedBodyPattern = new ScreenBodyPattern(_scanImage.ActiveVisual);
				}

				_sequenceManager.AddEntry(newBodyPattern);
			}
		}

		/// <summary>
		/// Get the body pattern image files in the source directory
		/// </summary>
		/// <param name="sourcePath">The source directory</param>
		/// <returns>The image files with a supported extension</returns>
		public List<FileInfo> LoadBodyPatternImageFilesFromDirectory(DirectoryInfo sourcePath)
		{
			// Returns an empty list for a null folder. Only top-level files are checked, and
			// extensions must match exactly.
			List<FileInfo> result = new List<FileInfo>();
			if (sourcePath != null)
			{
				FileInfo[] sourceFiles = sourcePath.GetFiles();
				foreach (var fileInfo in sourceFiles)
				{
					if (_bodyMarkFileExtesions.Contains(fileInfo.Extension))
					{
						result.Add(fileInfo);
					}
				}
			}
			return result;
		}

		public void MergeBodyPatternInfos(string category, IList<FileInfo> bodyPatterns)
		{
			// An invalid request shows a warning and stops here.
			if (!IsValidCategoryAndBodyPatterns(category, bodyPatterns))
				return;

			IWizardManager wizardManager = ServiceManager.Instance.GetService<IWizardManager>();
			Logger.WriteLineInfo("Start task to import bodypattern.");
			ITaskManager taskManager = ServiceManager.Instance.GetService<ITaskManager>();

			// The wizard runs this action to start the task, so _importBodyPatternTask is set only
			// then. The wizard's Cancel button calls OnImportBodyMarksCanceled.
			Action startImportPatternsAction = () =>
															{
																_importBodyPatternTask = taskManager.StartNewTaskProxy("ImportBodyPatterns",
																	OnImportBodyMarks, OnImportTaskFinished, new TaskContext(category, bodyPatterns));
															};

			wizardManager.Startup("BodyPattern.ImportTitle", "BodyPattern.ImportingMessage", startImportPatternsAction, 0,
														new WizardButton(WizardButtonEnum.Cancel, OnImportBodyMarksCanceled,
														null));
		}

		/// <summary>
		/// Task body. Progress is reported before each file, with its name, and after it. Missing
		/// sources, names already present in the category, and failed copies are skipped, failures
		/// being logged, so only copied files reach ImportedBodyMarks. Example: four files report
		/// 0, 25, 25, 50, 50, 75, 75, 100, then a final 100.
		/// </summary>
		private void OnImportBodyMarks(TaskProxy taskProxy)
		{
			TaskContext context = (TaskContext)taskProxy.Tag;
			IList<FileInfo> sources = context.Source;
			string targetCategory = context.DestinationCategory;

			double count = 0;
			double total = sources.Count;
			string message = TranslateHelper.Translate("BodyPattern.ImportingMessage");
			foreach (FileInfo sourceFile in sources)
			{
				UpdateProgressPercentage((int)((count / total) * 100), string.Format("{0}: {1}.", message, sourceFile.Name));
				if (sourceFile.Exists)
				{
					string targetFile = Path.Combine(_rootPath, targetCategory, sourceFile.Name);
					if (!File.Exists(targetFile))
					{
						try
						{
							AlsarenIO.CopyFile(sourceFile.FullName, targetFile, 0x2000000);
							string name = Path.GetFileNameWithoutExtension(targetFile);
							BodyPatternInfo bodyMark = new BodyPatternInfo(name, targetCategory, targetFile);
							context.ImportedBodyMarks.Add(bodyMark);
						}
						catch (Exception ex)
						{
							Logger.WriteLineError("Failed copy bodypattern:{0} to category:{1}, error:{2}", sourceFile, targetCategory, ex.Message);
							//Ignore
						}
					}
				}
				UpdateProgressPercentage((int)(((++count) / total) * 100));
			}
			UpdateProgressPercentage(100);
		}

		private void OnImportBodyMarksCanceled()
		{
			if (_importBodyPatternTask != null)
			{
				Logger.WriteLineInfo("Cancel the import body pattern task.");
				_importBodyPatternTask.Cancel();
			}
		}

		/// <summary>
		/// Closes the wizard with a cancel or fault message, using the inner exception's message
		/// when there is one, or with the completion message. The second argument to Close is false
		/// only on a fault. A commit through the horm manager follows when a host manager exists.
		/// </summary>
		private void OnImportTaskFinished(TaskProxy taskProxy)
		{
			Logger.WriteLineInfo("Task {0} runs finished.", taskProxy.Name);
			IWizardManager wizardManager = ServiceManager.Instance.GetService<IWizardManager>();
			using (wizardManager.ClosingWizard())
			{
				if (taskProxy.IsCanceled || taskProxy.IsFaulted)
				{
					string result = "OperationCancelledMessagePrefix";
					if (taskProxy.Task.Exception != null)
					{
						// Aggregate Exception
						result = taskProxy.Task.Exception.Message;
						Exception inner = taskProxy.Task.Exception.InnerException;
						if (inner != null)
						{
							result = inner.Message;
						}
						// the inner element
						Logger.WriteLineError("{0}", taskProxy.Task.Exception);
					}
					wizardManager.Close(result, !taskProxy.IsFaulted);
				}
				else
				{
					wizardManager.Close("OperationCompletedMessagePrefix", true);
				}

				IHostManager manager = ServiceManager.Instance.GetService<IHostManager>();
				if (manager != null)
				{
					var hormManager = ServiceManager.Instance.GetService<IHormManager>();
					if (hormManager != null)
					{
						hormManager.CommitLiveIF();
					}
				}
				else
				{
					Logger.WriteLineError("There is no restart command {0}.", "CommitLive.bat");
				}

				IList<BodyPatternInfo> editEntries = ((TaskContext)taskProxy.Tag).ImportedBodyMarks;

				// Imported marks are handed to the main dispatcher at background priority, so they
				// are added on its thread.
				if (editEntries != null && editEntries.Count > 0)
				{
					// When import so much time to display. Add it to collection asynchronously.
					// Diplay bodypatterns
					ServiceManager.MainDispatcher.
								BeginInvoke(DispatcherPriority.Background, new Action<IList<BodyPatternInfo>>(OnAddBodyMarks), editEntries);
				}
			}
		}

		/// <summary>
		/// Additions are made inside LockOnCollectionChanged, as in the folder scan. Entries that
		/// Contains already finds are skipped.
		/// </summary>
		private void OnAddBodyMarks(IList<BodyPatternInfo> importedBodyMarks)
		{
			using (_bodyMarks.LockOnCollectionChanged())
			{
				// Add to specificPatterns automatically
				foreach (BodyPatternInfo bodyPatternInfo in importedBodyMarks)
				{
					if (!_bodyMarks.Contains(bodyPatternInfo))
					{
						_bodyMarks.Add(bodyPatternInfo);
					}
				}
			}
		}

		/// <summary>
		/// With a message, the wizard receives the text followed by a line break together with the
		/// percentage, and then the percentage again on its own.
		/// </summary>
		private void UpdateProgressPercentage(int progressPercentage, string message = "")
		{
			IWizardManager wizardManager = ServiceManager.Instance.GetService<IWizardManager>();
			if (!string.IsNullOrEmpty(message))
			{
				wizardManager.UpdateProgress(message + "\r\n", progressPercentage);
			}
			wizardManager.UpdateProgress(progressPercentage);
		}

		#endregion

		#region Event BodyPatternsChangedHandler

		private void OnBodyMarkCollectionChanged(object sender, CollectionChangedArgs<BodyPatternInfo> e)
		{
			EventHandler<CollectionChangedArgs<BodyPatternInfo>> bodyPatternsChangedEvent = BodyPatternsChanged;
			if (bodyPatternsChangedEvent != null)
				bodyPatternsChangedEvent(this, e);
		}

		private void OnStateChanged(BaseState oldState)
		{
			var evt = StateChanged;
			if (evt != null)
				evt(this, new NotifyEventArgs<BaseState>(oldState));
		}
		#endregion

		#region Implement


		/// <summary>
		/// Requires a non-empty file list, a category known from the folder scan (reading
		/// Categories triggers that scan if needed), and an existing folder. Anything else shows a
		/// warning and returns false.
		/// </summary>
		private bool IsValidCategoryAndBodyPatterns(string category, IList<FileInfo> bodyPatterns)
		{
			string folder = Path.Combine(_rootPath, category);
			bool valid = bodyPatterns != null && bodyPatterns.Count != 0 && Categories.Contains(category) && Directory.Exists(folder);
			if (!valid)
			{
				ServiceManager.Instance.GetService<IMessageBoxService>().ShowMessageBox("Warning", "BodyPattern.InvalidImportInfo", MessageBoxButtonEnum.OK, true);
			}
			return valid;
		}

		#endregion

		#region Instance fields

		private IUiService _uiService;
		private IScanImage _scanImage;
		private ISequenceManager _sequenceManager;
		private ScreenBodyPattern _highlightedBodyPattern;
		private bool _canHighlightBodyPattern;
		private BaseState _state = BodyPatternStates.Idle;
		private readonly string[] _bodyMarkFileExtesions;
		private readonly NotificationList<BodyPatternInfo> _bodyMarks;
		private NotificationList<string> _categories;
		private IThreeD _threeD;
		#endregion

		/// <summary>
		/// Carries the import's inputs into the task through its Tag and collects the marks
		/// actually copied, which OnImportTaskFinished reads back.
		/// </summary>
		private class TaskContext
		{
			public TaskContext(string category, IList<FileInfo> source)
			{
				DestinationCategory = category;
				Source = source;
				ImportedBodyMarks = new List<BodyPatternInfo>(source.Count);
			}

			public string DestinationCategory
			{
				get;
				private set;
			}

			public IList<FileInfo> Source
			{
				get;
				private set;
			}

			public IList<BodyPatternInfo> ImportedBodyMarks
			{
				get;
				private set;
			}
		}
		#region Cached Categories

		/// <summary>
		/// One-time scan guarded by the null check, so subfolders added later are not picked up.
		/// Each immediate subfolder whose name does not contain "svn" becomes a category. Each file
		/// in it with a listed extension becomes a mark named without its extension and stored with
		/// a category-relative path. Example: Abdomen\Liver.png gives name Liver, category Abdomen
		/// and path Abdomen\Liver.png.
		/// </summary>
		private void VerifyCachedCategories()
		{
			if (_categories == null)
			{
				_categories = new NotificationList<string>();
				using (_bodyMarks.LockOnCollectionChanged())
				{
					DirectoryInfo rootDirectory = new DirectoryInfo(_rootPath);

					foreach (DirectoryInfo directoryInfo in rootDirectory.GetDirectories())
					{
						if (directoryInfo.Name.Contains("svn"))
							continue;

						foreach (FileInfo file in directoryInfo.GetFiles())
						{
							if (_bodyMarkFileExtesions.Contains(file.Extension))
							{
								string name = file.Name.Remove(file.Name.LastIndexOf('.'));
								BodyPatternInfo bodyMark = new BodyPatternInfo(name, directoryInfo.Name, Path.Combine(directoryInfo.Name, file.Name));
								_bodyMarks.Add(bodyMark);
							}
						}
						_categories.Add(directoryInfo.Name);
					}
				}
			}

		}


		#endregion

		private void ScanImageOnImageAreaContentChanged(object sender, CollectionChangedArgs<ReferenceAreaEnum> e)
		{
			// For each reference area in AddedItems, a non-replayed body pattern on that area's
			// visual is removed from the sequence if present and then added again, so it is
			// entered once.
			foreach (ReferenceAreaEnum removedItem in e.AddedItems)
			{
				BodyPattern bodyPattern = _scanImage.CurrentVisuals[removedItem].BodyPattern;
				if ((bodyPattern != null) && (!bodyPattern.IsReplayed))
				{
					if (_sequenceManager.Entries.Contains(bodyPattern))
					{
						_sequenceManager.RemoveEntry(bodyPattern);
					}
					_sequenceManager.AddEntry(bodyPattern);
				}
			}
		}

		/// <summary>
		/// When the sequence is cleared, the body patterns it held are removed from the current
		/// visuals, at most one per visual, scanning adorners from the end.
		/// </summary>
		private void SequenceManagerOnClearEntries(object sender, EventArgs e)
		{
			List<BodyPattern> lst = _sequenceManager.Entries.OfType<BodyPattern>().ToList();
			if (lst.Count > 0)
			{
				foreach (IVisual visual in _scanImage.CurrentVisuals.Values)
				{
					for (int i = visual.Adorners.Count - 1; i >= 0; i--)
					{
						BodyPattern bodyPattern = visual.Adorners[i] as BodyPattern;

						if (bodyPattern != null && lst.Contains(bodyPattern))
						{
							visual.Adorners.RemoveAt(i);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// When the last entry is deleted and it is a body pattern, it is removed from the first
		/// current visual that holds it.
		/// </summary>
		private void SequenceManagerOnDeleteLastEntryRequest(object sender, CancelNotifyEventArgs<IAdornerEntry> e)
		{
			BodyPattern bodyPattern = e.Instance as BodyPattern;
			if (bodyPattern != null)
			{
				foreach (IVisual visual in _scanImage.CurrentVisuals.Values)
				{
					if (visual.Adorners.Remove(bodyPattern))
						break;
				}
			}
		}
	}
}
