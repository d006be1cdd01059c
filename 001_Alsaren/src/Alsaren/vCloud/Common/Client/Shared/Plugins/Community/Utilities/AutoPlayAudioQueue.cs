/*
 * Single, lazily created queue that plays audio message view models one after another through a
 * SequenceExecutor. Items are accepted only after Start and until Cancel. Each item is played by
 * executing its touch command.
 */
using System;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities.Executors;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.Other;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Utilities
{
    internal class AutoPlayAudioQueue
    {
        private static AutoPlayAudioQueue _instance;

        private readonly SequenceExecutor<OtherAudioMessageViewModel> _queue;

        /// <summary>
        /// Gets a value indicating whether there is a task in progress
        /// </summary>
        public bool IsStarting { get; private set; }

        /// <summary>
        /// The instance is created on first access to this property and reused afterwards.
        /// </summary>
        public static AutoPlayAudioQueue Instance => _instance ?? (_instance = new AutoPlayAudioQueue());

        private AutoPlayAudioQueue()
        {
            _queue = new SequenceExecutor<OtherAudioMessageViewModel>("Auto play audio queue");
        }

        /// <summary>
        /// 开始进入队列
        /// </summary>
        public void Start()
        {
            IsStarting = true;
        }

        /// <summary>
        /// View model send to queue
        /// </summary>
        /// <param name="viewModel">语音的view model</param>
        public void Inqueue(OtherAudioMessageViewModel viewModel)
        {
            //没开始进队列不能进队列
            if (IsStarting)
            {
                // Items passed in before Start, or after Cancel, are dropped without notice.
                _queue.Add(Execute, viewModel);
            }
        }

        /// <summary>
        /// 取消队列，不能再进行播放
        /// </summary>
        public void Cancel()
        {
            IsStarting = false;
            // Cancel also clears IsStarting, so Inqueue drops everything until Start is called
            // again.
            _queue.Cancel();
        }

        private bool Execute(OtherAudioMessageViewModel arg)
        {
            try
            {
                // Playback is triggered by executing the message's touch command with true. The
                // method returns true whether or not that threw.
                arg.TouchCommand.Execute(true);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Auto play audio failed {e}");
            }
            return true;
        }
    }
}
