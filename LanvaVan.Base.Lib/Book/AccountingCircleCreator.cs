/*
 * Builds a new circle from an existing one by copying its header, source reference, rows and the
 * accounts of both sides, and swaps open-item accounts for newly created ones where the options
 * ask for it.
 */
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Base.Lib;

namespace LanvaVan.Book.Lib
{
    public static class AccountingCircleCreator
    {
        /// <summary>
        /// Kopiert einen Kreis tief in einen neuen dynamischen Kreis: Kopfdaten, Zeilen und
        /// Kontensätze. Offene Posten werden durch neue dynamische ersetzt, wenn sie dynamisch sind
        /// und EnforceCreateDynamicOpenItem gilt, oder wenn ExcludeExistingOpenItems gilt.
        /// </summary>
        public static AccountingCircle CreateFrom(AccountingCircle source, AccountingCircleCreationOptions options)
        {
            var result = new AccountingCircle(source.AccountingUnit, source.Assessment, source.DocumentType, options.UserCreation);
            result.Source.Reference = source.Source.Reference;
            result.Add(new AccountingCircleData(source.AccountingDate, source.DocumentDate, source.DocumentNumber, source.Text, source.Memo, options.UserCreation));

            // One map serves all rows and both sides of this copy, so an open item used several
            // times turns into a single new account rather than one per use.
            var replaced = new Dictionary<IOpenItemAccount, IOpenItemAccount>();
            foreach (var sourceRow in source.Rows)
            {
                var row = new AccountingCircleRow(result, sourceRow.Amount, sourceRow.AccountingUnit, sourceRow.AmountAccountingUnit);
                result.Add(row);
                foreach (var side in new[] { AccountingSide.Debit, AccountingSide.Credit })
                {
                    row.Add(side, sourceRow.GetAccountingRowAccounts(side).Select(r => Copy(r.Account, options, replaced)).ToArray());
                }
            }
            return result;
        }

        private static IAccount Copy(IAccount account, AccountingCircleCreationOptions options, Dictionary<IOpenItemAccount, IOpenItemAccount> replaced)
        {
            // An account is kept as is unless it is an open item with a main account, and either
            // ExcludeExistingOpenItems is set or it is dynamic while EnforceCreateDynamicOpenItem
            // is set.
            if (!(account is IOpenItemAccount openItem) || openItem.MainAccount == null ||
                !(options.ExcludeExistingOpenItems || (options.EnforceCreateDynamicOpenItem && openItem.IsDynamic)))
            {
                return account;
            }

            if (!replaced.TryGetValue(openItem, out var copy))
            {
                // The new open item takes number, name, description and terms start from the old
                // one and the category of its main account, and belongs to the user from the
                // options.
                var created = new OpenItemAccount(openItem.MainAccount) { UserCreation = options.UserCreation };
                created.Add(new AccountData(created, openItem.Number, openItem.Name, openItem.Description, openItem.TermsStart, openItem.MainAccount.Category,
                                            SubtotalCondition.Debit, false, true, true));
                replaced.Add(openItem, copy = created);
            }
            return copy;
        }
    }
}
