/*
 * Contract for a 3D flow workflow. Its state is reported through a changing and a changed event,
 * and callers move it into or out of pre-3D, request a build, upload acquisition parameters and
 * set up replay.
 */
using System;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Modes
{
	public interface IFlow3D
	{
		BaseState Flow3DState { get; }
		bool InPre3D { get; }

		event EventHandler<StateChangingEventArgs> Flow3DStateChanging;
		event EventHandler Flow3DStateChanged;

		void BackToPre3D(bool forceToLive);
		void GoToPre3D(bool switchToSingleDisplay = true);
		void Start3DBuildRequest();
		void UploadAcqParams();
		void SwitchRoiControlUnderPre3D();
		bool Clear(bool clearAl);
		IRenderDispatcherWait CreateRenderDispatcherWait(IMode mode);
		void InitReplay();
	}
}
