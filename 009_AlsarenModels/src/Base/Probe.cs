using System;
using Alsaren.Acq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// Abstract implementation of probe.
    /// </summary>
    public abstract class Probe : IProbe
    {
        /// <summary>
        /// The application is by now(2012/7/4) the unique sub-property in probe.
        /// </summary>
        public ApplicationInfo Application {get;private set;}
        public ProbeTypeInfo TypeInfo { get; private set; }

        /// <summary>
        /// Probe name.
        /// </summary>
        public string Name
        {
            get { return TypeInfo.Name; }
        }

        public IProbeManager Manager
        {
            get { return Infrastructure.ServiceManager.Instance.GetService<IProbeManager>(); }
        }

        public string PhysicalDisplayName
        {
            get
            {
                // When the physical id matches the id, the type name is used without asking the
                // probe manager.
                if (TTCode.PhysicalId == TTCode.Id) return TypeInfo.Name;

                var probeManager = Infrastructure.ServiceManager.Instance.GetService<IProbeManager>();
                string name;
                // Falls back to the type name when the manager has no physical name.
                if (probeManager.TryGetPhysicalName(TTCode.PhysicalId, out name))
                    return name;

                return TypeInfo.Name;
            }
        }

        public ProbePhysicalEnum ProbePhysical { get; protected set; }

        /// <summary>
        /// TT Code of probe.
        /// </summary>
        public PhysicalProbeId TTCode { get; }

        /// <summary>
        /// Constructor with an empty TT code.
        /// </summary>
        /// <param name="probeTypeInfo">Type information of probe</param>
        protected Probe(ProbeTypeInfo probeTypeInfo) : this(probeTypeInfo, PhysicalProbeId.Empty)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="probeTypeInfo">Type information of probe</param>
        /// <param name="ttCode">Initial TTCode</param>
        protected Probe(ProbeTypeInfo probeTypeInfo, PhysicalProbeId ttCode)
        {
            TypeInfo = probeTypeInfo;
            TTCode = ttCode;
            // A virtual call from the constructor: overrides of OnApplicationChanging and
            // OnApplicationChanged run before the derived constructor body has run.
            ForceChangeApplication(TypeInfo.ApplicationInfo);
        }

        /// <summary>
        /// Forcely move application to new state.
        /// </summary>
        /// <param name="newApplication">new application want to move to</param>
        /// <returns>return true while application is changed to new application.</returns>
        public bool ForceChangeApplication(ApplicationInfo newApplication)
        {
            // The Performance scope wraps the whole change, so its timing covers validation and
            // the change handler.
            using (new Performance("Change application. {0}->{1}", Application, newApplication))
            if (OnApplicationChanging(newApplication))
            {
                // Application changes only when OnApplicationChanging accepts the new one;
                // otherwise the old one stays.
                Application = newApplication;
                OnApplicationChanged(newApplication);
                return true;
            }
            return false;
        }

        public override string ToString()
        {            
            return TypeInfo.DisplayImage;
        }

        #region Virtual

        /// <summary>
        /// The event of new application is cumming.
        /// </summary>
        /// <param name="newApplication">new application is going to change</param>
        /// <returns>has found IProbeApplication in all probe application list</returns>
        protected virtual bool OnApplicationChanging(ApplicationInfo newApplication)
        {
            // Valid only when the new application is not null and its Id is in this probe type's
            // ApplicationInfos.
            var valid = newApplication != null && TypeInfo.ApplicationInfos.ContainsKey(newApplication.Id);

            if (!valid)
            {
                Logger.WriteLineError("invailed application");
            }
            return valid;
        }

        /// <summary>
        /// The event of application did changed.
        /// </summary>
        /// <param name="newApplication">the determined application</param>
        protected virtual void OnApplicationChanged(ApplicationInfo newApplication)
        {
        }

        /// <summary>
        /// The event of probe connection is established
        /// </summary>
        /// <param name="connectionId">the id of physical connection to probe</param>
        public virtual void OnConnected(int connectionId)
        {
        }

        public virtual void OnDisConnected()
        {
        }
        
        /// <summary>
        /// The base returns the empty coordinate; probe types that support coordinates override
        /// this.
        /// </summary>
        public virtual IPhysicalCoordinate GeneratePhysicalCoordinate(IMode mode)
        {
            return EmptyPhysicalCoordinate.PhysicalCoordinate;
        }
        #endregion
    }
}
