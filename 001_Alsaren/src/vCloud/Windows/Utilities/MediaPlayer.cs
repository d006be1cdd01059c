/*
 * Plays an embedded WAV resource in a loop until it is stopped, using the single SoundPlayer field
 * as the sign that a sound is running. PlaySound creates and starts a player only when none
 * exists. StopSound stops, disposes and clears that player, so the next PlaySound starts again
 * from the resource. Both methods log failures instead of throwing.
 */
using System;
using System.Linq;
using System.Media;
using System.Reflection;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace vCloud.Windows.Utilities
{
    //播放声音工具类
    internal class MediaPlayer : IMediaHelper
    {
        public bool Playing { get; set; }

        private SoundPlayer _player;

        public void PlaySound()
        {
            try
            {
                if (_player == null)
                {
                    var assembly = Assembly.GetEntryAssembly();
                    // The resource prefix is the entry assembly's simple name, the text before the
                    // first comma of FullName; "App, Version=..." gives
                    // "App.Resources.Audios.LiveTalkingMessage.wav".
                    var appName = assembly.FullName.Split(',').First();
                    var stream = assembly.GetManifestResourceStream(appName + ".Resources.Audios.LiveTalkingMessage.wav");
                    if (stream != null)
                    {
                        _player = new SoundPlayer(stream);
                        // PlayLooping keeps repeating the sound until StopSound calls Stop.
                        _player.PlayLooping();
                        Logger.WriteLineInfo("Sound played");

                    }
                    else
                    {
                        Logger.WriteLineError("Play sound failed: no message wav stream.");
                    }

                }
                else
                {
                    // A second PlaySound while one is looping leaves the current sound running and
                    // only logs.
                    Logger.WriteLineError("Play sound failed: no player is not null while trying to play sound again.");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Play sound error:{ex}");
            }
        }

        public void StopSound()
        {
            try
            {
                if (_player != null)
                {
                    _player.Stop();
                    _player.Dispose();
                    // Clearing the field lets the next PlaySound build a new player.
                    _player = null;

                    Logger.WriteLineInfo("Sound stopped");
                }
                else
                {
                    Logger.WriteLineError("Stop sound error: sound player is null while doing stop");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Stop sound error:{ex}");
            }
        }


    }
}
