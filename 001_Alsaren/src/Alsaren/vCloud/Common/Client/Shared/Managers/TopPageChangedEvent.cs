/*
 * Event data for a top-page change: the view-model type shown before, and the one now on top.
 */
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers
{
    public class TopPageChangedEvent : EventArgs
    {
        public Type OriginalPage { get; }
        public Type TopPage { get; }

        public TopPageChangedEvent(Type originalPage, Type topPage)
        {
            this.OriginalPage = originalPage;
            this.TopPage = topPage;
        }
    }
}
