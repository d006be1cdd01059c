/*
 * Defines the fixed meta priority layers, each an Id and a name, and keeps them in a shared list
 * that callers can extend at run time. The string constants double as the switch labels that
 * ParameterMetas.GetKey matches, so a priority's Name decides how its lookup key is built.
 * RegisterPriority appends entries by Id, GetUserDefinedPriority picks the highest user-defined
 * one, and GetPriority maps an enum value onto the list by Id.
 */
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.ParamMetas
{
    public class ParameterMetaPriorities
    {
        public const string RootPriority = "Root";
        public const string ProbePriority = "Probe";
        public const string ProbeAppPriority = "ProbeApp";
        public const string GlobalAppPriority = "GlobalApp";
        private const string FactoryDefaultPriority = "FactoryDefault";
        private const string ProductDefaultPriority = "ProductDefault";
        private const string MarketDefaultPriority = "MarketDefault";
        private const string UserDefinedPriority = "UserDefined";

        /// <summary>
        /// Fallback that GetPriority returns when no registered entry has the requested Id; its Id
        /// of -1 sits below every built-in layer.
        /// </summary>
        public static readonly ParameterMetaPriority Unknown = new ParameterMetaPriority(-1, "Notset");
        public static readonly ParameterMetaPriority Root = new ParameterMetaPriority(0, RootPriority);
        public static readonly ParameterMetaPriority Probe = new ParameterMetaPriority(10, ProbePriority);
        public static readonly ParameterMetaPriority ProbeApp = new ParameterMetaPriority(20, ProbeAppPriority);
        public static readonly ParameterMetaPriority GlobalApp = new ParameterMetaPriority(30, GlobalAppPriority);
        public static readonly ParameterMetaPriority FactoryDefault = new ParameterMetaPriority(40, FactoryDefaultPriority);
        public static readonly ParameterMetaPriority ProductDefault = new ParameterMetaPriority(50, ProductDefaultPriority);
        /// <summary>
        /// Built as the user-defined subclass so GetUserDefinedPriority finds it by type; it is
        /// returned when no higher user-defined entry is registered.
        /// </summary>
        public static readonly ParameterMetaPriority UserDefined = new UserDefinedParameterMetaPriority(60, UserDefinedPriority);

        public static IReadableList<ParameterMetaPriority> Priorities { get; private set; }

        static ParameterMetaPriorities()
        {
            // Only this line assigns the private setter, which is what lets the static methods
            // below cast Priorities back to NotificationList.
            Priorities = new NotificationList<ParameterMetaPriority>(null, 4)
            {
                Unknown,
                Root,
                Probe,
                ProbeApp,
                GlobalApp,
                FactoryDefault,
                ProductDefault,
                UserDefined
            };
        }

        public static void RegisterPriority(ParameterMetaPriority priority)
        {
            var list = (NotificationList<ParameterMetaPriority>)Priorities;

            // Duplicates are detected by Id alone: registering Id 30 under a new name is ignored
            // and the built-in GlobalApp stays.
            var exists = list.FirstOrDefault(x => x.Id == priority.Id);
            if (exists == null)
            {
                list.Add(priority);
            }
        }

        public static ParameterMetaPriority GetUserDefinedPriority()
        {
            var list = (NotificationList<ParameterMetaPriority>)Priorities;

            // Selection is by runtime type, not name, so entries made by CreateParamMetaPriority
            // with isUserDefined true count here. Example: with a user-defined entry of Id 70
            // registered, Max gives 70 and that entry wins over the built-in 60.
            var users = list.Where(x => x is UserDefinedParameterMetaPriority).ToList();
            if (users.Any())
            {
                var maxUserDefinedPriorityId = users.Max(x => x.Id);
                var userPriority = users.FirstOrDefault(x => x.Id == maxUserDefinedPriorityId);
                if (userPriority != null)
                    return userPriority;
            }

            return UserDefined;
        }

        public static ParameterMetaPriority CreateParamMetaPriority(int id, string priority, bool isUserDefined = false)
        {
            if (isUserDefined)
            {
                return new UserDefinedParameterMetaPriority(id, priority);
            }

            return new ParameterMetaPriority(id, priority);
        }

        public static ParameterMetaPriority GetPriority(ResourceDefPriorityEnum id)
        {
            // The enum value is compared as an int against Id, so a value with no registered match
            // yields Unknown instead of null.
            return Priorities.FirstOrDefault(x => x.Id == (int)id) ?? Unknown;
        }
    }
}
