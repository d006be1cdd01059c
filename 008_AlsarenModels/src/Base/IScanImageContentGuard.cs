/*
 * Transaction guard exposed as IScanImage.ContentGuard. StartTransaction returns an IDisposable,
 * and EndTransaction optionally takes a MultiDisplayFormatEnum layout.
 */
using System;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Models.Base
{
	public interface IScanImageContentGuard
	{
		event EventHandler TransactionEnd;

		IDisposable StartTransaction();

		void EndTransaction(MultiDisplayFormatEnum? layout = null);

		bool InTransaction();
	}
}
