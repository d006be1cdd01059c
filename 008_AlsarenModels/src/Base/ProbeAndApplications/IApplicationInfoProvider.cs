using System;

namespace Alsaren.Models.Base.ProbeAndApplications
{
    /// <summary>
    /// Looks up an application by its id.
    /// </summary>
    public interface IApplicationInfoProvider
    {
        #region Methods (1) 

        // Public Methods (1) 

        /// <summary>
        /// Gets the current application.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <returns></returns>
        ApplicationInfo GetCurrentApplication(String applicationId);

        #endregion Methods 
    }
}
