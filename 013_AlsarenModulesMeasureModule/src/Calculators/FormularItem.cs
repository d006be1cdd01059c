/*
 * Wraps a FormularMeta and reads its argument list once, at construction. It sets a display
 * description, falling back to the meta name, and an indispensable flag parsed from text. Name is
 * always read straight from the meta. UpdateDescription can later replace the description pair,
 * and Initialize calls it with no arguments to set the default.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.ItemMetas;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    public class FormularItem : INamedObject<string>
    {
        public string Name
        {
            get { return Meta.Name; }
        }

        internal FormularMeta Meta { get; private set; }

        public string Description { get; private set; }

        public string AdditionalDescription { get; private set; }

        public bool IsIndispensable { get; private set; }

        public FormularItem(FormularMeta meta)
        {
            Meta = meta;
            Initialize();
        }

        internal void UpdateDescription(string description = null, string additionalDescription = null)
        {
            // A non-empty description replaces both texts, even when additionalDescription is
            // null. An empty or null one restores the meta-derived default and clears the
            // additional text.
            if (!string.IsNullOrEmpty(description))
            {
                Description = description;
                AdditionalDescription = additionalDescription;
            }
            else
            {
                var formularDescription = Meta.Args.TryGetItem(MeasureParam.DescriptionKey);
                //Description
                if (formularDescription != null && !string.IsNullOrEmpty(formularDescription.Value))
                {
                    Description = formularDescription.Value;
                }
                else
                {
                    Description = Name;
                }
                AdditionalDescription = string.Empty;
            }
        }

        private void Initialize()
        {

            UpdateDescription();
            var indispensable = Meta.Args.TryGetItem(MeasureParam.IndispensableKey);
            if (indispensable != null)
            {
                bool outIndispensable;
                // A present but unparsable value such as "yes" gives false. When there is no
                // indispensable argument at all, the property keeps its default of false.
                if (bool.TryParse(indispensable.Value, out outIndispensable))
                {
                    IsIndispensable = outIndispensable;
                }
                else
                {
                    IsIndispensable = false;
                }
            }
        }
    }
}
