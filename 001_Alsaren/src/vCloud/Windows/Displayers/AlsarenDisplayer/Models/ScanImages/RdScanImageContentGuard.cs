/*
 * Batches scan-image content changes so the layout is applied once, when the outermost transaction
 * ends. StartTransaction pushes a new ContentChangedTransaction onto an empty stack and the shared
 * EmptyTransaction for any nested call. EndTransaction applies the layout only while the outermost
 * transaction is on top. Each returned object must be disposed to pop its entry.
 */
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Utilities;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.ScanImages
{
    public class RdScanImageContentGuard : IScanImageContentGuard
    {
        /// <summary>
        /// The top of the stack is the innermost open transaction; only the bottom entry can be a
        /// ContentChangedTransaction.
        /// </summary>
        private readonly Stack<IDisposable> _transactions;
        private readonly IScanImage _scanImage;
        /// <summary>
        /// Kept between transactions. An EndTransaction call without a layout reapplies the last
        /// one stored, or the enum's default if none was stored.
        /// </summary>
        private MultiDisplayFormatEnum _layout;
        private readonly EmptyTransaction _disposeObject;

        public RdScanImageContentGuard(IScanImage scanImage)
        {
            _transactions = new Stack<IDisposable>();
            _scanImage = scanImage;
            _disposeObject = new EmptyTransaction(this);
        }

        public IDisposable StartTransaction()
        {
            IDisposable transaction = null;
            if (_transactions.Count == 0)
            {
                transaction = new ContentChangedTransaction(this);
            }
            else
            {
                transaction = _disposeObject;
            }
            _transactions.Push(transaction);
            return transaction;
        }

        public void EndTransaction(MultiDisplayFormatEnum? layout = default)
        {
            if (layout.HasValue)
            {
                _layout = layout.Value;
            }

            // While a nested transaction is still open, the top is the EmptyTransaction and
            // nothing happens. Peek throws InvalidOperationException when no transaction is open.
            if (_transactions.Peek() is ContentChangedTransaction transaction)
            {
                transaction.DoTransaction();
            }
        }

        public bool InTransaction()
        {
            return false;
        }

        public event EventHandler TransactionEnd;

        protected virtual void OnTransactionEnd()
        {
            EventHandler handler = TransactionEnd;
            handler?.Invoke(this, EventArgs.Empty);
        }


        #region Nested Classes

        private class EmptyTransaction : IDisposable
        {
            private readonly RdScanImageContentGuard _contentGuard;

            public EmptyTransaction(RdScanImageContentGuard contentGuard)
            {
                _contentGuard = contentGuard;
            }

            public void Dispose()
            {
                _contentGuard._transactions.Pop();
            }
        }

        private class ContentChangedTransaction : IDisposable
        {
            private readonly RdScanImageContentGuard _contentGuard;

            public ContentChangedTransaction(RdScanImageContentGuard contentGuard)
            {
                _contentGuard = contentGuard;
            }

            public void DoTransaction()
            {
                if (_contentGuard._transactions.Peek() != this)
                {
                    throw new InvalidOperationException("Unexpected transaction instance.");
                }
                _contentGuard._scanImage.LayoutSchema.Layout = _contentGuard._layout;
                _contentGuard._scanImage.LayoutSchema.InvalidateLayout(true);
                // Pops itself before raising TransactionEnd, so the stack is empty when handlers
                // run.
                _contentGuard._transactions.Pop();
                _contentGuard.OnTransactionEnd();
            }

            public void Dispose()
            {
                // After DoTransaction the stack is empty and disposal does nothing. A non-empty
                // stack means the layout was never applied, so the entry is logged and dropped.
                if (_contentGuard._transactions.Count > 0)
                {
                    Logger.WriteLineError("DoTransaction may not called.");
                    _contentGuard._transactions.Pop();
                }
            }
        }



        #endregion
    }
}
