/*
 * Carries the movements and protocol of one transfer plus an error text and caption, with success
 * judged by the error text alone.
 */
using LanvaVan.MelnoFen.Lib;
using System.Linq;

namespace LanvaVan.Payment.Lib
{
    public class BankMovementsTransferResult
    {
        public BankMovementsTransferResult(BankMovement[] bankMovements, TransferProtocol transferProtocol)
        {
            Condition.ArgumentIsNotNull(bankMovements, nameof(bankMovements));
            Condition.ArgumentIsIf(transferProtocol, bankMovements, tp => tp.IsNotNull(), bm => bm.Any(), nameof(transferProtocol), "");

            BankMovements = bankMovements;
            TransferProtocol = transferProtocol;
        }

        public BankMovement[] BankMovements { get; }

        public string MessageTextError { get; set; } = string.Empty;

        public string MessageCaptionError { get; set; } = string.Empty;

        public TransferProtocol TransferProtocol { get; }

        /// <summary>
        /// True while the error text is null, empty or whitespace, so a new result counts as
        /// successful until error text is set.
        /// </summary>
        public bool Successful => MessageTextError.IsNullOrWhiteSpace();
    }
}
