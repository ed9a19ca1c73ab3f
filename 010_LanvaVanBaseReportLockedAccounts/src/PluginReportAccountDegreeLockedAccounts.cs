/*
 * Builds a read-only report of the current mandatory client's locked accounts, limited to one
 * account degree. Each account type with at least one locked account is shown as a yellow row,
 * followed by its locked accounts sorted by number. FillControl rebuilds the rows from scratch,
 * and setting AccountDegree refills them at once when a context object is present. PrepareControl
 * and UnPrepareControl attach and detach the export and print handlers in mirrored order. The
 * report is never modified or savable, so Save throws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using LanvaVan.Base.Lib;
using LanvaVan.Base.ReportLockedAccounts.Properties;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.ReportLockedAccounts
{
  public class PluginReportAccountDegreeLockedAccounts : TemplatePluginControlContext<
    IMandatoryClient,
    ControlReportNumberNameDescriptionObjects>, IPluginManagementControlMandatoryClient
  {
    public PluginReportAccountDegreeLockedAccounts()
      : base()
    {
      // The default degree is set directly on the field, so the property setter and its refill do
      // not run during construction.
      _accountDegree = AccountDegree.Contrahierter;
      Caption = Resources.Caption;
      Rank = 10;
    }

    private AccountDegree _accountDegree;
    protected override void FillControl()
    {
      BaseControl.AllowExport = false;
      BaseControl.AllowPrint = false;
      BaseControl.AllowSort = false;

      // Clearing first means a refill, for example after a degree change, replaces the rows
      // instead of appending duplicates.
      BaseControl.Clear();

      List<IAccountType> toBackgroundColor = new List<IAccountType>();

      foreach (var accountType in Current.GetAvailableAccountTypesByDegree(AccountDegree))
      {
        // Types with no locked account are skipped, so the report has no empty header rows.
        if (accountType.GetAvailableAccounts().Any(a => a.IsLocked))
        {
          // The type row goes in before its accounts, so each group reads as a header followed by
          // its members.
          BaseControl.Add(accountType);
          toBackgroundColor.Add(accountType);
          BaseControl.Add(accountType.GetAvailableAccounts().Where(a => a.IsLocked)
            .OfType<INumberNameDescriptionObject>()
            .OrderBy(a => a.Number).ToArray());
        }
      }
      // SetBackColor is only called when at least one type row was added.
      if (toBackgroundColor.Any())
      {
        BaseControl.SetBackColor(toBackgroundColor, Color.Yellow);
      }
    }

    protected override bool IsModified()
    {
      return false;
    }

    protected override bool IsSavable()
    {
      return false;
    }

    protected override void PrepareControl()
    {
      BaseControl.DemandExport += BaseControl_DemandExport;
      BaseControl.DemandPrint += BaseControl_DemandPrint;
    }

    protected override void Save()
    {
      throw new InvalidOperationException();
    }

    protected override void UnPrepareControl()
    {
      BaseControl.DemandPrint -= BaseControl_DemandPrint;
      BaseControl.DemandExport -= BaseControl_DemandExport;
    }

    private void BaseControl_DemandExport(object sender, EventArgs e)
    {
    }

    private void BaseControl_DemandPrint(object sender, EventArgs e)
    {
    }

    public AccountDegree AccountDegree
    {
      get
      {
        return _accountDegree;
      }
      set
      {
        // Assigning the current value again does nothing and triggers no refill.
        if (value != _accountDegree)
        {
          _accountDegree = value;
          // Without a context object there is nothing to read, so the new degree is only stored
          // and is used on the next fill.
          if (Current != null)
          {
            FillControl();
          }
        }
      }
    }
  }
}
