/*
 * Start returns an IDisposable, so the wait it begins lasts until the caller disposes it.
 */
using System;

namespace Alsaren.Models.Base.Visuals
{
	public interface IRenderDispatcherWait
	{
		IDisposable Start();
	}
}
