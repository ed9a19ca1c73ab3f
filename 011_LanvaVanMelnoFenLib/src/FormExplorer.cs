/*
 * Form with a left and a right panel separated by a splitter, where the left width follows a
 * weight ratio. Setting either weight, or double-clicking the splitter, recomputes the left width
 * from both panels' combined width.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace LanvaVan.MelnoFen.Lib
{
	public partial class FormExplorer : FormStandard
	{
		private int _weightLeft = 1;
		[Description("Die Gewichtung des Breitenverältnis des linken Panels")]
		[Category("Layout")]
		[DefaultValue(1)]
		public int WeightLeft
		{
			get { return _weightLeft; }
			set
			{
				_weightLeft = value;
				BalanceSplitter();
				Refresh();
			}
		}

		private int _weightRight = 2;
		[Description("Die Gewichtung des Breitenverältnis des rechten Panels")]
		[Category("Layout")]
		[DefaultValue(2)]
		public int WeightRight
		{
			get { return _weightRight; }
			set
			{
				_weightRight = value;
				BalanceSplitter();
				Refresh();
			}
		}

		public FormExplorer()
		{
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e)
		{
			// An MDI parent's icon takes precedence over a modal dialog owner's icon.
			if (MdiParent != null)
			{
				Icon = MdiParent.Icon;
			}
			else if (Modal && Owner != null)
			{
				Icon = Owner.Icon;
			}

			base.OnLoad(e);
		}

		private void Splitter_DoubleClick(object sender, EventArgs e)
		{
			BalanceSplitter();
		}

		private void BalanceSplitter()
		{
			// Example: widths 267 and 522 with weights 1:2 give 789*1/3 = 263; integer division
			// truncates.
			_panelLeft.Width = (_panelLeft.Width + _panelRight.Width) * _weightLeft / (_weightLeft + _weightRight);
		}
	}
}
