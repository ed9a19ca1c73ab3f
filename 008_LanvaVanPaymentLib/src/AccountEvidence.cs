/*
 * Scores how well a bank movement matches a main account that keeps open items, and optionally one
 * of that account's open items or balances. The constructor splits the movement's purpose into
 * tokens. It then sets the hints for account number, account name and bank accounts. Assigning
 * Balance or OpenItem re-runs the open-item checks and the amount check. Rating adds up the hint
 * flags as a weighted sum, and Clone builds a new instance from the current flags and references.
 */
using LanvaVan.Base.Lib;
using LanvaVan.Connectors.Lib;
using LanvaVan.Payment.Lib.Properties;
using LanvaVan.MelnoFen.Lib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Payment.Lib
{
    public sealed partial class AccountEvidence : GenericEvidence
    {
        /// <summary>
        /// Stored as given; unlike mainAccount, it is not checked for null.
        /// </summary>
        private readonly Contact _contact;
        /// <summary>
        /// Number of days, as an exclusive bound in either direction, that the entry date may lie
        /// from the expected clearing date.
        /// </summary>
        private const int _MAX_EXPECTED_DIFF_DATE = 30;
        private SimpleBalance _balance;
        private IOpenItemAccount _openItem;
        /// <summary>
        /// Distinct tokens of the purpose lines, built once in the constructor and read by
        /// ChunksContains.
        /// </summary>
        private string[] _purposeChunks;

        /// <summary>
        /// Requires a non-null main account that uses open items, while the contact may be null.
        /// The purpose tokens must be built before the examinations run, because the examinations
        /// read them.
        /// </summary>
        public AccountEvidence(BankMovement movement, IMainAccount mainAccount, Contact contact)
            : base(movement)
        {
            Condition.ArgumentIsNotNull(mainAccount, nameof(mainAccount));
            Condition.ArgumentIs(mainAccount, a => a.UseOpenItems, nameof(mainAccount), "Das Hauptkonto muss Offene Posten führen.");

            MainAccount = mainAccount;
            _contact = contact;
            // Tokens come from the purpose lines joined as they are and from the lines joined with
            // a space, each split on newlines and spaces. A word wrapped across two lines
            // therefore appears both whole and as its two parts, and Distinct drops repeats.
            _purposeChunks = movement.PurposeLines.Concat().Split('\n', ' ').Concat(movement.PurposeLines.Concat(" ").Split('\n', ' ')).Distinct().ToArray();
            ExamineAccountNumber();
            ExamineAccountName();
            ExamineBankAccounts();
        }

        /// <summary>
        /// Used only by Clone; skips the argument checks and all examinations.
        /// </summary>
        private AccountEvidence(BankMovement movement)
            : base(movement)
        {
        }

        public SimpleBalance Balance
        {
            get => _balance;
            set
            {
                // The balance's account becomes the open item, which re-runs ExamineOpenItem. The
                // value must be a LanvaVan.Base.Lib.Balance or the cast throws, and null clears
                // the open item. The amount check runs last, after _balance is stored.
                OpenItem = (IOpenItemAccount)((LanvaVan.Base.Lib.Balance)value)?.Account;
                _balance = value;
                ExamineBalance();
            }
        }

        public bool HintAccountNameFound { get; private set; }

        public bool HintAccountNamePartialFound { get; private set; }

        public bool HintAccountNameWordFound { get; private set; }

        public bool HintAccountNameWordFoundMultiple { get; private set; }

        public bool HintAccountNumberFound { get; private set; }

        public bool HintBankContactFound { get; private set; }

        public bool HintIsNearExpectedClearingDate { get; private set; }

        public bool HintNoBankAccountsToMatch { get; private set; }

        public bool HintOpenItemNameFound { get; private set; }

        public bool HintOpenItemNameWordFound { get; private set; }

        public bool HintOpenItemNumberFound { get; private set; }

        public bool HintOpenItemSubtotalMatched { get; private set; }

        public IMainAccount MainAccount { get; private set; }

        public IOpenItemAccount OpenItem
        {
            get => _openItem;
            set
            {
                // Setting re-evaluates every open-item hint; null sets them all to false.
                _openItem = value;
                ExamineOpenItem();
            }
        }

        public override decimal Rating
        {
            // Weighted sum of the hints. Example: account number and name found (.25 + .05), open
            // item number and name found (.20), amount matched (.30) near the expected date (.10)
            // and bank contact found (.09) give .99.
            get
            {
                decimal result = 0;

                if (HintAccountNumberFound || HintAccountNameFound)
                {
                    result += .25m;

                    if (HintAccountNumberFound && HintAccountNameFound)
                    {
                        result += .05m;
                    }

                    // The word and partial bonuses only add when the full name was not found,
                    // since a full-name hit also sets both flags.
                    if (!HintAccountNameFound)
                    {
                        if (HintAccountNameWordFound)
                        {
                            result += .03m;
                        }
                        else if (HintAccountNamePartialFound)
                        {
                            result += .01m;
                        }
                    }
                }
                else if (HintAccountNameWordFound)
                {
                    result += HintAccountNameWordFoundMultiple ? .20m : .10m;
                }
                else if (HintAccountNamePartialFound)
                {
                    result += .05m;
                }

                if (HintOpenItemNumberFound && HintOpenItemNameFound)
                {
                    result += .20m;
                }
                else if (HintOpenItemNumberFound || HintOpenItemNameFound)
                {
                    result += .15m;
                }
                else if (HintOpenItemNameWordFound)
                {
                    result += .10m;
                }

                // The date bonus only counts on top of an exact amount match.
                if (HintOpenItemSubtotalMatched)
                {
                    result += .30m;

                    if (HintIsNearExpectedClearingDate)
                    {
                        result += .10m;
                    }
                }

                if (OpenItem is null)
                {
                    result += .01m;
                }

                if (HintBankContactFound)
                {
                    result += .09m;
                }
                else if (HintNoBankAccountsToMatch)
                {
                    result += .01m;
                }

                return result;
            }
        }

        public AccountEvidence Clone()
        {
            return new AccountEvidence(Movement)
            {
                HintAccountNumberFound = HintAccountNumberFound,
                HintAccountNameFound = HintAccountNameFound,
                HintAccountNameWordFound = HintAccountNameWordFound,
                HintAccountNameWordFoundMultiple = HintAccountNameWordFoundMultiple,
                HintBankContactFound = HintBankContactFound,
                HintOpenItemSubtotalMatched = HintOpenItemSubtotalMatched,
                HintOpenItemNumberFound = HintOpenItemNumberFound,
                HintIsNearExpectedClearingDate = HintIsNearExpectedClearingDate,
                HintNoBankAccountsToMatch = HintNoBankAccountsToMatch,
                HintAccountNamePartialFound = HintAccountNamePartialFound,
                MainAccount = MainAccount,
                OpenItem = OpenItem,
                _purposeChunks = _purposeChunks
            };
        }

        /// <summary>
        /// Searches of five or more characters match inside any token, while shorter ones must
        /// equal a whole token. So a short number such as 4711 does not match within 47112. Both
        /// comparisons are case-sensitive.
        /// </summary>
        private bool ChunksContains(string search)
        {
            if (search.Length >= 5)
            {
                return _purposeChunks.Any(chunk => chunk.Contains(search));
            }
            else
            {
                return _purposeChunks.Contains(search);
            }
        }

        /// <summary>
        /// Case-insensitive substring test using invariant lower-casing.
        /// </summary>
        private static bool Contains(string s, string search)
        {
            return s.ToLowerInvariant().Contains(search.ToLowerInvariant());
        }

        /// <summary>
        /// A full-name hit means the sender and the account name contain each other in either
        /// direction, ignoring case, or the name appears in the purpose. Otherwise only words
        /// longer than five characters are compared. A shared word sets the word hint, and partial
        /// also accepts a long word from one side found inside the other name. Example: sender
        /// 'Mueller Bau' and account 'Bauhaus Mueller' share 'mueller', which sets both word and
        /// partial.
        /// </summary>
        private void ExamineAccountName()
        {
            string sender = Movement.CorrespondentName;

            if (string.IsNullOrWhiteSpace(MainAccount.Name))
            {
                HintAccountNameFound = false;
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(sender) && (Contains(sender, MainAccount.Name) || Contains(MainAccount.Name, sender)))
                {
                    HintAccountNameFound = true;
                }
                else
                {
                    HintAccountNameFound = PurposeLinesContains(MainAccount.Name);
                }
            }

            // A full hit implies the weaker hints; the multiple-word hint keeps its previous
            // value.
            if (HintAccountNameFound)
            {
                HintAccountNameWordFound = HintAccountNamePartialFound = true;
                return;
            }

            var words = MainAccount.Name.Split(' ').Where(c => c.Length > 5).Select(c => c.ToLowerInvariant()).ToList();
            var words2 = Movement.CorrespondentName.Split(' ', '\n').Where(c => c.Length > 5).Select(c => c.ToLowerInvariant()).ToList();
            HintAccountNameWordFound = words.Intersect(words2).Any();
            HintAccountNameWordFoundMultiple = words.Intersect(words2).AreMultiple();
            HintAccountNamePartialFound = HintAccountNameWordFound || words.Any(c => Contains(sender, c)) || words2.Any(c => Contains(MainAccount.Name, c));
        }

        private void ExamineAccountNumber()
        {
            // Needs a non-blank account number that appears in the purpose.
            HintAccountNumberFound = !string.IsNullOrWhiteSpace(MainAccount.Number) && PurposeLinesContains(MainAccount.Number);
        }

        private void ExamineBalance()
        {
            // Requires exact equality of the balance amount and the movement amount, sign
            // included.
            HintOpenItemSubtotalMatched = Balance != null && Balance.Amount == Movement.Amount;
        }

        /// <summary>
        /// With no open item, every open-item hint is false. Name words must be longer than five
        /// characters and must not equal the common invoice token, compared before lower-casing.
        /// </summary>
        private void ExamineOpenItem()
        {
            var words = OpenItem is null ? new List<string>() : OpenItem.Name.Split(' ').Where(c => c.Length > 5 && IsNotCommonToken(c)).Select(c => c.ToLowerInvariant()).ToList();
            HintOpenItemNumberFound = OpenItem is null ? false : !string.IsNullOrWhiteSpace(OpenItem.Number) && PurposeLinesContains(OpenItem.Number);
            HintOpenItemNameFound = OpenItem is null ? false : !string.IsNullOrWhiteSpace(OpenItem.Name) && PurposeLinesContains(OpenItem.Name);
            HintOpenItemNameWordFound = OpenItem is null ? false : words.Any(PurposeLinesContains);
            HintIsNearExpectedClearingDate = OpenItem is null ? false : IsNearExpectedClearingDate();
        }

        private bool IsNotCommonToken(string token)
        {
            if (token == Resources.OpenItemNameCommonTokenInvoice)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The expected clearing date is TermsStart plus the current term's days. Example: a 14-day
        /// term puts it 14 days after TermsStart, so an entry 20 days after TermsStart is 6 days
        /// off and counts, while 30 or more days off does not. TimeSpan.Days drops partial days.
        /// </summary>
        private bool IsNearExpectedClearingDate()
        {
            DateTime expectedClearingDate = OpenItem.TermsStart;
            expectedClearingDate = expectedClearingDate.AddDays(OpenItem.GetCurrentTerm().GetIfNotNull(t => t.Days));
            return Math.Abs(expectedClearingDate.Subtract(Movement.EntryDate).Days) < _MAX_EXPECTED_DIFF_DATE;
        }

        /// <summary>
        /// Searches without whitespace go through the tokens; searches containing whitespace are
        /// tested as a substring of the whole purpose.
        /// </summary>
        private bool PurposeLinesContains(string search)
        {
            if (!search.Any(char.IsWhiteSpace))
            {
                return ChunksContains(search);
            }
            else
            {
                return Movement.Purpose.Contains(search);
            }
        }
    }
}
