/*
 * Describes a probe type read through XmlSerializer and resolves which application it runs. The
 * application comes from PreferredApplication when set, else from Application, and is looked up
 * once per id through the provider, then cached in ApplicationInfos. UpdateCategories refreshes
 * the category lists and moves PreferredApplication to the first application flagged as preferred,
 * which raises PreferredApplicationChanged unless an event breaker from CreateEventBreaker is
 * still open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Alsaren.Models.Base.ProbeAndApplications {
    public class ProbeTypeInfo {

        private int _eventBreakerLevel;
        private string _preferredApplication;
        private readonly IApplicationInfoProvider _provider;

        [XmlAttribute("application")]
        public string Application { get; set; }
        [XmlText]
        public string ApplicationCategories { get; set; }
        [XmlIgnore]
        public string ApplicationCategoryName { get; set; }
        [XmlIgnore]
        public ApplicationInfo ApplicationInfo {
            get
            {
                ApplicationInfo appInfo = null;
                var applicationId = !String.IsNullOrEmpty(this.PreferredApplication) ? this.PreferredApplication : this.Application;
                // ApplicationInfos must be assigned before the first read, since the constructor
                // does not create it, and the chosen id must not be null for the dictionary
                // lookup.
                if (!this.ApplicationInfos.TryGetValue(applicationId, out appInfo))
                {
                    ApplicationInfo applicationInfo = this._provider.GetCurrentApplication(applicationId);
                    if (applicationInfo == null)
                    {
                        // When the provider knows no such id, a placeholder built from
                        // ApplicationInfo.Unknown is filled from this probe; ApplicationName and
                        // ApplicationCategoryName override the defaults only when non-empty.
                        appInfo = ApplicationInfo.Unknown;
                        appInfo.ProbeName = this.Name;
                        appInfo.IsUserDefined = false;
                        appInfo.Name = this.Application;
                        appInfo.Id = applicationId;
                        if (!String.IsNullOrEmpty(this.ApplicationName))
                            appInfo.Name = this.ApplicationName;
                        if (!String.IsNullOrEmpty(this.ApplicationCategoryName))
                            appInfo.CategoryName = this.ApplicationCategoryName;
                    }
                    else {
                        appInfo = applicationInfo;
                    }
                    // Caching the placeholder too means the provider is asked at most once per id.
                    this.ApplicationInfos[applicationId] = appInfo;
                }
                return appInfo;
            }
        }
        [XmlIgnore]
        public Dictionary<string, ApplicationInfo> ApplicationInfos { get; set; }
        [XmlIgnore]
        public string ApplicationName { get; set; }
        [XmlIgnore]
        public List<ApplicationCategoryInfo> CategoryInfos { get; set; }
        [XmlAttribute("icon")]
        public string DisplayImage { get; set; }
        [XmlIgnore]
        public string FamilyName
        {
            get
            {
                // Returns the part of Id before the first underscore: "abc_def_1" gives "abc", an
                // Id with no underscore is returned whole, and a null or empty Id gives an empty
                // string.
                if (String.IsNullOrEmpty(this.Id))
                     return String.Empty;
                var separatorIndex = this.Id.IndexOf('_');
                if (separatorIndex < 0)
                     return this.Id;
                        return this.Id.Substring(0,separatorIndex);
                   
            }
        }
        [XmlAttribute("id")]
        public string Id { get; set; }
        public string BiPlaneId {get; set;}


        [XmlAttribute("name")]
        public string Name { get; set; }
        public string PreferredApplication
        {
            get { return _preferredApplication; }
            set
            {
                // The event fires only on a real change and only while no event breaker is open; a
                // change made during suppression is not raised later when the breaker is disposed.
                if (_preferredApplication != value)
                {
                    _preferredApplication = value;
                    if (_eventBreakerLevel == 0)
                    {
                        OnPreferredApplicationChanged();
                    }
                }
            }
        }   
        /// <summary>
        /// With DefaultValue(false), XmlSerializer leaves these flag attributes out when they are
        /// false, and absent attributes read back as false.
        /// </summary>
        [XmlAttribute("superWidth")]
        [DefaultValue(false)]
        public bool SuperWidth { get; set; }
        [XmlAttribute("is4d")]
        [DefaultValue(false)]
        public bool Support4DMode { get; set; }
        [XmlAttribute("isTeeProbe")]
        [DefaultValue(false)]
        public bool IsTeeProbe { get; set; }
        [XmlAttribute("supportTemperatureSensor")]
        [DefaultValue(false)]
        public bool SupportTemperatureSensor { get; set; }
        [XmlAttribute("isPencil")]
        [DefaultValue(false)]
        public bool IsPencil { get; set; }
        [XmlAttribute("free3d")]
        [DefaultValue(false)]
        public bool SupportFree3D { get; set; }
        
        public ProbeTypeInfo(IApplicationInfoProvider provider) {
            this._provider = provider;
        }

        protected virtual void OnPreferredApplicationChanged() {
            var handler = this.PreferredApplicationChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Dispose the returned object to end suppression; breakers nest through a counter, so
        /// events resume only after every open breaker has been disposed.
        /// </summary>
        public IDisposable CreateEventBreaker() {
            return new ProbeTypeInfoEventBreaker(this);
        }

        public event EventHandler PreferredApplicationChanged;

        #region ForCompleteCommunication

        public void UpdateCategories(List<ApplicationCategoryInfo> srcCategoryInfos)
        {
            // Categories are matched by position, so when the counts differ nothing is updated and
            // the preferred application is not resynchronized.
            if (srcCategoryInfos.Count == this.CategoryInfos.Count)
            {
                for (int i = 0; i < srcCategoryInfos.Count; i++)
                {
                    this.CategoryInfos[i].UpdateApplications(srcCategoryInfos[i].Applications, this.Application);
                }
                this.SyncToPreferredApplication();
            }
        }
        private void SyncToPreferredApplication()
        {
            // Scans categories and their applications in order and takes the first one flagged as
            // preferred; if none is, PreferredApplication keeps its value.
            foreach (ApplicationCategoryInfo categoryInfo in this.CategoryInfos)
            {
                foreach (ApplicationInfo applicationInfo in categoryInfo.Applications)
                {
                    if (applicationInfo.IsPreferred)
                    {
                        this.PreferredApplication = applicationInfo.Id;
                        return;
                    }
                }
            }
        }
        #endregion
        public override string ToString()
        {
            return this.Id;
        }

        #region Nested type: ProbeTypeInfoEventBreaker

        private class ProbeTypeInfoEventBreaker : IDisposable {
            private readonly ProbeTypeInfo _probeTypeInfo;

            public ProbeTypeInfoEventBreaker(ProbeTypeInfo probeTypeInfo) {
                this._probeTypeInfo = probeTypeInfo;
                // The PreferredApplication setter checks this counter, and any non-zero level
                // suppresses the event.
                this._probeTypeInfo._eventBreakerLevel++;
            }


            public void Dispose() {
                this._probeTypeInfo._eventBreakerLevel--;
            }
        }

        #endregion
    }
}
