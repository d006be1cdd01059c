/*
 * Keeps a session alive by sending a HeartRateRequest with the session id over the ClientLeaf from
 * a background loop, pausing _heartRate minutes between requests. A reply other than OK, or any
 * send error, is caught inside the loop. The loop stops itself when the leaf no longer reports
 * Online, and Stop ends it by setting the flag and the shared event.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Client.Exceptions;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Client;
using Alsaren.vCloud.Protocol.Messages.Client.Login;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient
{
    class HeartRateKeeper
    {
        readonly string _sessionId;
        readonly ClientLeaf _clientLeaf;
        readonly ManualResetEvent _waitEvent = new ManualResetEvent(false);
        volatile bool _stopped;
        /// <summary>
        /// Interval between requests in minutes, as passed to TimeSpan.FromMinutes.
        /// </summary>
        readonly int _heartRate;

        public HeartRateKeeper(string sessionId, ClientLeaf clientLeaf, int heartRate)
        {
            _sessionId = sessionId;
            _clientLeaf = clientLeaf;
            _heartRate = heartRate;
        }

        public void Start()
        {
            _stopped = false;
            _waitEvent.Reset();
            // The first request is sent right away, without an initial wait.
            DoHeartRate();
        }

        public void Stop()
        {
            _stopped = true;
            _waitEvent.Set();
        }

        void DoHeartRate()
        {
            Task.Run(() =>
            {
                while (!_stopped)
                {
                    try
                    {
                        var request = new HeartRateRequest(_sessionId);
                        var result = ResultMessage.Convert(_clientLeaf.Send(request, 10000));
                        // Any result that isn't OK is turned into an exception so it takes the
                        // same path as a send failure.
                        if ((ResultMessage)CCR.OK != result)
                        {
                            throw new InvalidDataException();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Stopping here ends the loop after this pass, since Stop sets the event
                        // and the wait below returns at once.
                        if (!_clientLeaf.Online)
                        {
                            Stop();
                        }
                        // Only SendException is logged, with its inner exception. Other failures,
                        // such as a non-OK reply, pass without a log line and the loop retries
                        // after the interval.
                        if (ex is SendException)
                        {
                            Logger.WriteLineError(string.Format("DoHeartRate error:{0}", ex.InnerException));
                        }
                    }
                    // Stop sets this event so the wait ends at once; Start resets it so a
                    // restarted loop waits the normal interval again.
                    _waitEvent.WaitOne(TimeSpan.FromMinutes(_heartRate));
                }
            });
        }
    }
}
