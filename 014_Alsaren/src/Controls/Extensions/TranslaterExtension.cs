namespace Alsaren.Controls.Extensions
{
    using System;
    using System.Windows.Markup;
    using Alsaren.Infrastructure.Utilities;

    /// <summary>
    /// 多语言翻译扩展 <example>[Translate hello_World StringFormat=RACcommunication:{0}]</example>
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class TranslaterExtension : MarkupExtension
    {
        /// <summary>
        /// Initializes static members of the <see cref="TranslaterExtension"/> class. 
        /// </summary>
        static TranslaterExtension()
        {
            // In the designer the helper is set up with empty arguments so that markup using this
            // extension can still be evaluated there.
            if (DesignTimeHelper.IsInDesignMode)
            {
                TranslateHelper.Initialize(string.Empty, null, null, null, null);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TranslaterExtension"/> class.
        /// </summary>
        /// <param name="key">
        /// The key.
        /// </param>
        public TranslaterExtension(string key)
        {
            this.Key = key;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TranslaterExtension"/> class.
        /// </summary>
        public TranslaterExtension()
        {
        }

        /// <summary>
        /// Gets or sets the Key.
        /// </summary>
        [ConstructorArgument("key")]
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the StringFormat.
        /// </summary>
        public string StringFormat { get; set; }

        /// <summary>
        /// Converts this instance.
        /// </summary>
        /// <param name="serviceProvider">Service provider of host markup extension</param>
        /// <returns>The string of language</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The text is looked up once, when the XAML is loaded. A plain string is returned, not
            // a binding, so the shown text does not follow a later language change.
            var value = TranslateHelper.Translate(this.Key, true, false);
            if (!string.IsNullOrEmpty(this.StringFormat))
            {
                // StringFormat needs a {0} placeholder for the translation. Unescaped braces make
                // string.Format throw. For example, "Greeting:{0}" with "Hello" gives
                // "Greeting:Hello".
                value = string.Format(this.StringFormat, value);
            }

            return value;
        }
    }
}
