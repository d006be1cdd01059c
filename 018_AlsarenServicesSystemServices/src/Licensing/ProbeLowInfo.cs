/*
 * Immutable description of one probe model, exposed by its ttCode through INamedObject so
 * NamedList can key it by code. It also provides two comparison methods for sorting probe lists.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Services.SystemServices.Licensing
{
    internal class ProbeLowInfo:INamedObject<ushort>
    {
        public ProbeLowInfo(ushort probeId, string probeName, string displayName, string type, string ipn)
        {
            ttCode = probeId;
            ttTitle = probeName;
            ttGrpTitle = type;
            IPN = ipn;
            // A null or empty display name falls back to the probe name.
            DisplayName = string.IsNullOrEmpty(displayName) ? probeName : displayName;
        }

        public ushort ttCode { get; private set; }
        public string ttTitle { get; private set; }
        public string ttGrpTitle { get; private set; }
        public string IPN { get; private set; }
        public string DisplayName { get; private set; }

        ushort INamedObject<ushort>.Name
        {
            get { return ttCode; }
        }


        internal static int SortByTTCode(ProbeLowInfo a, ProbeLowInfo b)
        {
            if (a.ttCode == b.ttCode) return 0;
            if (a.ttCode > b.ttCode) return 1;
            return -1;
        }

        /// <summary>
        /// Orders by display name, ignoring case under the invariant culture, and breaks ties by
        /// code. For example, "abc" with code 7 sorts before "ABC" with code 9, so equal names
        /// still get a fixed order.
        /// </summary>
        internal static int SortByDisplayName(ProbeLowInfo a, ProbeLowInfo b)
        {
            var result = string.Compare(a.DisplayName,b.DisplayName,StringComparison.InvariantCultureIgnoreCase);
            if (result == 0)
            {
                return SortByTTCode(a, b);
            }
            return result;
        }
    }
}
