/*
 * Base view port for a visual area: it keeps a logical region with flips and units, builds
 * matrices mapping points between the area's normalized space and that region, and tracks the
 * physical coordinate in use. Changing a logical setting calls TryUpdate, and OnUpdated rebuilds
 * both matrices. Download pushes state into the current coordinate only after CheckModify marks
 * the port dirty, and two XML methods save and restore everything.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Alsaren.DataManager;
using Alsaren.DataTypes;
using Alsaren.Enums;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Models.Base.ViewPorts
{
	public abstract class ViewPort<TV, T> : UpdateObjectBase, IViewPort, IUpdateTransaction, ILogicalCoordinate where TV : class, IVisualArea where T : class, IPhysicalCoordinate
	{
		private static readonly Version CurrentVersion = new Version(1, 0);

		private const int RetryCountOnFailed = 5;

		/// <summary>
		/// Ordered registrations; the most recently registered is current, and the last entry is
		/// the fallback when the current one is unregistered.
		/// </summary>
		protected readonly List<T> _availablePhysicals = new List<T>();

		protected T _physical;

		private IImageBoundary _imageBoundary;

		private bool _isLeftRight;

		private bool _isUpDown;

		private RectRegion _region;

		private readonly TV _visualArea;

		private Unit _xUnit;

		private Unit _yUnit;

		private DMatrix _normalizationToLogicalConvert;

		private DMatrix _logicalToNormalizationConvert;

		/// <summary>
		/// Remaining attempts before Download gives up on a port whose download keeps throwing;
		/// starts at 5 and is restored to 5 after giving up.
		/// </summary>
		private int _retryOnDownloadFailed;

		/// <summary>
		/// Set from the last Download result, false after an exception, and true after a physical
		/// coordinate is restored from XML.
		/// </summary>
		public bool PhysicalCoordinateReady
		{
			get;
			protected set;
		}

		public NormalizationCoordinate Normalization
		{
			get;
			private set;
		}

		public T Physical
		{
			get
			{
				return _physical;
			}
			// Moves the Updated subscription from the old coordinate to the new one, so only the
			// current coordinate's updates reach TryUpdate; assigning the same instance does
			// nothing and raises no event.
			protected set
			{
				if (_physical != value)
				{
					UpdateObjectBase oldPhysical = _physical as UpdateObjectBase;
					if (oldPhysical != null)
					{
						oldPhysical.Updated -= OnPhysicalUpdated;
					}
					_physical = value;
					UpdateObjectBase newPhysical = _physical as UpdateObjectBase;
					if (newPhysical != null)
					{
						newPhysical.Updated += OnPhysicalUpdated;
					}
					Logger.WriteLineInfo("Working coordinate for view port on visual area:{0} changed to {1}", _visualArea.VisualAreaType, (_physical == null) ? "null" : _physical.GetType().Name);
					OnPhysicalCoordinateChanged();
				}
			}
		}

		public event EventHandler PhysicalCoordinateChanged;

		private void OnPhysicalUpdated(object sender, EventArgs eventArgs)
		{
			TryUpdate();
		}

		public IImageBoundary ImageBoundary
		{
			get
			{
				return _imageBoundary;
			}
			private set
			{
				if (!object.Equals(_imageBoundary, value))
				{
					_imageBoundary = value;
					TryUpdate();
				}
			}
		}

		protected bool IsDirty
		{
			get;
			private set;
		}

		public bool IsFlipHorizontal
		{
			get
			{
				return _isLeftRight;
			}
			private set
			{
				if (_isLeftRight != value)
				{
					_isLeftRight = value;
					TryUpdate();
				}
			}
		}

		public bool IsFlipVertical
		{
			get
			{
				return _isUpDown;
			}
			private set
			{
				if (_isUpDown != value)
				{
					_isUpDown = value;
					TryUpdate();
				}
			}
		}

		public RectRegion Region
		{
			get
			{
				return _region;
			}
			private set
			{
				if (_region != value)
				{
					_region = value;
					TryUpdate();
				}
			}
		}

		protected TV VisualArea
		{
			get
			{
				return _visualArea;
			}
		}

		public Unit XUnit
		{
			get
			{
				return _xUnit;
			}
			private set
			{
				if (_xUnit != value)
				{
					_xUnit = value;
					TryUpdate();
				}
			}
		}

		public Unit YUnit
		{
			get
			{
				return _yUnit;
			}
			private set
			{
				if (_yUnit != value)
				{
					_yUnit = value;
					TryUpdate();
				}
			}
		}

		IPhysicalCoordinate IViewPort.Physical => Physical;

		/// <summary>
		/// The logical settings are writable only through ILogicalCoordinate, whose setters reach
		/// the private setters and so still call TryUpdate on change.
		/// </summary>
		IImageBoundary ILogicalCoordinate.ImageBoundary
		{
			get
			{
				return ImageBoundary;
			}
			set
			{
				ImageBoundary = value;
			}
		}

		bool ILogicalCoordinate.IsFlipHorizontal
		{
			get
			{
				return IsFlipHorizontal;
			}
			set
			{
				IsFlipHorizontal = value;
			}
		}

		bool ILogicalCoordinate.IsFlipVertical
		{
			get
			{
				return IsFlipVertical;
			}
			set
			{
				IsFlipVertical = value;
			}
		}

		RectRegion ILogicalCoordinate.Region
		{
			get
			{
				return Region;
			}
			set
			{
				Region = value;
			}
		}

		Unit ILogicalCoordinate.XUnit
		{
			get
			{
				return XUnit;
			}
			set
			{
				XUnit = value;
			}
		}

		Unit ILogicalCoordinate.YUnit
		{
			get
			{
				return YUnit;
			}
			set
			{
				YUnit = value;
			}
		}

		protected ViewPort(TV visualArea, Unit xUnit, Unit yUnit)
		{
			if (visualArea == null)
			{
				throw new ArgumentNullException("visualArea");
			}
			_retryOnDownloadFailed = 5;
			_visualArea = visualArea;
			_xUnit = xUnit;
			_yUnit = yUnit;
			Normalization = new NormalizationCoordinate();
		}

		/// <summary>
		/// Marks the port dirty unless OnCheckModification rejects this kind of change; it never
		/// clears the flag.
		/// </summary>
		public void CheckModify(UpdateIdEnum modificationType)
		{
			if (OnCheckModification(modificationType))
			{
				IsDirty = true;
			}
		}

		/// <summary>
		/// Overridable filter for CheckModify; the base treats every modification type as relevant.
		/// </summary>
		protected virtual bool OnCheckModification(UpdateIdEnum modificationType)
		{
			return true;
		}

		/// <summary>
		/// Returns false only when the physical coordinate reports failure; a skipped call, with no
		/// dirty flag or no coordinate, and a call that throws both return true.
		/// </summary>
		public bool Download()
		{
			if (IsDirty && Physical != null)
			{
				using (LockOnUpdating())
				{
					try
					{
						// Refreshes Normalization, which may rebuild the matrices via TryUpdate,
						// before handing this port to the physical coordinate.
						UpdateNormalizationCoordinate();
						bool downloaded = Physical.Download(_visualArea, this);
						PhysicalCoordinateReady = downloaded;
						// Cleared even on a reported failure, so a false result is not retried
						// until the next CheckModify.
						IsDirty = false;
						if (!downloaded)
						{
							Logger.WriteLineWarning("ViewPort on visual area:{0} download physicalcoordinate data from native failed!", _visualArea.VisualAreaType);
							return false;
						}
					}
					catch (Exception ex)
					{
						PhysicalCoordinateReady = false;
						// An exception leaves the port dirty so the next Download retries; after
						// the fifth exception the count reaches 0, the dirty flag is cleared and
						// the count is back to 5.
						_retryOnDownloadFailed--;
						if (_retryOnDownloadFailed == 0)
						{
							_retryOnDownloadFailed = 5;
							IsDirty = false;
						}
						if (!(ex is InvalidOperationException))
						{
							Logger.WriteLineError("ViewPort.Download failed, ex:{0}.", ex);
						}
					}
				}
			}
			return true;
		}

		public void UpdateNormalizationCoordinate()
		{
			if (Normalization.Download(_visualArea))
			{
				TryUpdate();
			}
		}

		/// <summary>
		/// Maps normalized to logical using the inverse of the matrix built in OnUpdated.
		/// </summary>
		public DPoint Convert(DPoint pointInNormalization)
		{
			return _normalizationToLogicalConvert.Transform(pointInNormalization);
		}

		public VecPoint Convert(VecPoint pointInNormalization)
		{
			return _normalizationToLogicalConvert.Transform(pointInNormalization);
		}

		public VecPoint ConvertBack(VecPoint pointInLogical)
		{
			return _logicalToNormalizationConvert.Transform(pointInLogical);
		}

		public DPoint ConvertBack(DPoint pointInLogical)
		{
			return _logicalToNormalizationConvert.Transform(pointInLogical);
		}

		public DMatrix GetConvertMatrix()
		{
			return _normalizationToLogicalConvert;
		}

		public bool CheckBoundary()
		{
			if (Physical != null && ImageBoundary != null)
			{
				return Physical.CheckBoundary(ImageBoundary);
			}
			return false;
		}

		/// <summary>
		/// Removing first keeps each instance listed once and moves a re-registered one to the end.
		/// Registering makes it current; unregistering the current one falls back to the last
		/// remaining entry, or null when none remain. Null input is logged and ignored.
		/// </summary>
		public void RegisterPhysicalCoordinate(T physicalCoordinate, bool isRegister)
		{
			if (physicalCoordinate == null)
			{
				Logger.WriteLineError("Can't register/unregister a null instance physical coordinate!");
				return;
			}
			if (_availablePhysicals.Contains(physicalCoordinate))
			{
				_availablePhysicals.Remove(physicalCoordinate);
			}
			if (isRegister)
			{
				_availablePhysicals.Add(physicalCoordinate);
				Logger.WriteLineInfo("Reg coordinate {0}. visual area:{1}", physicalCoordinate.GetType().Name, _visualArea.VisualAreaType);
				Physical = physicalCoordinate;
				return;
			}
			Logger.WriteLineInfo("UnReg coordinate {0}. visual area:{1}", physicalCoordinate.GetType().Name, _visualArea.VisualAreaType);
			if (Physical == physicalCoordinate)
			{
				Physical = _availablePhysicals.LastOrDefault();
			}
		}

		/// <summary>
		/// Clears the list before nulling Physical, so no fallback is picked and subscribers see a
		/// change to null.
		/// </summary>
		protected void ResetPhysicalCoordinates()
		{
			_availablePhysicals.Clear();
			Physical = null;
		}

		/// <summary>
		/// When no inverse exists, both fields hold the same uninverted matrix, so Convert and
		/// ConvertBack give the same result.
		/// </summary>
		protected override void OnUpdated()
		{
			_logicalToNormalizationConvert = BuildConvertMatrix();
			_normalizationToLogicalConvert = _logicalToNormalizationConvert;
			if (_normalizationToLogicalConvert.HasInverse)
			{
				_normalizationToLogicalConvert.Invert();
			}
		}

		/// <summary>
		/// Maps the logical region onto 0..1 by translating and then scaling, measuring from the
		/// opposite edge when flipped. E.g. Left 2, Right 6: x=4 gives (4-2)/4=0.5; flipped
		/// horizontally, offset -6 and scale -1/4 send x=6 to 0 and x=2 to 1.
		/// </summary>
		protected virtual DMatrix BuildConvertMatrix()
		{
			DMatrix matrix = default(DMatrix);
			double offsetX = -((!IsFlipHorizontal) ? _region.Left : _region.Right);
			double offsetY = -((!IsFlipVertical) ? _region.Top : _region.Bottom);
			double scaleX = (!IsFlipHorizontal) ? ((double)1) : ((double)(-1));
			double scaleY = (!IsFlipVertical) ? ((double)1) : ((double)(-1));
			matrix.Translate(offsetX, offsetY);
			matrix.Scale(scaleX / (_region.Right - _region.Left), scaleY / (_region.Bottom - _region.Top));
			return matrix;
		}

		private void OnPhysicalCoordinateChanged()
		{
			this.PhysicalCoordinateChanged?.Invoke(this, EventArgs.Empty);
		}

		public string SerializeCoordinateValues()
		{
			// Writes a ViewPort element with type, version, integer units and flip flags, a Region
			// child with two corners, and a Physical child when a coordinate is set.
			XmlWriterSettings settings = new XmlWriterSettings
			{
				Indent = true,
				Encoding = Encoding.Unicode
			};
			StringBuilder stringBuilder = new StringBuilder();
			using (XmlWriter xmlWriter = XmlWriter.Create(stringBuilder, settings))
			{
				xmlWriter.WriteStartElement("ViewPort");
				xmlWriter.WriteAttributeString("Type", GetType().AssemblyQualifiedName);
				xmlWriter.WriteAttributeString("Version", CurrentVersion.ToString());
				xmlWriter.WriteAttributeString("XUnit", ((int)XUnit).ToString(CultureInfo.InvariantCulture));
				xmlWriter.WriteAttributeString("YUnit", ((int)YUnit).ToString(CultureInfo.InvariantCulture));
				xmlWriter.WriteAttributeString("IsFlipHorizontal", IsFlipHorizontal.ToString());
				xmlWriter.WriteAttributeString("IsFlipVertical", IsFlipVertical.ToString());
				xmlWriter.WriteStartElement("Region");
				xmlWriter.WriteAttributeString("TopLeft", _region.TopLeft.ToString());
				xmlWriter.WriteAttributeString("BottomRight", _region.BottomRight.ToString());
				xmlWriter.WriteEndElement();
				if (Physical != null)
				{
					xmlWriter.WriteStartElement("Physical");
					xmlWriter.WriteAttributeString("Type", Physical.GetType().AssemblyQualifiedName);
					Physical.Serialize(xmlWriter);
					xmlWriter.WriteEndElement();
				}
				xmlWriter.WriteEndElement();
			}
			return stringBuilder.ToString();
		}

		public void DeserializeCoordinateValues(string xmlContent)
		{
			using (StringReader input = new StringReader(xmlContent))
			{
				using (XmlReader xmlReader = XmlReader.Create(input))
				{
					xmlReader.ReadToDescendant("ViewPort");
					Version version;
					// Only version 1.0 is accepted; anything else, including a missing attribute,
					// throws NotSupportedException.
					if (Version.TryParse(xmlReader.GetAttribute("Version"), out version) && version == CurrentVersion)
					{
						string attribute = xmlReader.GetAttribute("Type");
						string assemblyQualifiedName = GetType().AssemblyQualifiedName;
						if (attribute != assemblyQualifiedName)
						{
							Logger.WriteLineError($"Serialized view port type ({attribute}) not match with current instance type ({assemblyQualifiedName}).");
						}
						using (LockOnUpdating())
						{
							XUnit = (Unit)int.Parse(xmlReader.GetAttribute("XUnit"), CultureInfo.InvariantCulture);
							YUnit = (Unit)int.Parse(xmlReader.GetAttribute("YUnit"), CultureInfo.InvariantCulture);
							IsFlipHorizontal = bool.Parse(xmlReader.GetAttribute("IsFlipHorizontal"));
							IsFlipVertical = bool.Parse(xmlReader.GetAttribute("IsFlipVertical"));
							xmlReader.ReadToDescendant("Region");
							DPoint topLeft = DPoint.Parse(xmlReader.GetAttribute("TopLeft"));
							DPoint bottomRight = DPoint.Parse(xmlReader.GetAttribute("BottomRight"));
							// Built from corners, so the stored order is kept without the
							// negative-size check of the other constructor.
							Region = new RectRegion(topLeft, bottomRight);
							// Without a Physical element the current physical coordinate is kept.
							if (xmlReader.ReadToNextSibling("Physical"))
							{
								string attribute2 = xmlReader.GetAttribute("Type");
								Type physicalType = Type.GetType(attribute2);
								// A type that is not a T throws before any instance is created.
								if (physicalType != null && !typeof(T).IsAssignableFrom(physicalType))
								{
									throw new InvalidCastException($"Serialized physical coordinate type ({attribute2}) is not a {typeof(T).Name}.");
								}
								Physical = (T)Activator.CreateInstance(physicalType);
								Physical.Deserialize(xmlReader, this);
								// OnUpdated is called directly to rebuild the matrices, and the
								// restored coordinate is marked ready without a Download.
								OnUpdated();
								PhysicalCoordinateReady = true;
							}
						}
					}
					else
					{
						throw new NotSupportedException("Not supported version of view port.");
					}
				}
			}
		}
	}
}
