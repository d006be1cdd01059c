/*
 * Takes mode visibility changes through HandleModeVisible, offers a PreModeVisible event carrying
 * a mode, and returns an IDisposable from Suppress.
 */
using System;
using Alsaren.Infrastructure.CustomEventArgs;

namespace Alsaren.Models.Base.Modes
{
	public interface IModeVisibleTransition
	{
		void HandleModeVisible(IMode source, bool visible);

		event EventHandler<NotifyEventArgs<IMode>> PreModeVisible;

		IDisposable Suppress();
	}
}
