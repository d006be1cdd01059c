/*
 * Builds and decodes a request tagged RemoveFeatureRequest that carries feature ids. They are kept
 * in Ids and written as a list under FeatureIds, and Convert's private constructor reads that list
 * back in the order it yields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class RemoveFeatureRequest : DictionaryMessage
    {
        public IReadOnlyList<string> Ids { get; }

        public RemoveFeatureRequest(string[] featureIds)
            : base(AdminTags.RemoveFeatureRequest)
        {
            Ids = new List<string>(featureIds);
            var featureIdsMessage = new ListElement();
            foreach (string a in featureIds)
            {
                // Entries use the general ID tag rather than a feature-specific one, and decoding
                // ignores entry tags anyway.
                featureIdsMessage.AddMessage(AdminTags.ID, new StringElement(a));
            }
            this.AddMessage(AdminTags.FeatureIds, featureIdsMessage);
        }

        RemoveFeatureRequest(Message message)
            : base(message)
        {
            Ids = new List<string>(GetElement<ListElement>(AdminTags.FeatureIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        public static RemoveFeatureRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.RemoveFeatureRequest)
            {
                return null;
            }
            return new RemoveFeatureRequest(message);
        }
    }
}
