/*
 * Brackets scan image content changes in transactions. StartTransaction returns a disposable
 * scope, EndTransaction accepts an optional layout, and TransactionEnd signals completion.
 */
using System;
using Alsaren.Enums;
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
