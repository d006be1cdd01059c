/*
 * Declares two contracts: a frame container that can be told whether to keep newer data on insert,
 * and a disposable transaction that containers associate with.
 */
using System;
using Alsaren.DataManager.Data;
using Alsaren.DataManager.Infrastructure;
using Alsaren.DataManager.Infrastructure.API;

namespace Alsaren.DataManager.Infrastructure.API
{
    public interface IFrameContainer
    {
        void KeepNewerDataWhileInsert(bool keepNewer);
    }

    public interface IKeepNewFramesTransaction : IDisposable
    {
        void Associate(IFrameContainer container);
    }
}
