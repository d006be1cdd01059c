using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Alsaren.Models.Base.ProbeAndApplications
{
    /// <summary>
    ///     Holds the probe type related info
    /// </summary>
    public class ProbeTypeInfo
    {
        /// <summary>
        /// Resolves application ids that are not yet cached in ApplicationInfos.
        /// </summary>
        private readonly IApplicationInfoProvider _provider;

        /// <summary>
        ///     Pair used to prevent <see cref="PreferredApplicationChanged" /> being raised when invoked <see cref="CreateEventBreaker" />.
        /// </summary>
        private int _eventBreakerLevel;

        private string _preferredApplication;


        public ProbeTypeInfo(IApplicationInfoProvider provider)
        {
            _provider = provider;
        }

        [XmlAttribute("application")]
        public string Application { get; set; }

        [XmlText]
        public string ApplicationCategories { get; set; }

        /// <summary>
        ///     Raw application category name
        /// </summary>
        [XmlIgnore]
        public string ApplicationCategoryName { get; set; }

        /// <summary>
        ///     Current applications configured for this probe.
        /// </summary>
        [XmlIgnore]
        public ApplicationInfo ApplicationInfo
        {
            get
            {
                ApplicationInfo applicationInfo = null;
                // A non-empty PreferredApplication overrides Application when looking up the
                // current application.
                string id = !string.IsNullOrEmpty(PreferredApplication) ? PreferredApplication : Application;

                // ApplicationInfos must be set before this getter runs; a null dictionary or a
                // null id throws.
                if (!ApplicationInfos.TryGetValue(id, out applicationInfo))
                {
                    ApplicationInfo app = _provider.GetCurrentApplication(id);

                    if (app == null)
                    {
                        // When the provider knows nothing, a placeholder is built from the raw
                        // probe fields; Unknown returns a fresh instance, so editing it is local.
                        applicationInfo = ApplicationInfo.Unknown;
                        applicationInfo.ProbeName = Name;
                        applicationInfo.IsUserDefined = false;
                        applicationInfo.Name = Application;
                        applicationInfo.Id = id;

                        if (!string.IsNullOrEmpty(ApplicationName))
                        {
                            applicationInfo.Name = ApplicationName;
                        }

                        if (!string.IsNullOrEmpty(ApplicationCategoryName))
                        {
                            applicationInfo.CategoryName = ApplicationCategoryName;
                        }
                    }
                    else
                    {
                        applicationInfo = app;
                    }

                    // Keep the application in dictionary when first time access;
                    ApplicationInfos[id] = applicationInfo;
                }

                return applicationInfo;
            }
        }

        /// <summary>
        ///     When this was accessed, Application Name will be retrieved and converted from <see cref="Application" />
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, ApplicationInfo> ApplicationInfos { get; set; }

        /// <summary>
        ///     Raw application name
        /// </summary>
        [XmlIgnore]
        public string ApplicationName { get; set; }

        /// <summary>
        ///     Raw category
        /// </summary>
        [XmlIgnore]
        public List<ApplicationCategoryInfo> CategoryInfos { get; set; }

        [XmlAttribute("icon")]
        public string DisplayImage { get; set; }

        [XmlIgnore]
        public string FamilyName
        {
            get
            {
                if (string.IsNullOrEmpty(Id))
                    return string.Empty;

                // The family is the part of Id before the first underscore, e.g. "C5_2" gives
                // "C5"; an Id without an underscore is its own family.
                var separatorIndex = Id.IndexOf('_');
                return separatorIndex < 0 ? Id : Id.Substring(0, separatorIndex);
            }
        }

        /// <summary>
        ///     Unique identifier
        /// </summary>
        [XmlAttribute("id")]
        public string Id { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        ///     Pseudo <see cref="Application" />. setting this value will override the <see cref="Application" /> value when query
        ///     <see cref="ApplicationInfo" />
        ///     regardless what's the value of Reserved.
        /// </summary>
        public string PreferredApplication
        {
            get { return _preferredApplication; }

            set
            {
                if (_preferredApplication != value)
                {
                    _preferredApplication = value;

                    // While any event breaker is alive the value still changes but no event fires,
                    // and none is raised later when the breaker is disposed.
                    if (_eventBreakerLevel == 0)
                    {
                        OnPreferredApplicationChanged();
                    }
                }
            }
        }

        /// <summary>
        ///     Says whether this probe support Width enlarged.
        /// </summary>
        [XmlAttribute("superWidth")]
        [DefaultValue(false)]
        public bool SuperWidth { get; set; }

        [XmlAttribute("is4d")]
        [DefaultValue(false)]
        public bool Support4DMode { get; set; }

        /// <summary>
        ///     Fired when <see cref="PreferredApplication" /> changed
        /// </summary>
        public event EventHandler PreferredApplicationChanged;

        /// <summary>
        ///     Fire event
        /// </summary>
        protected virtual void OnPreferredApplicationChanged()
        {
            EventHandler handler = PreferredApplicationChanged;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Dispose the returned object to end suppression; breakers nest through a counter, so each
        /// one must be disposed exactly once.
        /// </summary>
        public IDisposable CreateEventBreaker()
        {
            return new ProbeTypeInfoEventBreaker(this);
        }

        private class ProbeTypeInfoEventBreaker : IDisposable
        {
            private readonly ProbeTypeInfo _probeTypeInfo;

            public ProbeTypeInfoEventBreaker(ProbeTypeInfo probeTypeInfo)
            {
                _probeTypeInfo = probeTypeInfo;
                ++_probeTypeInfo._eventBreakerLevel;
            }

            public void Dispose()
            {
                --_probeTypeInfo._eventBreakerLevel;
            }
        }
    }
}
