/*
 * Gives markup the values of an enum type as a list, for example to fill an ItemsSource. With no
 * type set it returns an empty list instead of failing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Markup;

namespace Alsaren.Controls.Extensions
{
    [MarkupExtensionReturnType(typeof(System.Collections.IEnumerable))]
    public class EnumToListExtension:MarkupExtension
    {
        #region Constructors (2)

        public EnumToListExtension(Type enumType):this()
        {
            this.EnumType = enumType;
        }

        public EnumToListExtension()
        {
        }

        #endregion

        #region Properties (1)

        /// <summary>
        /// ConstructorArgument ties this property to the constructor parameter, so the type can be
        /// passed positionally in markup and is written back that way by XAML serialization.
        /// </summary>
        [ConstructorArgument("enumType")]
        public Type EnumType { get; set; }


        #endregion

        #region Methods (1)

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (EnumType != null) return Enum.GetValues(EnumType);
            else return new List<object>();
        }

        #endregion
    }
}
