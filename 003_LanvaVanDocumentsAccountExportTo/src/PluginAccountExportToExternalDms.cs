/*
 * Adds an "export to external DMS" action to main and internal account types, which sends their
 * accounts, sorted by number, to PluginFacade.ExportLookup. The action is offered only when the
 * external DMS setting is on and the account type carries the matching tag. Init must run first,
 * because it registers the observer that reads that setting. The accounts exported are unlocked
 * accounts of every type with the tag, unless they are marked not to be provided, plus unlocked
 * accounts of other types that are explicitly marked for export.
 */
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;
using LanvaVan.Base.Lib;
using LanvaVan.Documents.Lib;
using LanvaVan.Documents.AccountExportToExternalDms.Properties;
using LanvaVan.MelnoFen.Lib;
using LanvaVan.MelnoFen.Lib.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Documents.AccountExportToExternalDms
{
    [ContextFunction(typeof(IMainAccountType),   Caption = "GetCaption", Rank = "z90_account_export_to_external_dms", Category = ContextFunctionCategory.Application)]
    [ContextFunction(typeof(IInternalAccountType), Caption = "GetCaption", Rank = "z91_account_export_to_external_dms", Category = ContextFunctionCategory.Application)]
    public class PluginAccountExportToExternalDms : Plugin
    {
        private const string KreditorAccountTag = "Kreditoren";
        private const string KostenstelleAccountTag = "Kostenstellen";

        #region We use the following dependencies
        [Requirement] public IPluginFacade PluginFacade { get; set; }
        [Requirement] public IPluginModelFacade PluginModelFacade { get; set; }
        [Requirement] public IPluginSettingsManagement PluginSettingsManagement { get; set; }
        #endregion
        /// <summary>
        /// Stays false until the settings load completes, so both CanExecute overloads report false
        /// before then.
        /// </summary>
        private bool _isExternalDms;

        #region Methods
        public bool CanExecute(IMainAccountType accountType)
        {
            return _isExternalDms &&  accountType.HasTag(KreditorAccountTag);
        }

        public bool CanExecute(IInternalAccountType accountType)
        {
            return _isExternalDms && accountType.HasTag(KostenstelleAccountTag);
        }

        public void Execute(IMainAccountType accountType)
        {
            // The lookup tag becomes "Kreditoren" only when the type has that tag, and otherwise
            // keeps its initial value.
            var tag = string.Empty;
            if (accountType.HasTag(KreditorAccountTag))
            {
                tag = "Kreditoren"; 
            }
            ExportAccounts(accountType, tag);
        }
        /// <summary>
        /// No tag check here; the Kostenstellen tag is always passed.
        /// </summary>
        public void Execute(IInternalAccountType accountType)
        {
            ExportAccounts(accountType, KostenstelleAccountTag);
        }

        /// <summary>
        /// OfType keeps only accounts that implement INumberNameDescriptionObject, and .Result
        /// blocks until the export task finishes and yields its bool.
        /// </summary>
        private bool ExportAccounts(IAccountType accountType, string tag)
        {
            var accountsToExport = GetAccountsToExport(accountType).OrderBy(a => a.Number);
            return PluginFacade.ExportLookup(accountsToExport.OfType<INumberNameDescriptionObject>().ToArray(), tag).Result;
        }

        /// <summary>
        /// Joins two sets: accounts of types that have the tag, and explicitly marked accounts from
        /// types without it. Any other kind of account type yields an empty list.
        /// </summary>
        private IEnumerable<IAccount> GetAccountsToExport(IAccountType accountType)
        {
           
            var accountsToExist = new List<IAccount>();
            if (accountType is IMainAccountType)
            {
                accountsToExist.AddRange(GetAccountsToExport(accountType, KreditorAccountTag));
                accountsToExist.AddRange(GetAccountsToExportExplizit(accountType, KreditorAccountTag, "explizit Kreditor / Lieferant"));
            }
            else if (accountType is IInternalAccountType)
            {
                accountsToExist.AddRange(GetAccountsToExport(accountType, KostenstelleAccountTag));
                accountsToExist.AddRange(GetAccountsToExportExplizit(accountType, KostenstelleAccountTag, "explizit Kost1"));
            }
            return accountsToExist;
            
        }
        /// <summary>
        /// Scans every available account type of the client, not only those of the caller's kind,
        /// and keeps the types that have the tag.
        /// </summary>
        private IEnumerable<IAccount> GetAccountsToExport(IAccountType accountType, string tag)
        {
            var accountsToExport = new List<IAccount>();
            accountsToExport.AddRange(accountType.MandatoryClient.GetAvailableAccountTypes().Where(at => at.HasTag(tag)).SelectMany(at => at.GetAvailableAccounts().Where(IsCandidateToExport)));
            return accountsToExport;
        }
        /// <summary>
        /// Excludes the types that have the tag, so an account of a type the previous method
        /// already covered is not picked up here. The only accounts taken are those whose DMS tag
        /// holds the given value.
        /// </summary>
        private IEnumerable<IAccount> GetAccountsToExportExplizit(IAccountType accountType, string tagAccountType, string tagValueExportAccountToExternalDms)
        {
            if (accountType is IMainAccountType)
            {
                return accountType.MandatoryClient.GetAvailableMainTypes().
                    WhereNot(at => at.HasTag(tagAccountType)).SelectMany(at => at.GetAvailableAccounts().
                    Where(a => IsCandidateToExportExplizit(a, tagValueExportAccountToExternalDms)));
            }
            else if (accountType is IInternalAccountType)
            {
              return accountType.MandatoryClient.GetAvailableInternalTypes().
                WhereNot(at => at.HasTag(tagAccountType)).SelectMany(at => at.GetAvailableAccounts().
                Where(a => IsCandidateToExportExplizit(a, tagValueExportAccountToExternalDms)));

            }
            return new IAccount[] { };
        }
        /// <summary>
        /// Default is opt-out: an unlocked account is exported unless its DMS tag holds "nicht
        /// bereitstellen".
        /// </summary>
        private static bool IsCandidateToExport(IAccount account)
        {
            return !account.IsLocked && !account.HasTag("Bereitstellung Konto für externes DMS", "nicht bereitstellen");
        }
        /// <summary>
        /// Opt-in: the account must be unlocked and its DMS tag must hold exactly tagValue.
        /// </summary>
        private static bool IsCandidateToExportExplizit(IAccount account, string tagValue)
        {
            return !account.IsLocked && account.HasTag("Bereitstellung Konto für externes DMS", tagValue);
        }
        #endregion

        #region ContextFunction
        public string GetCaption(IMainAccountType accountType)
        {
            return Resources.Caption;
        }

        public string GetCaption(IInternalAccountType accountType)
        {
            return Resources.Caption;
        }
        #endregion
        #region Lifecycle
        public override void Init()
        {
            base.Init();
            // Without this registration _isExternalDms never becomes true and the action is never
            // offered.
            PluginModelFacade.ObserveInitialLoadComplete<LanvaVan.MelnoFen.Lib.Setting>(ObserveInitialLoadCompleteSetting);
        }

        private void ObserveInitialLoadCompleteSetting(object sender, EventArgs e)
        {
            // Only the exact string "1" turns the feature on; any other value, including a missing
            // one, leaves it off.
            _isExternalDms = PluginSettingsManagement.GetValue("LanvaVan.Documents.ExternalDms") == "1";
        }
        #endregion
    }
}
