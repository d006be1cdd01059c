/*
 * Groups a named template's term categories with an optional language for file storage.
 */
using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term
{
    internal class TemplateStorageInfo : IFileStorage
    {
        public string Id { get; }

        public List<TermCategory> TermCategories { get;}

        public string TemplateName { get; }

        public string Language { get; }

        /// <summary>
        /// Keeps the caller's list itself rather than a copy, so later changes to that list show
        /// here; language is null when omitted.
        /// </summary>
        public TemplateStorageInfo(List<TermCategory> termCategories, string templateName, string language = null)
        {
            TermCategories = termCategories;
            TemplateName = templateName;
            Language = language;
        }
    }
}
