/*
 * Turns bank movement allocations into accounting circles. Each circle has one header entry and a
 * row that books the movement against the allocated main account and open item. When the
 * allocation's instruction carries an unbooked difference, a second row books that amount against
 * the configured difference account. Open items that the allocation lacks are fetched or created
 * through a static cache shared by all builder instances.
 */
using LanvaVan.Base.BookLib;
using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Payment.Lib
{
    public sealed class BankMovementAccountingCircleBuilder
    {
        private readonly IAccountingUnit _defAccountingUnit;
        private readonly IDocumentType _documentType;
        private readonly User _current;

        public BankMovementAccountingCircleBuilder(IAccountingUnit defAccountingUnit, IDocumentType documentType, User current)
        {
            Condition.ArgumentIsNotNull(documentType, nameof(defAccountingUnit));
            Condition.ArgumentIsNotNull(documentType, nameof(documentType));

            _defAccountingUnit = defAccountingUnit;
            _documentType = documentType;
            _current = current;
        }

        /// <summary>
        /// Makes one circle per allocation, keyed by the allocation. Duplicate keys make
        /// ToDictionary throw, and a value can be null when CreateCircle returns null.
        /// </summary>
        public Dictionary<BankMovementAllocation, AccountingCircle> CreateCircles(IEnumerable<BankMovementAllocation> allocations, PaymentSetting setting)
        {
            return allocations.ToDictionary(allocation => allocation, allocation => CreateCircle(allocation, setting));
        }

        private AccountingCircle CreateCircle(BankMovementAllocation allocation, PaymentSetting setting)
        {
            // Without a current user, the movement's creating user is used here and in every later
            // user argument.
            AccountingCircle result = new AccountingCircle(_defAccountingUnit, null, _documentType, _current ?? allocation.BankMovement.UserCreation)
            {
                Source =
                {
                    Reference = allocation.BankMovement.Id
                }
            };

            DateTime entryDate                  = allocation.BankMovement.EntryDate;
            DateTime referenceDate              = entryDate;
            // Uses the open item number when one is allocated. Otherwise it uses the entry date as
            // yyyyMMdd, followed by '-' and the prima nota number when that is not blank.
            string   number                     = allocation.OpenItem is null ? string.IsNullOrWhiteSpace(allocation.BankMovement.PrimaNotaNumber) ? entryDate.ToString("yyyyMMdd") : $"{entryDate.ToString("yyyyMMdd")}-{allocation.BankMovement.PrimaNotaNumber}" : allocation.OpenItem.Number;
            string   operationType              = allocation.BankMovement.TransactionType;
            string   operationText              = $"{allocation.BankMovement.Purpose}{Environment.NewLine}{allocation.BankMovement.EndToEndId}";
            AccountingCircleData accountingData = new AccountingCircleData(entryDate, referenceDate, number, operationType, operationText, _current ?? allocation.BankMovement.UserCreation);
            
            result.Add(accountingData);

            IMainAccount    bankAccount = allocation.BankMovement.Account;
            // An amount above zero puts the bank account on Soll and the counterpart on Haben,
            // while zero or below reverses this. Amounts are booked as absolute values.
            AccountingSide  sideAmount  = (allocation.BankMovement.Amount > 0) ? AccountingSide.Soll : AccountingSide.Haben;
            AccountingSide  target      = sideAmount.Switch();
            decimal         amount      = Math.Abs(allocation.BankMovement.Amount);
            // The base number plus the movement id, so items created for different movements with
            // the same base number get distinct numbers.
            string          itemNumber  = $"{number}-{allocation.BankMovement.Id.ToString()}";
            IOpenItemAccount openItem   = allocation.OpenItem ?? GetOrCreateOpenItem(allocation.MainAccount, itemNumber, allocation.BankMovement.ValueDate, _current ?? allocation.BankMovement.UserCreation);
            AccountingCircleRow row     = new AccountingCircleRow(result, amount, _defAccountingUnit, amount);

            result.Add(row);
            row.Add(sideAmount, bankAccount);
            row.Add(target,     (IAccount)allocation.MainAccount, openItem);

            if (allocation.Instruction is {} instruction)
            {
                if (instruction.Mandate is {} mandatoryMandate)
                {
                    row.Add(target, mandatoryMandate);
                }

                if (instruction.Difference != 0 && !instruction.Booked)
                {
                    IMainAccount difference = setting.Difference;

                    // A difference that needs booking, with no difference account configured,
                    // yields no circle at all.
                    if (difference is null) return null;

                    AccountingCircleRow diffRow = new AccountingCircleRow(result, Math.Abs(instruction.Difference), _defAccountingUnit, Math.Abs(instruction.Difference));

                    result.Add(diffRow);

                    // Uses allocation.OpenItem as given, which may be null.
                    diffRow.Add(target, allocation.MainAccount, allocation.OpenItem);

                    if (instruction.Mandate is {} mandate)
                    {
                        diffRow.Add(target, mandate);
                    }

                    // The difference account takes the bank side. If it keeps open items, it gets
                    // one under the same item number.
                    diffRow.Add(sideAmount, difference);

                    if (difference.UseOpenItems)
                    {
                        IOpenItemAccount differenceOpenItem = GetOrCreateOpenItem(difference, itemNumber, allocation.BankMovement.ValueDate, _current ?? allocation.BankMovement.UserCreation);
                        diffRow.Add(sideAmount, differenceOpenItem);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Static, so open items are shared across all builders and all calls.
        /// </summary>
        private static readonly DynamicOpenItemCache _Cache = new DynamicOpenItemCache();

        private static IOpenItemAccount GetOrCreateOpenItem(IMainAccount account, string number, DateTime date, User userCreation)
        {
            return _Cache.GetOrCreateOpenItem(account, number, number, string.Empty, string.Empty, date, userCreation, true);
        }
    }
}
