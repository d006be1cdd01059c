/*
 * ApiInfo builds a tree that mirrors an IApiInfoSource hierarchy: Update pulls each value from the
 * source, creates one child ApiInfo per child source, gives it a backslash-joined parent path and
 * recurses into it. Tranverse flattens the finished tree, and Execute passes a value back to the
 * source on the main dispatcher. Binary serialization goes through GetObjectData and the protected
 * constructor, while XML serialization skips ValuesMap and carries ValuesMapString instead.
 * Instances made without a source cannot be updated or executed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Alsaren.Infrastructure;
using System.Runtime.Serialization;

namespace Alsaren.RemoteMaintaince
{
    [Serializable]
    public class ApiInfo : ISerializable {
        /// <summary>
        /// Set only by the source constructor, so it stays null for parameterless and deserialized
        /// instances, and it is never serialized.
        /// </summary>
        private readonly IApiInfoSource _source;
        public bool CanExecute { get; set; }
        public List<ApiInfo> Children { get; set; }
        public string Description { get; set; }
        public string DisplayValue { get; set; }
        public string ParentDescription { get; set; }
        [XmlIgnore]
        public Dictionary<string, object> ValuesMap { get; set; }
        /// <summary>
        /// XmlSerialize can not deserialize the Dictionary<string, object>, so change ValuesMap to ValuesMapString
        /// </summary>
        public string ValuesMapString { get; set; }

        //
        // Summary:
        //     Get ApiInfo Dictionary<string, object> and return a string type.
        //
        // Returns:
        //     Return a Dictionary<string, object> -which is string type to anaother one .
        private string ChangeValuesMapToString()
        {
            string returnMap = string.Empty;
            if (null == ValuesMap)
            {
                return returnMap;
            }
            // Builds "key:value;" pairs, so {"a":1,"b":true} becomes "a:1;b:True;" before the last
            // separator is trimmed to give "a:1;b:True".
            string tempMapString = string.Empty;
            foreach (KeyValuePair<string, object> current in ValuesMap)
            {
                tempMapString = tempMapString + current.Key + ":" + current.Value + ";";
            }
            // An empty map leaves the string empty, so there is no trailing separator to trim.
            if (tempMapString.Length > 0)
            {
                returnMap = tempMapString.Substring(0, tempMapString.Length - 1);
            }
            return returnMap;
        }

        public ApiInfo(IApiInfoSource source)
        {
            this._source = source;
        }

        public ApiInfo() { }

        /// <summary>
        /// Pre-order depth-first: each child comes right before its own descendants, and the node
        /// it is called on is not included.
        /// </summary>
        public List<ApiInfo> Tranverse()
        {
            List<ApiInfo> list = new List<ApiInfo>();
            if (Children == null)
            {
                return list;
            }
            foreach (ApiInfo current in Children)
            {
                list.Add(current);
                list.AddRange(current.Tranverse());
            }
            return list;
        }

        public void Execute(object value)
        {
            // The check uses ContainsValue, so the argument must equal one of the map's values,
            // not one of its keys.
            if (_source == null || ValuesMap == null || !ValuesMap.ContainsValue(value))
            {
                Logger.WriteLineError("API Execute arg error, Description={0}, value={1}", Description, value);
                return;
            }
            ServiceManager.MainDispatcher.Invoke(new Action(() =>
            {
                _source.ExecuteApiInfo(value);
            }));
        }

        public string GetPath()
        {
            // With ParentDescription "Root\Net" and Description "Ip", the path is "Root\Net\Ip".
            if (!string.IsNullOrEmpty(ParentDescription))
            {
                return ParentDescription + "\\" + Description;
            }
            return Description;
        }

        public void SetParent(string parentDescription)
        {
            ParentDescription = parentDescription;
        }

        public void Update()
        {
            // Needs a non-null _source, so an instance built without a source throws here.
            CanExecute = _source.GetApiInfoCanExecute();
            Description = _source.GetApiInfoDescription();
            DisplayValue = _source.GetApiInfoDisplayValue();
            ValuesMap = _source.GetApiInfoValuesMap();
            ValuesMapString = ChangeValuesMapToString();
            List<IApiInfoSource> childrenApiInfoSources = _source.GetChildrenApiInfoSources();
            // When the source reports no children, the Children list from the previous update is
            // kept as it is.
            if (childrenApiInfoSources == null)
            {
                return;
            }
            Children = (from x in childrenApiInfoSources
                        select new ApiInfo(x)).ToList<ApiInfo>();
            foreach (ApiInfo current in Children)
            {
                // For a root "Root" with no parent, each child gets "Root" and each grandchild
                // gets "Root\Child". SetParent must run before current.Update, because the child
                // uses its own parent path to build its children's paths.
                if (string.IsNullOrEmpty(ParentDescription))
                {
                    current.SetParent(Description);
                }
                else
                {
                    current.SetParent(ParentDescription + "\\" + Description);
                }
                current.Update();
            }
        }

        public override string ToString()
        {
            return Description;
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("CanExecute", CanExecute);
            // Children are serialized recursively, but ValuesMapString and _source are not
            // written.
            info.AddValue("Children", Children);
            info.AddValue("Description", Description);
            info.AddValue("DisplayValue", DisplayValue);
            info.AddValue("ParentDescription", ParentDescription);
            info.AddValue("ValuesMap", ValuesMap);
        }
        /// <summary>
        /// ValuesMapString is not restored here, so it stays null until Update runs again.
        /// </summary>
        protected ApiInfo(SerializationInfo info, StreamingContext context)
        {
            CanExecute = info.GetBoolean("CanExecute");
            Children = (List<ApiInfo>)info.GetValue("Children", typeof(List<ApiInfo>));
            Description = info.GetString("Description");
            DisplayValue = info.GetString("DisplayValue");
            ParentDescription = (string)info.GetValue("ParentDescription", typeof(string));
            ValuesMap = (Dictionary<string, object>)info.GetValue("ValuesMap", typeof(Dictionary<string, object>));
        }
    }
}
