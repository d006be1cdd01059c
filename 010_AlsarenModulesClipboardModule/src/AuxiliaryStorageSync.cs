/*
 * Lets one caller block until another reports that a clip image's preview and auxiliary data have
 * been saved. Begin registers a pending entry for the image, End removes it and releases any
 * waiter, and Wait runs a nested dispatcher frame until End arrives or a timer expires, then logs
 * the elapsed time. The dictionary is guarded by its SyncRoot, but handlers are ended and waited
 * on outside the lock. Wait returns at once for an image with no pending entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Times;
using Alsaren.Modules.ClipboardModule.Models;

namespace Alsaren.Modules.ClipboardModule
{
    internal class AuxiliaryStorageSync
    {
        private readonly Dictionary<ClipImageSource, WaitHandler> _storage;

        public AuxiliaryStorageSync()
        {
            _storage = new Dictionary<ClipImageSource, WaitHandler>();
        }

        public void Begin(ClipImageSource image)
        {
            // Dictionary.Add throws ArgumentException if the same image is begun twice without an
            // End in between.
            lock (((ICollection)_storage).SyncRoot)
            {
                _storage.Add(image, new WaitHandler());
            }
        }

        public void End(ClipImageSource image)
        {
            WaitHandler handler;
            lock (((ICollection)_storage).SyncRoot)
            {
                if (_storage.TryGetValue(image, out handler))
                {
                    _storage.Remove(image);
                }
            }
            // The handler is ended after the lock is released; when the image had no entry,
            // handler stays null and nothing happens.
            if (handler != null)
            {
                handler.End();
            }
        }

        public void Wait(ClipImageSource image, int maxWaitSeconds)
        {
            WaitHandler handler;
            lock (((ICollection)_storage).SyncRoot)
            {
                _storage.TryGetValue(image, out handler);
            }
            if (handler != null)
            {
                var sw = new CpuClock();
                handler.Wait(maxWaitSeconds);
                Logger.WriteLineInfo("ImageStorage, Wait preview and adorners to be saved, {0} ms.", sw.TotalMilliSeconds);
            }
        }

        private class WaitHandler
        {
            private readonly DispatcherFrame _frame = new DispatcherFrame();
            private DispatcherTimer _timer;

            public void Wait(int maxWaitSeconds)
            {
                // Continue is already false once End has run, so a Wait that arrives after End
                // returns without pushing a frame.
                if (_frame.Continue)
                {
                    _timer = new DispatcherTimer{Interval = TimeSpan.FromSeconds(maxWaitSeconds)};
                    _timer.Tick += OnTimerTick;
                    _timer.Start();
                    // PushFrame pumps dispatcher messages on this thread and returns only when
                    // Continue becomes false, either from End or from the timer tick.
                    Dispatcher.PushFrame(_frame);
                }
            }

            private void OnTimerTick(object sender, EventArgs e)
            {
                _timer.Stop();
                _frame.Continue = false;
            }

            public void End()
            {
                _frame.Continue = false;
                if (_timer != null)
                {
                    _timer.Stop();
                }
            }
        }
    }
}
