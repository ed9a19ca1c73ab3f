/*
 * Builds an expenditure report for one account type and period from loaded accounting circles.
 * Callers add circles with AddRange and AddRangeOpenItemCircles, then read GetMainGroups and the
 * overall sums. The groups, the sums and the open-item lookup are computed on first use and
 * cached, and each display setter clears these caches through Reset, so circles should be added
 * before the first read. Main-degree rows pass through cancelation skipping, an account-type
 * filter and the left/right account filters. They are then grouped by a group account into
 * ExpenditureGroup objects, whose accountings are merged or compressed and filtered by
 * compensation visibility. Open-item circles are kept apart and only serve to attach open items
 * and clearing dates to each accounting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;
namespace LanvaVan.Base.ReportExpenditure
{
	public sealed class Expenditure
	{
		/// <summary>
		/// Both filter lists must be non-null and hold no null element. They are stored by
		/// reference, so later changes by the caller affect the next computation. An empty list
		/// means that side is not filtered.
		/// </summary>
		public Expenditure(IAccountType accountType, IAccountingUnit accountingUnit, DateTime begin, DateTime end, List<IAccount> filterLeft,
			List<IAccount> filterRight)
		{
			Condition.ArgumentIsNotNull(accountType, "accountType");
			Condition.ArgumentIsNotNull(filterLeft, "filterLeft");
			Condition.ArgumentIs(filterLeft, l => !l.HasAnyElementIsNull(), "filterLeft", "");
			Condition.ArgumentIsNotNull(filterRight, "filterRight");
			Condition.ArgumentIs(filterRight, l => !l.HasAnyElementIsNull(), "filterRight", "");
			_accountType = accountType;
			_begin = begin;
			_end = end;
			_filterLeft = filterLeft;
			_filterRight = filterRight;
			AccountingUnit = accountingUnit;
			_grouping = Grouping.Standard;
		}
		private readonly List<AccountingCircle> _accountingCircles = new List<AccountingCircle>();
		private readonly IAccountType _accountType;
		private readonly DateTime _begin;
		private readonly DateTime _end;
		private readonly List<IAccount> _filterLeft;
		private readonly List<IAccount> _filterRight;
		private readonly List<AccountingCircle> _openItemCircles = new List<AccountingCircle>();
		/// <summary>
		/// By default every compensation state is shown: cleared inside the period, cleared outside
		/// it, and not cleared.
		/// </summary>
		private CompensationVisibility _compensationVisibility =
			CompensationVisibility.ClearedInPeriod | CompensationVisibility.ClearedOffPeriod | CompensationVisibility.NotCleared;
		private Grouping _grouping;
		private List<ExpenditureGroup> _groups;
		/// <summary>
		/// Maps each open-item account to its open-item-degree rows taken from _openItemCircles;
		/// built lazily and cleared by Reset.
		/// </summary>
		private Dictionary<IOpenItemAccount, List<AccountingRowAccount>> _openItemRowAccounts;
		/// <summary>
		/// Cached totals; null means not computed since the last Reset.
		/// </summary>
		private decimal? _overallCreditSum;
		private decimal? _overallDebitSum;
		private bool _showCancelation;
		private bool _showMiscellaneous;
		public IAccountingUnit AccountingUnit { get; }
		public CompensationVisibility CompensationVisibility
		{
			get => _compensationVisibility;
			set
			{
				_compensationVisibility = value;
				Reset();
			}
		}
		public Grouping Grouping
		{
			get => _grouping;
			set
			{
				_grouping = value;
				Reset();
			}
		}
		public bool ShowCancelation
		{
			get => _showCancelation;
			set
			{
				_showCancelation = value;
				Reset();
			}
		}
		/// <summary>
		/// Backed by _showMiscellaneous; when true, accountings are grouped without the contra
		/// account (see GetCompressed instead of GetMerged).
		/// </summary>
		public bool ShowCompressed
		{
			get => _showMiscellaneous;
			set
			{
				_showMiscellaneous = value;
				Reset();
			}
		}
		public bool StrikeoutCancelation { get; set; }
		public void AddRange(IEnumerable<AccountingCircle> accountingCircles)
		{
			Condition.ArgumentIsNotNull(accountingCircles, "accountingCircles");
			_accountingCircles.AddRange(accountingCircles);
		}
		public void AddRangeOpenItemCircles(IEnumerable<AccountingCircle> accountingCircles)
		{
			Condition.ArgumentIsNotNull(accountingCircles, "accountingCircles");
			_openItemCircles.AddRange(accountingCircles);
		}
		public IEnumerable<AccountingCircle> GetAllAccountingCircles()
		{
			// A circle present in both lists appears once, as decided by AccountingCircle
			// equality.
			return _accountingCircles.Concat(_openItemCircles).Distinct();
		}
		public List<ExpenditureGroup> GetMainGroups()
		{
			// The assignment both fills and returns the cache; groups without accountings are
			// dropped and the rest are ordered by Number, then Name.
			return _groups = _groups ?? GetExpenditureMainGroupsHavingAccountings().OrderBy(g => g.Number).ThenBy(g => g.Name).ToList();
		}
		/// <summary>
		/// Returns the amount that balances the credit side. With debit sum 100 and credit sum 40
		/// this gives 60 while GetOverallDebitSubtotal gives 0; with equal sums both give 0.
		/// </summary>
		public decimal GetOverallCreditSubtotal()
		{
			decimal debitSum = GetOverallDebitSum();
			decimal creditSum = GetOverallCreditSum();
			return creditSum < debitSum ? debitSum - creditSum : decimal.Zero;
		}
		public decimal GetOverallCreditSum()
		{
			// Adds each group's credit surplus: a group with debit 30 and credit 50 adds 20, while
			// one with debit 50 and credit 30 adds nothing here.
			return (_overallCreditSum = _overallCreditSum ?? GetMainGroups().Sum(g => g.Debit <= g.Credit ? g.Credit - g.Debit : decimal.Zero)).Value;
		}
		public decimal GetOverallDebitSubtotal()
		{
			decimal debitSum = GetOverallDebitSum();
			decimal creditSum = GetOverallCreditSum();
			return debitSum <= creditSum ? creditSum - debitSum : decimal.Zero;
		}
		public decimal GetOverallDebitSum()
		{
			// Counterpart of GetOverallCreditSum for groups whose debit exceeds credit; a group
			// with equal sides contributes to neither sum.
			return (_overallDebitSum = _overallDebitSum ?? GetMainGroups().Sum(g => g.Credit < g.Debit ? g.Debit - g.Credit : decimal.Zero)).Value;
		}
		/// <summary>
		/// When cancelations are hidden, a cancelation circle is skipped only if the circle it
		/// cancels, or the one canceling it, is also loaded. Otherwise it stays so the report is
		/// not left with an unexplained one-sided entry.
		/// </summary>
		private bool CanSkipCancelation(AccountingCircle accountingCircle)
		{
			if (ShowCancelation)
				return false;
			if (accountingCircle.IsCancelation)
			{
				// Ids of every loaded circle, the checked one included, rebuilt for each call.
				List<int> allUsedIdCircles = _accountingCircles.Select(a => a.Id).Distinct().ToList();
				if (accountingCircle.IdCanceled.HasValue && allUsedIdCircles.Contains(accountingCircle.IdCanceled.Value) ||
						accountingCircle.IdCanceling.HasValue && allUsedIdCircles.Contains(accountingCircle.IdCanceling.Value))
					return true;
			}
			return false;
		}
		private ExpenditureAccounting CreateExpenditureAccounting(IEnumerable<AccountingRowAccount> rowAccounts)
		{
			AccountingRowAccount[] accountingRowAccounts = rowAccounts.ToArray();
			return new ExpenditureAccounting(accountingRowAccounts, CreateExpenditureOpenItems(accountingRowAccounts));
		}
		private IEnumerable<ExpenditureAccounting> CreateExpenditureAccountings(IEnumerable<IEnumerable<AccountingRowAccount>> groupedRowAccounts)
		{
			return groupedRowAccounts.Select(CreateExpenditureAccounting);
		}
		private ExpenditureGroup CreateExpenditureGroup(IGrouping<IAccount, AccountingRowAccount> group)
		{
			AccountOption groupAccountOption = CreateGroupAccountOption(group.Key);
			IEnumerable<ExpenditureAccounting> expenditureAccountings = GetVisibleExpenditureAccountings(group);
			return new ExpenditureGroup(groupAccountOption, expenditureAccountings, _grouping) {AccountingUnit = AccountingUnit};
		}
		private IEnumerable<ExpenditureOpenItem> CreateExpenditureOpenItems(IEnumerable<AccountingRowAccount> rowAccounts)
		{
			// Pairs each row's side with its open-item contra. Rows without one are dropped, and
			// Distinct on the anonymous pair yields one ExpenditureOpenItem per open item and
			// side.
			return rowAccounts.Select(a => new
			{
				a.Side,
				OpenItem = GetContraOpenItem(a)
			})
#pragma warning disable IDE0037
				.Where(t => t.OpenItem != null).Distinct().Select(t =>
				{
					IEnumerable<AccountingRowAccount> displayOpenItemRowAccounts = GetDisplayOpenItemRowAccounts(t.OpenItem);
					return new ExpenditureOpenItem(t.OpenItem, displayOpenItemRowAccounts, GetClearingDate(t.OpenItem, t.Side));
				})
				.ToList();
#pragma warning restore IDE0037
		}
		private AccountOption CreateGroupAccountOption(IAccount groupAccount)
		{
			// A null key comes from rows without a sibling of the report's account type; those are
			// grouped under an option built from the account type itself.
			if (ReferenceEquals(groupAccount, null))
				return new AccountOption(_accountType);
			return new AccountOption(groupAccount);
		}
		private Dictionary<IOpenItemAccount, List<AccountingRowAccount>> CreateOpenItemAccountingRowAccountDictionary()
		{
			// The cast assumes every open-item-degree row carries an IOpenItemAccount and throws
			// InvalidCastException otherwise.
			return GetOpenItemAccountingRowAccounts().GroupBy(a => a.Account)
													.ToDictionary(g => (IOpenItemAccount)g.Key, g => g.ToList());
		}
		private static AccountingCircle GetAccountingCircle(AccountingRowAccount rowAccount)
		{
			// Throws InvalidCastException if the row does not belong to an AccountingCircleRow.
			return ((AccountingCircleRow)rowAccount.AccountingRow).AccountingCircle;
		}
		private IEnumerable<AccountingCircle> GetAccountingCircles()
		{
			// PLINQ does not keep circle order here; group order is restored by the sort in
			// GetMainGroups.
			return _accountingCircles.AsParallel().Where(c => !CanSkipCancelation(c));
		}
		private static DateTime GetAccountingDate(AccountingRowAccount openItemRowAccount)
		{
			return GetAccountingCircle(openItemRowAccount).AccountingDate;
		}
		private DateTime GetClearingDate(IOpenItemAccount contraOpenItem, AccountingSide side)
		{
			// Cancelation rows are ignored for the clearing date unless the open item has nothing
			// else, in which case all its rows are used.
			AccountingRowAccount[] notCancelationOpenItemRowAccounts =
				GetOpenItemRowAccounts(contraOpenItem).WhereNot(ra => ((AccountingCircleRow)ra.AccountingRow).IsCancelation).ToArray();
			if (notCancelationOpenItemRowAccounts.None())
				notCancelationOpenItemRowAccounts = GetOpenItemRowAccounts(contraOpenItem).ToArray();
			List<AccountingRowAccount> invertedAccountingRowAccounts =
				notCancelationOpenItemRowAccounts.Where(a => a.Side == side).ToList();
			// Prefers the latest date among rows on the given side. For example, rows on that side
			// dated 3 and 10 give 10, even if a row on the other side is dated 20.
			return invertedAccountingRowAccounts.Any()
								? invertedAccountingRowAccounts.Select(GetAccountingDate).Max()
								: notCancelationOpenItemRowAccounts.Select(GetAccountingDate).Max();
		}
		private static IEnumerable<IEnumerable<AccountingRowAccount>> GetCompressed(IEnumerable<AccountingRowAccount> rowAccountsToGroup)
		{
			// Compressed mode merges rows of one circle, main account and side across different
			// contra accounts.
			return rowAccountsToGroup.GroupBy(r => new
			{
				Circle = GetAccountingCircle(r),
				r.MainAccount,
				r.Side
			});
		}
		private static IOpenItemAccount GetContraOpenItem(AccountingRowAccount rowAccount)
		{
			// Null when the row has no open-item contra; SingleOrDefault throws when it has more
			// than one.
			return (IOpenItemAccount)rowAccount.GetContras().Where(r => r.AccountDegree == AccountDegree.OpenItem).Select(r => r.Account).SingleOrDefault();
		}
		private IEnumerable<AccountingRowAccount> GetDisplayOpenItemRowAccounts(IOpenItemAccount openItem)
		{
			return GetOpenItemRowAccounts(openItem).Where(IsVisible);
		}
		private IEnumerable<ExpenditureAccounting> GetExpenditureAccountings(IEnumerable<AccountingRowAccount> rowAccounts)
		{
			return ShowCompressed ? GetExpenditureAccountsCompressed(rowAccounts) : GetExpenditureAccountingsMerged(rowAccounts);
		}
		private IEnumerable<ExpenditureAccounting> GetExpenditureAccountingsMerged(IEnumerable<AccountingRowAccount> groupAccount)
		{
			return CreateExpenditureAccountings(GetMerged(groupAccount));
		}
		private IEnumerable<ExpenditureAccounting> GetExpenditureAccountsCompressed(IEnumerable<AccountingRowAccount> groupAccount)
		{
			return CreateExpenditureAccountings(GetCompressed(groupAccount));
		}
		private IEnumerable<ExpenditureGroup> GetExpenditureMainGroups()
		{
			return GetGroupedAccountingRowAccounts().Select(CreateExpenditureGroup);
		}
		private IEnumerable<ExpenditureGroup> GetExpenditureMainGroupsHavingAccountings()
		{
			return GetExpenditureMainGroups().Where(g => g.HasAccountings);
		}
		private IAccount GetGroupAccount(AccountingRowAccount rowAccount)
		{
			// A row of the report's account type is its own group account; otherwise its single
			// sibling of that type decides, and more than one such sibling makes SingleOrDefault
			// throw.
			if (ReferenceEquals(rowAccount.AccountType, _accountType))
				return rowAccount.Account;
			AccountingRowAccount siblingRowAccount =
				rowAccount.GetSiblings().Where(a => ReferenceEquals(a.AccountType, _accountType)).SingleOrDefault();
			return siblingRowAccount.GetIfNotNull(a => a.Account);
		}
		private IEnumerable<IGrouping<IAccount, AccountingRowAccount>> GetGroupedAccountingRowAccounts()
		{
			// ToList runs the parallel filter query once before grouping.
			return GetMainRowAccountsFilteredByAccount().ToList().GroupBy(GetGroupAccount);
		}
		private IEnumerable<AccountingRowAccount> GetMainRowAccounts()
		{
			return GetAccountingCircles().SelectMany(c => c.GetAccountingRowAccounts(AccountDegree.Main));
		}
		private IEnumerable<AccountingRowAccount> GetMainRowAccountsFilteredByAccount()
		{
			var filteredByAccountType = GetMainRowAccountsFilteredByAccountType();
			// Left filter keeps rows whose own set touches a listed account, right filter rows
			// with a listed contra; when both are set a row must satisfy both.
			if (_filterLeft.Any())
				filteredByAccountType = filteredByAccountType.Where(a => a.GetSet().Any(s => _filterLeft.Contains(s.Account)));
			if (_filterRight.Any())
				filteredByAccountType = filteredByAccountType.Where(a => a.GetContras().Any(c => _filterRight.Contains(c.Account)));
			return filteredByAccountType;
		}
		private IEnumerable<AccountingRowAccount> GetMainRowAccountsFilteredByAccountType()
		{
			// Only rows whose account type equals the main type of the report's account type reach
			// the grouping.
			return GetMainRowAccounts().Where(r => r.AccountType == _accountType.Main);
		}
		private static IEnumerable<IEnumerable<AccountingRowAccount>> GetMerged(IEnumerable<AccountingRowAccount> rowAccountsToGroup)
		{
			// Merged mode keeps contra accounts apart, so one circle can produce several
			// accountings per main account and side.
			return rowAccountsToGroup.GroupBy(r => new
			{
				Circle = GetAccountingCircle(r),
				r.MainAccount,
				r.ContraAccount,
				r.Side
			});
		}
		private Dictionary<IOpenItemAccount, List<AccountingRowAccount>> GetOpenItemAccountingRowAccountDictionary()
		{
			_openItemRowAccounts = _openItemRowAccounts ?? CreateOpenItemAccountingRowAccountDictionary();
			return _openItemRowAccounts;
		}
		private IEnumerable<AccountingRowAccount> GetOpenItemAccountingRowAccounts()
		{
			return _openItemCircles.SelectMany(c => c.GetAccountingRowAccounts(AccountDegree.OpenItem));
		}
		private IEnumerable<AccountingRowAccount> GetOpenItemRowAccounts(IOpenItemAccount openItem)
		{
			List<AccountingRowAccount> openItemRowAccounts;
			// An open item absent from the open-item circles yields an empty list rather than
			// failing.
			return GetOpenItemAccountingRowAccountDictionary().TryGetValue(openItem, out openItemRowAccounts) ? openItemRowAccounts : new List<AccountingRowAccount>();
		}
		private IEnumerable<ExpenditureAccounting> GetVisibleExpenditureAccountings(IEnumerable<AccountingRowAccount> rowAccounts)
		{
			return GetExpenditureAccountings(rowAccounts).Where(VisibleCompensation);
		}
		private bool IsVisible(AccountingRowAccount rowAccount)
		{
			// Rows of a cancelation circle are shown only when ShowCancelation is on.
			return !GetAccountingCircle(rowAccount).IsCancelation || ShowCancelation;
		}
		private void Reset()
		{
			// Clears every cache so the next read rebuilds groups and sums with the current
			// settings.
			_groups = null;
			_overallCreditSum = _overallDebitSum = null;
			_openItemRowAccounts = null;
		}
		private bool VisibleCompensation(ExpenditureAccounting expenditureAccounting)
		{
			// The period bounds let each accounting decide whether its clearing falls inside or
			// outside the report period.
			return expenditureAccounting.VisibleCompensation(CompensationVisibility, _begin, _end);
		}
	}
}
