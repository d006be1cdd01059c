/*
 * Holds an application id and an original application id, set together by the constructor and not
 * writable from outside the class afterwards.
 */
using System;

namespace Alsaren.Mode.Interfaces.ProbeAndApplications
{
    public class ParamsApplicationContext
    {
        public string ApplicationId { get; private set; }

        public string OriginalApplicationId { get; private set; }

        public ParamsApplicationContext(string applicationId, string originalApplicationId)
        {
            ApplicationId = applicationId;
            OriginalApplicationId = originalApplicationId;
        }
    }
}
