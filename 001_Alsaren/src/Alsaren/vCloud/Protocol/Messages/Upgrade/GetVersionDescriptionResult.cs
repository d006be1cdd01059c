/*
 * Answers a version description request with one string stored under VersionDescription. The
 * building constructor writes the string as given, and the parsing constructor reads it back
 * without a HasTag check. Convert returns null for any other tag, and logs and returns null if
 * reading throws.
 */
using System;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Upgrade
{
    /// <summary>
    ///     describe the result of getting upgrade description file information.
    /// </summary>
    internal class GetVersionDescriptionResult : DictionaryMessage
    {
        public string Description { get; }

        public GetVersionDescriptionResult(string description)
            : base(UpgradeTags.GetVersionDescriptionResult)
        {
            Description = description;
            AddMessage(UpgradeTags.VersionDescription, new StringElement(description));
        }

        /// <summary>
        /// This constructor is public and can be called directly, but only Convert checks the tag
        /// and catches failures.
        /// </summary>
        public GetVersionDescriptionResult(Message message)
            : base(message)
        {
            Description = GetElement<StringElement>(UpgradeTags.VersionDescription).Value;
        }

        public static GetVersionDescriptionResult Convert(Message message)
        {
            try
            {
                if (message.Tag != UpgradeTags.GetVersionDescriptionResult)
                {
                    return null;
                }

                return new GetVersionDescriptionResult(message);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"The message is not a {nameof(GetVersionDescriptionResult)}, error:{ex}");
            }
            return null;
        }
    }
}
