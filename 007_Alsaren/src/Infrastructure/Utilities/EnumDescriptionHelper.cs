/*
 * Returns the DescriptionAttribute text of an enum value's field, or the value's ToString text
 * when there is none.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Alsaren.Infrastructure.Utilities
{
    public static class EnumDescriptionHelper
    {
        public static string GetDescription(this Enum en)
        {
            Validator.CheckArgumentNotNull(en, "en");
            Type type = en.GetType();
            MemberInfo[] memInfo = type.GetMember(en.ToString());

            // A combined flags value or an undefined number gives ToString text such as "A, B" or
            // "3". That text names no member, so it is returned as it is.
            if (memInfo != null && memInfo.Length > 0)
            {
                object[] attrs = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attrs != null && attrs.Length > 0) return ((DescriptionAttribute)attrs[0]).Description;
            }

            return en.ToString();
        }
    }
}
