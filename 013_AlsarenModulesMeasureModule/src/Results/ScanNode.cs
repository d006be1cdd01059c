/*
 * Forms the root of a results tree for one exam and application. It holds FetusNode children keyed
 * by fetus index, and each fetus holds FolderNodes keyed by application, mode and folder, each
 * holding measured features. AddMeasuredFeature creates any missing fetus and folder nodes on the
 * way down, and RemoveFeature prunes folder and fetus nodes left empty on the way up. Growth
 * percentiles are recomputed across the tree when the node becomes active or the exam's
 * gestational age changes. Serialize writes the version, the application attributes and the fetus
 * nodes, and ToObject rebuilds the node from a ScanNodeContext.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Models.Base.Persistence;

namespace Alsaren.Modules.MeasureModule.Results
{
	public class ScanNode : ResultsNode<FetusNode>, IScanNode
	{
		#region Fields

		/// <summary>
		/// A copy made in the constructor, so later changes to the caller's ApplicationInfo object
		/// do not change this node's identity or its serialized attributes.
		/// </summary>
		private readonly ApplicationInfo _application;
		public EventHandler ShowFetalCompare;
		#endregion Fields

		#region ISerializableData

		private static readonly string TypeName = "Measure.ScanNode";

		string ISerializableData.TypeName
		{
			get { return TypeName; }
		}

		#endregion ISerializableData

		#region RO/RW Properties

		/// <summary>
		/// Held by reference, so GestationalAge and ExamDate always reflect the exam's current
		/// state.
		/// </summary>
		private readonly ExamInfo _exam;

		/// <summary>
		/// True when the node holds no fetus nodes.
		/// </summary>
		public bool IsEmpty { get { return this.Count <= 0; } }

		public Int32? GestationalAge { get { return this._exam.OBInfo.GestationalAge; } }

		public DateTime ExamDate { get { return this._exam.ExamDate; } }

		public string ApplicationName { get { return this._application.Name; } }

		public string CategoryName { get { return this._application.CategoryName; } }

		private bool _isActive;

		bool IScanNode.IsActive
		{
			get { return this._isActive; }
			set
			{
				// Only a real change runs OnIsActiveChanged, so setting the same value twice does
				// not recompute percentiles again.
				if (this._isActive != value)
				{
					this._isActive = value;
					this.OnIsActiveChanged();
				}
			}
		}
		#endregion RO/RW Properties

		#region Constructors

		/// <summary>
		/// Internal constructor for scan module to call
		/// </summary>
		/// <param name="exam"></param>
		/// <param name="application"></param>
		internal ScanNode(ExamInfo exam, ApplicationInfo application)
			: this(ScanNodeContext.GenerateScanNodeId(exam, application), exam, application)
		{
		}

		/// <summary>
		/// The name is the node id that the base class is given; the internal constructor derives
		/// it from the exam and the application.
		/// </summary>
		private ScanNode(string name, ExamInfo exam, ApplicationInfo application)
			: base(name, null)
		{
			this._exam = exam;
			//need to keep the info without reference
			this._application = new ApplicationInfo()
			{
				Id = application.Id,
				OriginalId = application.OriginalId,
				Name = application.Name,
				CategoryName = application.CategoryName,
				IsUserDefined = application.IsUserDefined
			};
		}

		#endregion Constructors

		#region Public Methods
		/// <summary>
		/// Walks scan, fetus, folder and feature levels and clears each MeasuredFeature's creator,
		/// which DetachCreator then repeats down through that feature's children.
		/// </summary>
		public void DetachMeasureItem()
		{
			foreach (var fetusNode in this.ChildNodes)
			{
				foreach (var folderNode in fetusNode)
				{
					foreach (var feature in folderNode)
					{
						//make sure all the measured features will not to trigger Measure item's event
						var measuredFeature = feature as MeasuredFeature;
						if (measuredFeature != null)
						{
							measuredFeature.DetachCreator();
						}
					}
				}
			}

		}

		void IScanNode.OnExamInfoPropertyChanged(string propertyName)
		{
			// Only a gestational age change reacts here: the exam's worksheet XML is invalidated
			// first, then percentiles are recomputed with the new age.
			if (propertyName == "GestationalAge")
			{
				this._exam.InvalidateWorksheetXml();
				this.UpdateUpdateGrowthPercentile();
			}
		}

		private void UpdateUpdateGrowthPercentile()
		{
			// An unknown gestational age is passed on as -1.
			int gaInDays = this.GestationalAge ?? -1;
			ScanNode.UpdateGrowthPercentile(this.ChildNodes, gaInDays);
		}

		internal static void UpdateGrowthPercentile(IEnumerable<FetusNode> fetusNodes, int gaInDays)
		{
			foreach (var fetusNode in fetusNodes)
			{
				foreach (var folderNode in fetusNode)
				{
					foreach (var feature in folderNode)
					{
						UpdatePercentileValue(feature, gaInDays);
					}
				}
			}
		}

		private static void UpdatePercentileValue(IMeasuredFeature feature, int gaInDays)
		{
			var mfeature = feature as MeasuredFeature;
			// A replayed feature, or one that is not a MeasuredFeature, is skipped together with
			// its whole subtree, because the recursion into children happens only inside this
			// check.
			if (mfeature != null && !mfeature.IsReplayed)
			{
				foreach (var valueKvp in feature.Values)
				{
					var floatValue = valueKvp.Value as FloatValue;
					if (floatValue != null)
					{
						floatValue.UpdateFetalGrowthIndex(gaInDays);
					}
				}
				foreach (var childItemKvp in feature.ChildFeatures)
				{
					UpdatePercentileValue(childItemKvp.Value, gaInDays);
				}
			}
		}
		#endregion

		#region ISerializableData

		public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDoc)
		{
			var node = obj as ScanNode;
			if (node != null)
			{
				return node.Serialize(xmlDoc);
			}
			return null;
		}

		public XmlElement Serialize(XmlDocument xmlDoc)
		{
			XmlElement xe = xmlDoc.CreateElement("ScanNode");
			// The format version is stored on this element. MeasuredFeature.Initailize reads it
			// from the document root, so it is found when this element is that root.
			xe.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, SerializeHelper.VersionKey, SerializeHelper.CurrentVersion.ToString(4)));
			xe.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName", TypeName));
			xe.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ApplicationOriginalId", this._application.OriginalId));
			xe.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ApplicationId", this._application.Id));
			xe.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ApplicationName", this._application.Name));
			xe.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ApplicationCategoryName", this._application.CategoryName));
			xe.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "IsUserDefined", this._application.IsUserDefined));
			// The Children element is always written, even when it is empty, and Initailize reads
			// whatever it contains.
			XmlElement childsEle = xmlDoc.CreateElement("Children");
			foreach (FetusNode fetusNode in this.ChildNodes)
			{
				if (fetusNode != null)
				{
					XmlElement examNodeEle = fetusNode.Serialize(xmlDoc);
					if (examNodeEle != null)
					{
						childsEle.AppendChild(examNodeEle);
					}
				}
			}
			xe.AppendChild(childsEle);
			return xe;
		}

		public static ISerializableData ToObject(object context, XmlElement xmlElement)
		{
			ScanNodeContext ctx = context as ScanNodeContext;
			XmlElement ele = xmlElement;
			// Without a context carrying an ExamInfo, or without an element, nothing is built. Any
			// exception thrown while building is logged, and null is returned.
			if (ctx != null && ctx.ExamInfo != null && ele != null)
			{
				try
				{
					if (ctx.ScanInfo != null)
					{
						//use exiting app insteand of deserialize new one
						var itemKey = ScanNodeContext.GenerateScanNodeId(ctx.ExamInfo, ctx.ScanInfo);
						ScanNode node = new ScanNode(itemKey, ctx.ExamInfo, ctx.ScanInfo.ApplicationInfo);
						node.Initailize(xmlElement, null);
						return node;
					}
					else
					{
						// Otherwise the application is rebuilt from the stored attributes: a
						// missing string attribute becomes null and a missing IsUserDefined
						// becomes false.
						var appOriginalId = SerializeHelper.ParseAttributeValue(xmlElement, "ApplicationOriginalId", (string)null);
						var appName = SerializeHelper.ParseAttributeValue(xmlElement, "ApplicationName", (string)null);
						var appId = SerializeHelper.ParseAttributeValue(xmlElement, "ApplicationId", (string)null);
						var appCategory = SerializeHelper.ParseAttributeValue(xmlElement, "ApplicationCategoryName", (string)null);
						var isUserDefined = SerializeHelper.ParseAttributeValue(xmlElement, "IsUserDefined", false);
						ApplicationInfo app = new ApplicationInfo()
						{
							Id = appId,
							OriginalId = appOriginalId,
							Name = appName,
							CategoryName = appCategory,
							IsUserDefined = isUserDefined
						};
						ScanNode node = new ScanNode(ctx.ExamInfo, app);
						node.Initailize(xmlElement, null);
						return node;
					}
				}
				catch (Exception ex)
				{
					Logger.WriteLineError("Failed DeSerialize ScanNode!ex:{0}", ex);
				}
			}
			return null;
		}

		public void Initailize(XmlElement xmlElement, object context)
		{
			//always add the children into the list
			XmlNode childsEle = xmlElement.SelectSingleNode("Children");
			if (childsEle != null)
			{
				foreach (XmlElement ele in childsEle.ChildNodes)
				{
					// Each child is deserialized with this node as its context; an element that
					// does not yield a FetusNode is dropped.
					var fetus = SerializeHelper.DeSerialize(this, ele) as FetusNode;
					if (fetus != null)
					{
						this.ChildNodes.Add(fetus);
					}
				}
			}
		}
		#endregion ISerializable

		#region Private Members

		public void AddMeasuredFeature(int fetusIndex, string applicationId, string applicationName, string modeName, string folderName, MeasuredFeature feature)
		{
			// The invariant culture keeps the key format the same as the one RemoveFeature looks
			// up, for example "2" for fetus index 2.
			string fetusKey = fetusIndex.ToString(CultureInfo.InvariantCulture);
			// Both levels are created and added while collection-change locks are held on this
			// node and on the fetus node.
			using (this.LockOnCollectionChanged())
			{
				var fetusNode = this.TryGetItem(fetusKey);
				if (fetusNode == null)
				{
					fetusNode = new FetusNode(fetusIndex, this, null);
					this.Add(fetusNode);
				}
				using (fetusNode.LockOnCollectionChanged())
				{
					// RemoveFeature receives a folder key from its caller, so that key must be
					// built the same way FormateName builds it here.
					string folderNodeKey = FolderNode.FormateName(applicationId, modeName, folderName);
					var folderNode = fetusNode.TryGetItem(folderNodeKey);
					if (folderNode == null)
					{
						folderNode = new FolderNode(applicationId, applicationName, modeName, folderName, null, true);
						fetusNode.Add(folderNode);
					}
					// The feature records its fetus index only when the folder accepts it.
					if (folderNode.Add(feature))
					{
						feature.FetusIndex = fetusIndex;
					}
				}
			}
		}

		internal void RemoveFeature(int fetusIndex, string folderNodeKey, MeasuredFeature feature)
		{
			// Removal stops quietly if the fetus or the folder is missing. After a successful
			// removal, an empty folder is removed, and then an empty fetus node is removed as
			// well.
			if (feature != null)
			{
				string fetusKey = fetusIndex.ToString(CultureInfo.InvariantCulture);
				var fetusNode = this.TryGetItem(fetusKey);
				if (fetusNode == null)
				{
					return;
				}
				var folderNode = fetusNode.TryGetItem(folderNodeKey);
				if (folderNode == null)
				{
					return;
				}
				if (folderNode.Remove(feature))
				{
					if (folderNode.Count == 0)
					{
						fetusNode.Remove(folderNode);
						if (fetusNode.Count == 0)
						{
							this.Remove(fetusNode);
						}
					}
				}
			}
		}

		private void OnIsActiveChanged()
		{
			// Activation recomputes every percentile with the current gestational age;
			// deactivation calls DeActivate on each fetus node.
			if (this._isActive)
			{
				this.UpdateUpdateGrowthPercentile();
			}
			else
			{
				foreach (var fetus in this.ChildNodes)
				{
					fetus.DeActivate();
				}
			}
		}
		#endregion Private Members
	}
}
