/*
 * Declares a contract for running Action callbacks on a thread, on the main thread, after a
 * millisecond delay, or for replay windows.
 */
using System;

 namespace Alsaren.Threads
 {
     public interface IThreadPoolManager
     {
         void DoActionOnThread(Action action);

         void DoActionOnMainThreadAsync(Action action);

         void DoDelayActionOnMainThreadAsync(Action action, long delayMs);
         void DoReplayWindowAction(Action action);
     }
 }
