/*
 * Cine playback contract. It exposes start, end, customized, current and max frames, speed and
 * frame interval, play, pause, jump and reset, and a CurrentFrameChanged event.
 */
using System;

namespace Alsaren.Models.Base.Visuals
{
	public interface ICinePlayer
	{
		event EventHandler CurrentFrameChanged;

		IFrame StartFrame { get; }
		IFrame EndFrame { get; }
		IFrame CustomizedStartFrame { get; set; }
		IFrame CustomizedEndFrame { get; set; }
		IFrame CurrentFrame { get; }
		IFrame MaxFrame { get; }

		double SpeedValue { get; }
		int Speed { get; set; }
		int FrameInterval { get; set; }

		void Play();
		void Pause();
		void Jump();
		void Reset();
		void UpdateCurrentFrame();
	}
}
