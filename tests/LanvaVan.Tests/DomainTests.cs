/*
 * Tests the accounting model through the plugin facades of one shared DatabaseFixture, logging in
 * anew for every fact. Circles turns a kind of transaction data and some account numbers into a
 * 2026 query for the transaction-data facade, and the facts compare what comes back with the rows
 * they expect in the database. The booking and draft facts write to the same database that the
 * other facts query.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using LanvaVan.Base.Lib;
using LanvaVan.Book.Lib;
using LanvaVan.MelnoFen.Lib;
using Xunit;

namespace LanvaVan.Tests
{
    /// <summary> The accounting model on tests/data/lanvavan.sql, through the model facade and the services. </summary>
    [Collection("Database")]
    public class DomainTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// xUnit creates the fixture once for the class and builds a new DomainTests for each fact,
        /// so every fact shares this database.
        /// </summary>
        private readonly DatabaseFixture _db;
        private readonly IPluginModelFacade _facade;
        private readonly IPluginTransactionDataFacade _transactionData;

        public DomainTests(DatabaseFixture db)
        {
            _db = db;
            _facade = db.Get<IPluginModelFacade>();
            _transactionData = db.Get<IPluginTransactionDataFacade>();
            // Runs before every fact, since the class is built again each time; if the login is
            // refused, the fact fails here before its body runs.
            Assert.True(db.Get<IPluginAuth>().TryLogin("admin", "LanvaVan1!"));
        }

        /// <summary>
        /// Each account number adds one AccountFilter. The asserts below show the filters narrow
        /// together: 4200 alone gives three circles, and 4200 with 70001 gives two.
        /// </summary>
        private IEnumerable<AccountingCircle> Circles(TransactionDataEnum data, params string[] accounts)
        {
            var query = new QueryByDateFieldParameter(_db.Client, null, data, new DateTime(2026, 1, 1), new DateTime(2026, 12, 31));
            foreach (var account in accounts)
            {
                query.Add(new AccountFilter(_db.Account(account)));
            }
            return _transactionData.GetAccountingCircles(query);
        }

        [Fact]
        public void FacadeServesTheModelWithItsRelations()
        {
            Assert.Equal(2, _facade.GetAvailable<IMandatoryClient>().Count);
            Assert.Equal(2, _db.Client.GetAvailableMainTypes().Count(t => t.OpenItem));
            // The cast throws if the account with this number is not an open-item account, so the
            // fact fails before its relation is checked.
            var openItem = (IOpenItemAccount)_db.Account("RE-2025-001");
            Assert.Equal("70001", openItem.MainAccount.Number);
            Assert.Equal(AccountDegree.DEBITOR, _db.Account("MB-2026-01").Degree);
            // Locked accounts are gathered over all account types of the client and then sorted,
            // so type and account order don't matter; exactly 4900 and 70002 must be locked.
            Assert.Equal(new[] { "4900", "70002" }, _db.Client.GetAvailableAccountTypes().SelectMany(t => t.GetAvailableAccounts()).Where(a => a.IsLocked).Select(a => a.Number).OrderBy(n => n));
            Assert.Equal("Euro", _facade.Default<IAccountingUnit>().Name);
        }

        [Fact]
        public void CirclesComeBackForPeriodAndAllFilters()
        {
            Assert.Equal(new[] { "BB-7", "RE-2026-001", "RE-2026-002" }, Circles(TransactionDataEnum.Original, "4200").Select(c => c.DocumentNumber).OrderBy(n => n));
            Assert.Equal(new[] { "RE-2026-001", "RE-2026-002" }, Circles(TransactionDataEnum.Original, "4200", "70001").Select(c => c.DocumentNumber).OrderBy(n => n));
            // The two circles on 4900 are in the original data but not in the VALID data.
            Assert.Equal(2, Circles(TransactionDataEnum.Original, "4900").Count());
            Assert.Empty(Circles(TransactionDataEnum.VALID, "4900"));
        }

        [Fact]
        public void BalancesAddUpPerAccount()
        {
            // No period is set here, only VALID data and one account filter.
            var query = new QueryByDateParameter(_db.Client) { TransactionData = TransactionDataEnum.VALID };
            query.Add(new AccountFilter(_db.Account("70001")));

            // Single throws unless the query yields exactly one balance for the one filtered
            // account. That balance must be -238, last changed on 20 Jan 2026.
            var balance = _transactionData.GetSimpleBalances(query).Single();

            Assert.Equal(-238m, balance.Amount);
            Assert.Equal(new DateTime(2026, 1, 20), balance.LastChange);
        }

        [Fact]
        public void BookingGivesIdsAndJournalNumbersAndRaisesBooked()
        {
            var booked = 0;
            // The handler stays attached to the shared facade after this fact ends.
            _transactionData.Booked += (s, e) => booked++;
            var circle = new AccountingCircle(_facade.Default<IAccountingUnit>(), null, _facade.Default<IDocumentType>(), _db.Get<IPluginAuth>().Current);
            circle.Add(new AccountingCircleData(new DateTime(2026, 4, 1), new DateTime(2026, 4, 1), "RE-2026-003", "Strom März", string.Empty, circle.UserCreation));
            var row = new AccountingCircleRow(circle, 99m, circle.AccountingUnit, 99m);
            circle.Add(row);
            var openItem = new OpenItemAccount((IMainAccount)_db.Account("70001")) { UserCreation = circle.UserCreation };
            row.Add(AccountingSide.Debit, _db.Account("4200"));
            // The credit side on 70001 gets a new, unsaved open item, so the booking has to
            // persist the circle and this item alike.
            row.Add(AccountingSide.Credit, _db.Account("70001"), openItem);

            // The fact expects Booked to be held back while the scope is open. It is raised once,
            // only after Complete and the disposal that commits.
            using (var scope = new TransactionScope())
            {
                _transactionData.Book(new List<AccountingCircle> { circle });
                Assert.Equal(0, booked);
                scope.Complete();
            }

            Assert.Equal(1, booked);
            Assert.True(circle.IsPersisted && openItem.IsPersisted);
            // The row's journal must be the highest one in the table, which means booking gave it
            // the newest journal number.
            Assert.Equal(Convert.ToInt32(DatabaseFixture.Scalar("SELECT MAX(journal) FROM accounting_circle_row")), row.Journal);
            Assert.Contains(circle, Circles(TransactionDataEnum.Original, "4200"));
        }

        [Fact]
        public void ValidatorRefusesUnbalancedRowsAndLockedAccountsWithoutBookLocked()
        {
            // Single expects exactly one 2026 circle on the locked account 70002. bookLocked alone
            // then decides between an error and leave to book.
            var locked = Circles(TransactionDataEnum.Original, "70002").Single();
            Assert.True(new AccountingCircleBookingValidator(canUnlock: true, bookLocked: false).Validate(new List<AccountingCircle> { locked }).IsAnyError);
            Assert.True(new AccountingCircleBookingValidator(canUnlock: true, bookLocked: true).Validate(new List<AccountingCircle> { locked }).AllowAllToBook);

            // Document type and user are null, and the one row has two debit accounts and no
            // credit side, so it cannot balance.
            var unbalanced = new AccountingCircle(_facade.Default<IAccountingUnit>(), null, null, null);
            var row = new AccountingCircleRow(unbalanced, 10m, unbalanced.AccountingUnit, 10m);
            unbalanced.Add(row);
            row.Add(AccountingSide.Debit, _db.Account("4200"), _db.Account("1200"));
            var result = new AccountingCircleBookingValidator(true, true).Validate(new List<AccountingCircle> { unbalanced });
            Assert.True(result.IsAnyError);
            // The message built from the result must contain Hauptkonto.
            Assert.Contains("Hauptkonto", AccountingCircleBookingValidatorMessageBuilder.NotAllowToBookToString(result, "Nicht buchbar:"));
        }

        [Fact]
        public void DeletedDraftIsGoneAndItsCopyHasNewDynamicOpenItems()
        {
            // Exactly one circle on 70001 in 2026 must be a draft; the later asserts show it is
            // RE-2026-002.
            var draft = Circles(TransactionDataEnum.Original, "70001").Single(c => c.IsDraft());
            var sink = _db.Get<IPluginTransactionDataSinkDynamicData>();
            var book = _db.Get<IPluginBook>();

            sink.Delete(draft);
            Assert.DoesNotContain(Circles(TransactionDataEnum.Original, "70001"), c => c.DocumentNumber == "RE-2026-002");

            // EnforceCreateDynamicOpenItem makes the copy build its own open item, a different
            // instance that keeps the number RE-2026-002.
            var copy = AccountingCircleCreator.CreateFrom(draft, new AccountingCircleCreationOptions(_db.Get<IPluginAuth>().Current) { EnforceCreateDynamicOpenItem = true });
            Assert.NotSame(draft.GetOpenItems().Single(), copy.GetOpenItems().Single());
            Assert.Equal("RE-2026-002", copy.GetOpenItems().Single().Number);

            // With no pending draft to resolve and draft mode set, Call stores the copy as a
            // draft. The assert after it finds the copy again among the drafts.
            book.SetPendingDraftToResolve(null);
            book.SetDraftMode();
            book.Call(new ArrayList { copy });
            Assert.Contains(Circles(TransactionDataEnum.Original, "70001"), c => c.IsDraft() && c.DocumentNumber == "RE-2026-002");
        }
    }
}
