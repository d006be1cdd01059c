/*
 * Carries one CardInfo payload as event data; only the constructor sets it.
 */
using System;
using Alsaren.Infrastructure;

namespace Alsaren.Devices.CustomEventArgs
{
    public class CardInfoEventArgs : EventArgs
	{
		public CardInfo CardInfo { get; private set; }

		public CardInfoEventArgs(CardInfo payload)
		{
			CardInfo = payload;
		}
	}
}
