/*
 * Dialog that wraps a report selection control and allows acceptance only while an entry is
 * selected, re-checking whenever the control signals a change.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib.Properties;

namespace LanvaVan.MelnoFen.Lib
{
	public partial class FormDialogSelectReport : FormDialog
	{
		public FormDialogSelectReport()
		{
			InitializeComponent();

			_controlReport.Changed += (a, b) => { UpdateCanAccept(); };
		}

		public int SelectedReport
		{
			get
			{
				return _controlReport.SelectedReport;
			}
		}

		public void AddRange(params string[] items)
		{
			_controlReport.AddRange(items);
		}

		protected override void UpdateCanAccept()
		{
			// A value of zero or more counts as a selection, so index 0 is accepted.
			if (SelectedReport >= 0)
			{
				CanAccept(Resources.StatusReadyToPrint);
			}
			else
			{
				CanNotAccept(Resources.StatusMissingReportSelection);
			}
		}
	}
}
