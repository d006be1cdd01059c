/*
 * Declares the manager of locally kept exam images. It exposes a notifying list of LocalExamImage
 * with a collection-changed event, and calls to store one image, look images up by exam record id,
 * and clear them all asynchronously.
 */
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Controls;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    interface ILocalExamImageManager : IClientManager
    {
        INotificationList<LocalExamImage> LocalExamImages { get; }

        event EventHandler<CollectionChangedArgs<LocalExamImage>> LocalExamImageCollectionChanged;

        void Store(LocalExamImage localExamImage);

        IEnumerable<LocalExamImage> GetLocalExamImageByExamRecordId(string examRecordId);

        Task ClearAllAsync();
    }
}
