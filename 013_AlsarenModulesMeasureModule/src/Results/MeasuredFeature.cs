/*
 * Holds one measurement result: a keyed set of values and a keyed set of child features. Each set
 * is a NotifyDictionary whose change callback raises ValuesChanged or ChildFeaturesChanged with
 * this feature as sender. A feature is built from a measure item or from an id and description
 * pair, then filled through the UpdateValue overloads, which change a value of the right type
 * under the key in place or else store a new one. Changes to the index and to the child set push
 * IndexInResults, and set Parent, down the tree. Serialize writes attributes plus nested Values
 * and ChildFeatures elements, and Initailize reads them back using attribute names chosen by the
 * document version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Utilities;

namespace Alsaren.Modules.MeasureModule.Results
{
	#region MeasuredFeature

	public class MeasuredFeature : IMeasuredFeature, ISerializableData, IAdornerEntry
	{
		#region RO/RW Properties

		/// <summary>
		/// Backing value for IndexInResults, which every child copies whenever it or the child set
		/// changes.
		/// </summary>
		private int _indexInResults;
		public IMeasureItem Creator { get; private set; }
		public string CreatorName { get; private set; }
		public string LogicalCreatorName { get; private set; }
		public string CreatorDescription { get; private set; }
		public event EventHandler<DictionaryChangedArgs<string, IMeasuredFeature>> ChildFeaturesChanged;
		public event EventHandler<DictionaryChangedArgs<string, ValueBase>> ValuesChanged;
		private bool _showChildFeatures;
		/// <summary>
		/// The event fires only on a real change; the protected constructor sets the backing field
		/// to true directly, so no event fires at construction.
		/// </summary>
		public bool ShowChildFeatures { get { return _showChildFeatures; } set { if (_showChildFeatures != value) { _showChildFeatures = value; this.OnShowChildFeaturesChanged(); } } }
		public event EventHandler ShowChildFeaturesChanged;
		protected virtual void OnShowChildFeaturesChanged()
		{
			if (ShowChildFeaturesChanged != null) { ShowChildFeaturesChanged(this, EventArgs.Empty); }
		}

		/// <summary>
		/// The index spreads through the whole tree because each child's setter repeats this loop:
		/// setting 3 on a root sets 3 on each child, and each child sets 3 on its own children.
		/// Setting the value it already has returns early, so nothing below is visited.
		/// </summary>
		public int IndexInResults
		{
			get { return _indexInResults; }
			set
			{
				if (_indexInResults != value)
				{
					_indexInResults = value;
					this.OnIndexInResultsChanged();
					foreach (var child in ChildFeatures)
					{
						if (child.Value != null)
						{
							child.Value.IndexInResults = _indexInResults;
						}
					}
				}
			}
		}
		public event EventHandler IndexInResultsChanged;

		/// <summary>
		/// A new Guid is made in both public-facing constructors; a feature built for loading gets
		/// it from the XML, or Guid.Empty if the attribute is absent.
		/// </summary>
		public Guid Guid { get; protected set; }
		/// <summary>
		/// Assigned by the containing feature's OnChildFeaturesChanged each time its child set
		/// changes.
		/// </summary>
		public IMeasuredFeature Parent { get; internal set; }

		#endregion

		#region IMeasuredFeature

		/// <summary>
		/// The logical name, shared by features whose creators sit under the same MultiMethodItem,
		/// is also the key under which Initailize stores loaded children.
		/// </summary>
		public string Name { get { return LogicalCreatorName; } }

		IReadableDictionary<IMeasuredFeature> IMeasuredFeature.ChildFeatures
		{
			get { return ChildFeatures; }
		}

		protected internal NotifyDictionary<IMeasuredFeature> ChildFeatures { get; private set; }

		IReadableDictionary<ValueBase> IMeasuredFeature.Values
		{
			get { return Values; }
		}

		protected internal NotifyDictionary<ValueBase> Values { get; private set; }

		/// <summary>
		/// The first entry the dictionary enumerates, or null when there are no values.
		/// </summary>
		public ValueBase Value
		{
			get
			{
				return Values.Values.FirstOrDefault();
			}
		}

		/// <summary>
		/// Returns 0 both when there is no value and when the first value is not a FloatValue, so
		/// callers cannot tell either case from a real zero.
		/// </summary>
		public float FloatValue
		{
			get
			{
				FloatValue fv = Value as FloatValue;
				if (fv == null) return 0;
				return fv.Value;
			}
		}
		#endregion

		#region ISerializableData
		string ISerializableData.TypeName { get { return TypeName; } }
		private static readonly string _typeName = "Measure.MeasuredFeature";
		/// <summary>
		/// Virtual so that a subclass writes its own name into the "TypeName" attribute of
		/// Serialize.
		/// </summary>
		protected virtual string TypeName { get { return _typeName; } }
		#endregion

		#region Constructors
		/// <summary>
		/// Create a measured feature
		/// </summary>
		/// <param name="creator"></param>
		public MeasuredFeature(IMeasureItem creator)
			: this()
		{
			if (creator == null)
			{
				// The error is logged before the exception is thrown, so the failure also appears
				// in the log.
				Logger.WriteLineError("Creator of MeasuredFeature is null reference!");
				throw new ArgumentNullException("Creator", "Creator of MeasuredFeature is null reference!");
			}
			this.Guid = Guid.NewGuid();
			this.Creator = creator;
			// When the creator sits under a MultiMethodItem, the logical name comes from that parent, so
			// features from different methods share one logical name; the creator name and description
			// still come from the direct creator.
			var mmitem = creator.Parent as MultiMethodItem;
			var actualCreator = mmitem ?? creator;
			this.CreatorName = creator.Name;
			this.LogicalCreatorName = actualCreator.Name;
			this.CreatorDescription = creator.Description;
		}

		/// <summary>
		/// Builds a feature with no creator: Creator stays null and both names equal id, so
		/// Serialize writes no LogicalCreator attribute for it.
		/// </summary>
		internal MeasuredFeature(string id, string description)
			: this()
		{
			this.Guid = Guid.NewGuid();
			this.CreatorName = id;
			this.LogicalCreatorName = id;
			this.CreatorDescription = description;
		}
		/// <summary>
		/// Clears Creator on this feature and, recursively, on every child that is a
		/// MeasuredFeature; a child of another type stops the descent, and its own children keep
		/// their creators.
		/// </summary>
		internal void DetachCreator()
		{
			this.Creator = null;
			foreach (var child in this.ChildFeatures)
			{
				var item = child.Value as MeasuredFeature;
				if (item != null)
				{
					item.DetachCreator();
				}
			}
		}
		/// <summary>
		/// Every constructor runs this first, so the two dictionaries always exist and are wired to
		/// the forwarding handlers. Used alone, as ToObject does, it leaves Guid empty and names
		/// null until Initailize fills them.
		/// </summary>
		protected MeasuredFeature()
		{
			_showChildFeatures = true;
			Values = new NotifyDictionary<ValueBase>(this.OnValuesChanged);
			ChildFeatures = new NotifyDictionary<IMeasuredFeature>(this.OnChildFeaturesChanged);
		}

		#endregion

		protected virtual void OnIndexInResultsChanged()
		{
			if (IndexInResultsChanged != null) { IndexInResultsChanged(this, EventArgs.Empty); }
		}

		#region ISerializableData
		/// <summary>
		/// Returns null for any object that is not a MeasuredFeature.
		/// </summary>
		public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
		{
			var mfeature = obj as MeasuredFeature;
			if (mfeature != null)
			{
				return mfeature.Serialize(xmlDocument);
			}
			return null;
		}
		/// <summary>
		/// The context argument is not passed on, and the rebuilt feature has no Creator.
		/// </summary>
		public static ISerializableData ToObject(object context, XmlElement xmlElement)
		{
			if (xmlElement != null)
			{
				var result = new MeasuredFeature();
				result.Initailize(xmlElement, null);
				return result;
			}
			return null;
		}

		/// <summary>
		/// Writes the Version2 attribute names that Initailize reads. LogicalCreator is written
		/// only when it differs from Creator, because on load it falls back to CreatorName. Null
		/// entries and null serialize results are skipped, and an empty set writes no Values or
		/// ChildFeatures element at all.
		/// </summary>
		public virtual XmlElement Serialize(XmlDocument xmlDoc)
		{
			XmlElement ele = xmlDoc.CreateElement("MeasuredFeature");
			ele.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName", this.TypeName));
			ele.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Creator", this.CreatorName));
			ele.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Guid", this.Guid));
			ele.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ShowChildFeatures", this.ShowChildFeatures));
			//logical creator
			if (!String.Equals(CreatorName, LogicalCreatorName))
			{
				ele.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "LogicalCreator", this.LogicalCreatorName));
			}

			#region Values
			if (Values.Count > 0)
			{
				XmlElement valuesEle = xmlDoc.CreateElement("Values");
				foreach (ValueBase vItem in Values.Values)
				{
					if (vItem != null)
					{
						XmlElement results = SerializeHelper.Serialize(vItem, xmlDoc);
						if (results != null)
						{
							valuesEle.AppendChild(results);
						}
					}
				}
				ele.AppendChild(valuesEle);
			}
			#endregion

			#region ChildMeasuredFeatures
			if (ChildFeatures.Count > 0)
			{
				XmlElement subCurvesEle = xmlDoc.CreateElement("ChildFeatures");

				foreach (IMeasuredFeature feature in ChildFeatures.Values)
				{
					if (feature != null)
					{
						XmlElement results = SerializeHelper.Serialize(feature, xmlDoc);
						if (results != null)
						{
							subCurvesEle.AppendChild(results);
						}
					}
				}
				ele.AppendChild(subCurvesEle);
			}
			#endregion
			return ele;
		}

		public virtual void Initailize(XmlElement xmlElement, object context)
		{
			//Handle version update
			var versionStr = SerializeHelper.ParseAttributeValue(xmlElement.OwnerDocument.DocumentElement.Attributes[SerializeHelper.VersionKey], String.Empty);
			// The version is read from the root element of the owning document, not from this
			// element. With no attribute it counts as Version1. An unparsable version logs and
			// returns before anything is read, which leaves the feature empty.
			Version version;
			if (String.IsNullOrEmpty(versionStr))
			{
				version = SerializeHelper.Version1;
			}
			else if (!Version.TryParse(versionStr, out version))
			{
				Logger.WriteLineError("Can't parse version :{0}", versionStr);
				return;
			}
			if (version == SerializeHelper.Version1)
			{
				// Version1 documents use the "Name" and "LogicalRefItemName" attributes. There is
				// no fallback here, so LogicalCreatorName stays null when the second attribute is
				// missing. A version that is neither 1 nor 2 skips both branches, but values and
				// children are still read.
				CreatorName = SerializeHelper.ParseAttributeValue(xmlElement, "Name", (string)null);
				Guid = SerializeHelper.ParseAttributeValue(xmlElement, "Guid", new Guid());
				LogicalCreatorName = SerializeHelper.ParseAttributeValue(xmlElement, "LogicalRefItemName", (string)null);
			}
			else if (version == SerializeHelper.Version2)
			{
				CreatorName = SerializeHelper.ParseAttributeValue(xmlElement, "Creator", (string)null);
				Guid = SerializeHelper.ParseAttributeValue(xmlElement, "Guid", new Guid());
				LogicalCreatorName = SerializeHelper.ParseAttributeValue(xmlElement, "LogicalCreator", CreatorName);
			}
			// Marks the feature as loaded rather than measured; ScanNode skips replayed features,
			// and their whole subtree, when it refreshes growth percentiles.
			this.IsReplayed = true;
			ShowChildFeatures = SerializeHelper.ParseAttributeValue(xmlElement, "ShowChildFeatures", true);

			#region Values
			var valuesEle = xmlElement.SelectSingleNode("Values");
			if (valuesEle != null)
			{
				foreach (XmlElement item in valuesEle.ChildNodes)
				{
					var value = (SerializeHelper.DeSerialize(this, item)) as ValueBase;
					if (value != null)
					{
						Values.Add(value);
					}
				}
			}
			#endregion

			#region Child MeasureFeatures
			XmlNode subCurvesEle = xmlElement.SelectSingleNode("ChildFeatures");
			if (subCurvesEle != null)
			{
				foreach (XmlElement item in subCurvesEle.ChildNodes)
				{
					var result = SerializeHelper.DeSerialize(this, item) as IMeasuredFeature;
					if (result != null)
					{
						// Children are keyed by Name, the logical creator name, so two loaded
						// children with the same name leave only the last one.
						ChildFeatures[result.Name] = result;
					}
				}
			}
			#endregion
		}
		#endregion

		#region Events Handling
		private void OnValuesChanged(object sender, DictionaryChangedArgs<string, ValueBase> e)
		{
			//forward
			if (ValuesChanged != null) { this.ValuesChanged(this, e); }
		}

		/// <summary>
		/// Each change to the child set reassigns the index and Parent of every current child, not
		/// only the one that changed.
		/// </summary>
		private void OnChildFeaturesChanged(object sender, DictionaryChangedArgs<string, IMeasuredFeature> e)
		{
			foreach (var child in ChildFeatures)
			{
				if (child.Value != null)
				{
					child.Value.IndexInResults = _indexInResults;
					(child.Value as MeasuredFeature).Parent = this;
				}
			}

			if (ChildFeaturesChanged != null) { this.ChildFeaturesChanged(this, e); }
		}
		#endregion

		#region Value Update

		/// <summary>
		/// Update the value in the logical item
		/// </summary>
		/// <param name="outputItem"></param>
		/// <param name="value"></param>
		/// <param name="unit">The value unit as it is in code if the target unit is not null.</param>
		internal void UpdateValue(OutputItem outputItem, float value, Unit unit, bool worksheetAffinity = true)
		{
			// Looks up the output name. A missing entry, or one that is not a FloatValue, is
			// replaced by a new FloatValue stored under that name; otherwise the existing object
			// is updated in place. WorksheetAffinity is set only when a new value is created, and
			// updates leave it unchanged.
			ValueBase existedValue;
			FloatValue itemValue = null;
			if (Values.TryGetValue(outputItem.Name, out existedValue))
			{
				itemValue = existedValue as FloatValue;
			}
			var targetUnit = outputItem.Unit;
			if (itemValue == null)
			{
				itemValue = new FloatValue(outputItem.Name)
				{
					Description = outputItem.Description,
					AdditinalDescription = outputItem.AdditionalDescription,
					BriefDescription = outputItem.BriefDescription,
					Value = value,
					Unit = unit,
					TargetUnit = targetUnit,
					WorksheetAffinity = worksheetAffinity
				};
				Values[outputItem.Name] = itemValue;
			}
			else
			{
				// All the property sets run inside the scope that LockOnUpdate returns, and that
				// scope is disposed after the last one.
				using (itemValue.LockOnUpdate())
				{
					itemValue.Description = outputItem.Description;
					itemValue.AdditinalDescription = outputItem.AdditionalDescription;
					itemValue.BriefDescription = outputItem.BriefDescription;
					itemValue.Value = value;
					itemValue.Unit = unit;
					itemValue.TargetUnit = targetUnit;
				}
			}
		}

		/// <summary>
		/// Update value in measured feature by Output Id/Description/Float value/Unit
		/// </summary>
		/// <param name="outputId"></param>
		/// <param name="description"></param>
		/// <param name="value"></param>
		/// <param name="unit"></param>
		/// <param name="targetUnit"></param>
		internal void UpdateValue(string outputId, string description, float value, Unit unit, Unit? targetUnit = null)
		{
			// Works like the OutputItem overload, but the additional and brief descriptions are
			// always set to empty. TargetUnit is taken from the argument, so the default null
			// clears a target unit set earlier.
			ValueBase existedValue;
			FloatValue itemValue = null;
			if (Values.TryGetValue(outputId, out existedValue))
			{
				itemValue = existedValue as FloatValue;
			}
			if (itemValue == null)
			{
				itemValue = new FloatValue(outputId)
				{
					Description = description,
					AdditinalDescription = String.Empty,
					BriefDescription = String.Empty,
					Value = value,
					Unit = unit,
					TargetUnit = targetUnit
				};
				Values[outputId] = itemValue;
			}
			else
			{
				using (itemValue.LockOnUpdate())
				{
					itemValue.Description = description;
					itemValue.AdditinalDescription = String.Empty;
					itemValue.BriefDescription = String.Empty;
					itemValue.Value = value;
					itemValue.Unit = unit;
					itemValue.TargetUnit = targetUnit;
				}
			}
		}

		/// <summary>
		/// Update the value in the logical item
		/// </summary>
		/// <param name="outputItem"></param>
		/// <param name="value"></param>
		internal void UpdateValue(OutputItem outputItem, string value)
		{
			// Same lookup as the float overload: an existing StringValue is updated in place, and
			// anything else under the key is replaced by a new StringValue.
			ValueBase existedValue;
			StringValue itemValue = null;
			if (Values.TryGetValue(outputItem.Name, out existedValue))
			{
				itemValue = existedValue as StringValue;
			}
			if (itemValue == null)
			{
				itemValue = new StringValue(outputItem.Name)
				{
					Description = outputItem.Description,
					AdditinalDescription = outputItem.AdditionalDescription,
					BriefDescription = outputItem.BriefDescription,
					Value = value
				};
				Values[outputItem.Name] = itemValue;
			}
			else
			{
				using (itemValue.LockOnUpdate())
				{
					itemValue.Description = outputItem.Description;
					itemValue.AdditinalDescription = outputItem.AdditionalDescription;
					itemValue.BriefDescription = outputItem.BriefDescription;
					itemValue.Value = value;
				}
			}
		}

		internal void UpdateValue(string outputId, string description, string value)
		{
			// Works like the overload above, with the key and description given directly and the
			// additional and brief descriptions set to empty.
			ValueBase existedValue;
			StringValue itemValue = null;
			if (Values.TryGetValue(outputId, out existedValue))
			{
				itemValue = existedValue as StringValue;
			}
			if (itemValue == null)
			{
				itemValue = new StringValue(outputId)
				{
					Description = description,
					AdditinalDescription = String.Empty,
					BriefDescription = String.Empty,
					Value = value
				};
				Values[outputId] = itemValue;
			}
			else
			{
				using (itemValue.LockOnUpdate())
				{
					itemValue.Description = description;
					itemValue.AdditinalDescription = String.Empty;
					itemValue.BriefDescription = String.Empty;
					itemValue.Value = value;
				}
			}
		}

		internal void UpdateValue(string id, ValueBase value)
		{
			// Stores the given object under id, replacing whatever was there, whatever its type.
			Values[id] = value;
		}

		internal void UpdateValues(IEnumerable<ValueBase> values)
		{
			// Clearing first means the result holds exactly the given values; the collection is
			// not merged with the old one.
			Values.Clear();
			foreach (ValueBase itemValue in values)
			{
				Values.Add(itemValue);
			}
		}
		#endregion

		#region DetachGeometry
		public void DetachGeometry()
		{
			// Public entry point to the virtual hook; the base hook forwards the call to every
			// non-null child.
			this.OnDetachGeometry();
		}

		protected virtual void OnDetachGeometry()
		{
			foreach (var kvp in this.ChildFeatures)
			{
				if (kvp.Value != null) { kvp.Value.DetachGeometry(); }
			}
		}
		#endregion

		/// <summary>
		/// Set by Initailize; read by ScanNode to skip percentile updates.
		/// </summary>
		public bool IsReplayed { get; set; }

		/// <summary>
		/// Set by ScanNode.AddMeasuredFeature only when the folder accepts the feature.
		/// </summary>
		internal int FetusIndex { get; set; }

		/// <summary>
		/// Subclasses may override this; the base feature always reports itself valid.
		/// </summary>
		protected internal virtual bool IsValid
		{
			get { return true; }
		}
	}
	#endregion

}
