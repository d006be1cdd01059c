/*
 * Defines a request that carries no fields beyond the GetAddresses tag; Convert returns null for a
 * message with any other tag.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AddressBook
{
	internal class GetAddressesRequest : DictionaryMessage
	{
		public GetAddressesRequest()
			: base(AddressBookTags.GetAddresses)
		{
		}

		private GetAddressesRequest(Message message)
			:base(message)
		{

		}

		public static GetAddressesRequest Convert(Message message)
		{
			if (message.Tag !=  AddressBookTags.GetAddresses)
			{
				return null;
			}

			return new GetAddressesRequest(message);
		}
	}
}
