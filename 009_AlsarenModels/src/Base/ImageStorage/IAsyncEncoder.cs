/*
 * Exposes one event, FileCreated, carrying FileCreatedEventArgs.
 */
using System;

namespace Alsaren.Models.Base.ImageStorage
{
    public interface IAsyncEncoder
    {
        event EventHandler<FileCreatedEventArgs> FileCreated;
    }
}
