/*
 * Shows a banking contact through its newest stored FinTS data. Each property and
 * GetSupportedAccounts reads through FromLastData into a BankingContactFinTsData, and ToString
 * shows the contact name.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using LanvaVan.Base.Lib;
using Subsembly.FinTS;

namespace LanvaVan.Payment.Lib
{
    public sealed class BankingContactFinTs: BankingContact<BankingContactFinTsData>
    {
        #region Constructors

        public BankingContactFinTs(IMandatoryClient mandatoryClient) : base(mandatoryClient)
        {
        }

        #endregion

        #region Properties

        public FinContact FinContact
        {
            get { return FromLastData(d => d.FinContact); }
        }

        /// <summary>
        /// The label comes from the resource key DisplayNameName.
        /// </summary>
        [Display(ResourceType = typeof(Properties.Resources), Name = "DisplayNameName")]
        public string Name
        {
            get { return FromLastData(d => d.Name); }
        }

        #endregion

        #region Methods

        public override string ToString()
        {
            return Name;
        }

        public List<BankContactFinTs> GetSupportedAccounts()
        {
            // ToList gives the caller its own list.
            return FromLastData(d => d.GetSupportedAccounts()).ToList();
        }

        #endregion
    }
}
