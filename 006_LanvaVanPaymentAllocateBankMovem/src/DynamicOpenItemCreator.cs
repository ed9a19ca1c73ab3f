using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;
using System;
using System.Collections.Generic;

namespace LanvaVan.Payment.AllocateBankMovements
{
    /// <summary>
    /// Generates <see cref="AccountClass"/>, <see cref="IOpenItemAccount"/> and <see cref="Rule"/> objects internally.
    /// These generated objects can be accessed with properties.
    /// </summary>
    public class DynamicOpenItemCreator
    {
        private readonly List<Rule> _branchRules = new List<Rule>();
        private readonly Dictionary<IMainAccount, AccountClass> _openItemClasses = new Dictionary<IMainAccount, AccountClass>();
        private readonly List<IOpenItemAccount> _openItems = new List<IOpenItemAccount>();

        /// <summary>
        /// Gets the created open-item-classes
        /// </summary>
        public IEnumerable<AccountClass> CreatedClasses =>
            _openItemClasses.Values;

        /// <summary>
        /// Gets the created open-item-accounts
        /// </summary>
        public IEnumerable<IOpenItemAccount> CreatedOpenItems =>
            _openItems.AsReadOnly();

        /// <summary>
        /// Gets the created open-item-rules
        /// </summary>
        public IEnumerable<Rule> CreatedRules =>
            _branchRules.AsReadOnly();

        /// <summary>
        /// Creates a new <see cref="IOpenItemAccount"/>.
        /// If there isn't an <see cref="AccountClass"/> for the open items, it will be created too.
        /// On creating a new account (and maybe class), they are saved in separated collections.
        /// The open-item-class will be added to the internal collection if the <see cref="IMainAccount"/> doesn't has a generated class already.
        /// </summary>
        /// <param name="mainAccount">Will be used for <see cref="AccountClass"/> and account-type</param>
        /// <param name="number">Open-item-account-number</param>
        /// <param name="name">Open-item-account-name</param>
        /// <param name="description">Open-item-account-description</param>
        /// <returns><see cref="IOpenItemAccount"/> with configured Account-Data</returns>
        public IOpenItemAccount CreateOpenItem(IMainAccount mainAccount, string number, string name, string description)
        {
            Condition.ArgumentIsNotNull(mainAccount, nameof(mainAccount));
            // Main accounts without open items are rejected before anything is created, so a
            // failed call leaves all collections unchanged.
            Condition.ArgumentIs(mainAccount, m => m.UseOpenItems, nameof(mainAccount), "Das Hauptkonto führt keine Offenen Posten.");
            var openItemAccount = new OpenItemAccount(GetOrCreateOpenItemClass(mainAccount));
            // The account is recorded before its rule and data are attached, so if a later step
            // throws it is still listed in CreatedOpenItems.
            _openItems.Add(openItemAccount);
            // Each call creates one new rule linking the main account to the new open item; a
            // repeated number or name still gets a separate account and rule.
            var openItemRule = new Rule(RuleType.OpenItem, mainAccount, openItemAccount);
            openItemAccount.Add(openItemRule);
            _branchRules.Add(openItemRule);
            // The account data is dated today and takes its category from the main account.
            openItemAccount.Add(new AccountData(openItemAccount, number, name, description, DateTime.Today, mainAccount.Category, SubtotalCondition.Debit, false, true, true));
            return openItemAccount;
        }

        /// <summary>
        /// Remove all internal collections content
        /// </summary>
        public void Clear()
        {
            // Only the collections are emptied; the created classes, accounts and rules themselves
            // are left as they are.
            _openItemClasses.Clear();
            _openItems.Clear();
            _branchRules.Clear();
        }

        /// <summary>
        /// Get the open-item-class of <see cref="IMainAccount"/>, if not exists, then create new
        /// </summary>
        /// <param name="mainAccount">Will be used for class and account-type</param>
        /// <returns><see cref="AccountClass"/> of <see cref="IMainAccount.OpenItemClass"/> or the generated one</returns>
        private AccountClass GetOrCreateOpenItemClass(IMainAccount mainAccount)
        {
            // A class already on the main account always wins, so such a class is never stored in
            // the created-classes collection and Clear never drops it.
            AccountClass openItemClass = mainAccount.OpenItemClass;
            if (openItemClass != null)
            {
                return openItemClass;
            }
            // Reusing the cached class means several open items for the same main account share
            // one generated class instead of each getting its own.
            if (_openItemClasses.ContainsKey(mainAccount))
            {
                openItemClass = _openItemClasses[mainAccount];
            }
            else
            {
                // The cast assumes every main account's Type is an IMainAccountType; any other
                // type throws InvalidCastException here.
                openItemClass = new AccountClass(((IMainAccountType)mainAccount.Type).OpenItemAccountType);
                _openItemClasses.Add(mainAccount, openItemClass);
            }
            return openItemClass;
        }
    }
}
