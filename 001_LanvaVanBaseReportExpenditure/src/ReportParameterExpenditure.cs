/*
 * Carries the expenditure report's settings as settable properties on top of
 * ReportParameterDefault, with no logic of its own; the two filter lists stay null until assigned.
 */
namespace LanvaVan.Base.ReportExpenditure
{
   using System;
   using System.Collections.Generic;
   using System.Windows.Forms;
   using LanvaVan.Base.Lib;

   public sealed class ReportParameterExpenditure : ReportParameterDefault
   {
      public IAccountType AccountType { get; set; }

      public DateTime? DefaultClearung { get; set; }

      public DateTime? EqualizationDate { get; set; }

      public List<IAccount> FilterLeft { get; set; }

      public List<IAccount> FilterRight { get; set; }

      public bool ReportEmptyTextIfCredit { get; set; }

      public Form ParentForm { get; set; }
   }
}
