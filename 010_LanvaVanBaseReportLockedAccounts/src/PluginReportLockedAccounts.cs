/*
 * Lists the locked accounts of the current account type in a read-only report control, with no
 * grouping or sorting, in the order the type returns them. The control is cleared and refilled on
 * every fill, the report is never modified or savable, and Save throws.
 */
using System;
using System.Linq;
using LanvaVan.Base.Lib;
using LanvaVan.Base.ReportLockedAccounts.Properties;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.ReportLockedAccounts
{
  public class PluginReportLockedAccounts : TemplatePluginControlContext<
    IAccountType,
    ControlReportNumberNameDescriptionObjects>, IPluginManagementControl
  {
    public PluginReportLockedAccounts()
      : base()
    {
      Caption = Resources.Caption;
      Rank = 10;
    }

    protected override void FillControl()
    {
      // Clearing first makes each fill replace the previous rows.
      BaseControl.Clear();
      // OfType drops locked accounts that do not implement INumberNameDescriptionObject rather
      // than failing the cast.
      BaseControl.Add(Current.GetAvailableAccounts().Where(a => a.IsLocked)
            .OfType<INumberNameDescriptionObject>().ToArray());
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
  }
}
