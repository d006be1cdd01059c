/*
 * Wraps one installed input language, exposing its layout handle and a description taken from its
 * top-level neutral culture. It can be found in named collections both by its lower-cased culture
 * name and by its handle value.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.SoftKeyboardModule
{
    public class KeyboardLayout : INamedObject<string>, INamedObject<int>
    {
        internal InputLanguage InputLanguage
        {
            get; private set;
        }

        public string Description { get; private set; }

        string INamedObject<string>.Name
        {
            // For example, a culture named en-US yields the key en-us.
            get { return InputLanguage.Culture.Name.ToLower(); }
        }

        int INamedObject<int>.Name
        {
            get { return HKL.ToInt32(); }
        }

        internal IntPtr HKL
        {
            get { return InputLanguage.Handle; }
        }

        internal string EnglishName
        {
            get; private set;
        }    

        public bool IsSupportIME { get; internal set; }
        public bool IsIMEOpen { get; internal set; }

        internal KeyboardLayout(InputLanguage inputLanguage)
        {
            if (inputLanguage == null)
            {
                throw new ArgumentNullException("inputLanguage");
            }

            InputLanguage = inputLanguage;

            var culture = InputLanguage.Culture;

            // The loop climbs the parent chain until the next parent is the invariant culture. So
            // de-DE stops at de, and Description becomes that culture's native name.
            while (!Equals(culture.Parent, CultureInfo.InvariantCulture))
            {
                culture = culture.Parent;
            }
            Description = culture.NativeName;
            EnglishName = culture.EnglishName;
        }
    }
}
