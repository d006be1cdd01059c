using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Alsaren.Models.Base.ProbeAndApplications
{
    /// <summary>Application category data mapping to Applications.xml</summary>
    public class ApplicationCategoryInfo
    {
        /// <summary>Gets /sets the id of application category.</summary>
        [XmlAttribute("id")]
        public string Id { get; set; }

        /// <summary>Gets/sets the name of application category.</summary>
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>Gets/sets the id of default set of category.</summary>
        [XmlAttribute("default")]
        public string DefaultApp { get; set; }

        /// <summary>Gets/sets the applications in application category.</summary>
        [XmlArray("Applications")]
        [XmlArrayItem("App", typeof(ApplicationInfo))]
        public List<ApplicationInfo> Applications { get; set; }

        /// <summary>Gets/sets whether is a user-defined category.</summary>
        [XmlAttribute("userDefine")]
        [DefaultValue(false)]
        public bool IsUserDefined { get; set; }

        /// <summary>
        /// Gets/sets whether is particular.
        /// </summary>
        [XmlAttribute("particular")]
        [DefaultValue(false)]
        public bool Particular { get; set; }

        /// <summary>
        /// A new instance is returned on every access, so comparing by reference against Unknown is
        /// never true; compare by Id or Name instead.
        /// </summary>
        public static ApplicationCategoryInfo Unknown
        {
            get { return new ApplicationCategoryInfo { Name = "Unknown", Id = "Unknown" }; }
        }

        /// <summary>
        /// Clones an application category instance.
        /// </summary>
        /// <returns>The cloned instance.</returns>
        public ApplicationCategoryInfo Clone()
        {
            // DefaultApp is not copied, so a clone has no default application.
            var info = new ApplicationCategoryInfo
            {
                Id = Id,
                Name = Name,
                IsUserDefined = IsUserDefined,
                Particular = Particular,
                Applications = new List<ApplicationInfo>()
            };

            // Throws when Applications is null, for example a category created with no
            // Applications element or through Unknown.
            foreach (var app in Applications)
            {
                var appInfo = new ApplicationInfo
                {
                    Id = app.Id,
                    Name = app.Name,
                    IsUserDefined = app.IsUserDefined,
                    IsReserved = app.IsReserved,
                    OriginalId = app.OriginalId,
                    CategoryName = app.CategoryName,
                    ProbeName = app.ProbeName,
                    IsPreferred = app.IsPreferred,
                    IsHidden = app.IsHidden,
                    IsRenamed = app.IsRenamed
                };

                info.Applications.Add(appInfo);
            }

            return info;
        }

        public override string ToString()
        {
            // The hash code is the default reference hash, so it identifies the instance in log
            // output rather than its content.
            return string.Format("CatName:{0} CatId:{1} HashCode:{2}", Name, Id, GetHashCode());
        }
    }
}
