/*
 * Defines the parameter meta priority levels, each an Id plus a name, and keeps them in the shared
 * Priorities list. The static constructor seeds that list in ascending Id order, from Unknown (-1)
 * through UserDefined (60). RegisterPriority and GetUserDefinedPriority both cast Priorities back
 * to NotificationList to add to it or query it, so a newly registered level is seen by every
 * reader of Priorities. CreateParamMetaPriority only builds an object; it joins the list only once
 * it is passed to RegisterPriority.
 */
using System.Linq;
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
        private const string UserDefinedPriority = "UserDefined";

        public static readonly ParameterMetaPriority Unknown = new ParameterMetaPriority(-1, "Notset");

        public static readonly ParameterMetaPriority Root = new ParameterMetaPriority(0, RootPriority);

        public static readonly ParameterMetaPriority Probe = new ParameterMetaPriority(10, ProbePriority);

        public static readonly ParameterMetaPriority ProbeApp = new ParameterMetaPriority(20, ProbeAppPriority);

        public static readonly ParameterMetaPriority GlobalApp = new ParameterMetaPriority(30, GlobalAppPriority);

        public static readonly ParameterMetaPriority FactoryDefault = new ParameterMetaPriority(40, FactoryDefaultPriority);

        public static readonly ParameterMetaPriority ProductDefault = new ParameterMetaPriority(50, ProductDefaultPriority);

        /// <summary>
        /// This is the only seeded level built as a UserDefinedParameterMetaPriority, so
        /// GetUserDefinedPriority finds it even when nothing else has been registered.
        /// </summary>
        public static readonly ParameterMetaPriority UserDefined = new UserDefinedParameterMetaPriority(60, UserDefinedPriority);

        public static IReadableList<ParameterMetaPriority> Priorities { get; private set; }

        /// <summary>
        /// Static field initializers run before this body, so every seeded entry is already
        /// non-null when it is added.
        /// </summary>
        static ParameterMetaPriorities()
        {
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

        /// <summary>
        /// 添加一个参数等级（已存在相同Id的等级时不添加）。
        /// </summary>
        public static void RegisterPriority(ParameterMetaPriority priority)
        {
            var priorities = (NotificationList<ParameterMetaPriority>)Priorities;
            // Duplicates are judged by Id alone: a level whose Id already exists is dropped even
            // when its name differs.
            var registered = priorities.FirstOrDefault(x => x.Id == priority.Id);
            if (registered == null)
            {
                priorities.Add(priority);
            }
        }

        /// <summary>
        /// Returns the registered user-defined level with the highest Id. For example, a
        /// user-defined level registered with Id 70 wins over the seeded UserDefined (60).
        /// </summary>
        public static ParameterMetaPriority GetUserDefinedPriority()
        {
            var priorities = (NotificationList<ParameterMetaPriority>)Priorities;
            var userDefinedPriorities = priorities.Where(x => x is UserDefinedParameterMetaPriority).ToList();
            if (userDefinedPriorities.Any())
            {
                var maxUserDefinedPriorityId = userDefinedPriorities.Max(x => x.Id);
                var result = userDefinedPriorities.FirstOrDefault(x => x.Id == maxUserDefinedPriorityId);
                if (result != null)
                {
                    return result;
                }
            }
            // Fallback for a list that holds no user-defined level at all.
            return UserDefined;
        }

        public static ParameterMetaPriority CreateParamMetaPriority(int id, string priority,bool isUserDefined = false)
        {
            if (isUserDefined)
            {
                return new UserDefinedParameterMetaPriority(id, priority);  
            }
            return new ParameterMetaPriority(id, priority);
        }
    }
}
