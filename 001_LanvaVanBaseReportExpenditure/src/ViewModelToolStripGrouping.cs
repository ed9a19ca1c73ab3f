/*
 * Holds the selected Grouping and keeps it in step with an optional control: attaching a control
 * adopts its grouping, and later changes are pushed to it.
 */
namespace LanvaVan.Base.ReportExpenditure
{
   using MelnoFen.Lib;

   public class ViewModelToolStripGrouping : TemplateModel
   {
      private IControlGrouping _control;

      private Grouping _grouping;

      public IControlGrouping Control
      {
         get { return _control; }
         set
         {
            if (_control != value)
            {
               _control = value;
               OnPropertyChanged(nameof(Control));

               if (_control != null)
                  SetGroupingLikeControl();
            }
         }
      }

      public Grouping Grouping
      {
         get { return _grouping; }
         set
         {
            if (_grouping != value)
            {
               _grouping = value;
               // The control is updated before PropertyChanged is raised, so listeners see both in
               // agreement; on attach, the value read from the control is written back to it.
               SetGroupingToControl();

               OnPropertyChanged(nameof(Grouping));
            }
         }
      }

      private void SetGroupingLikeControl()
      {
         Grouping = Control.Grouping;
      }

      private void SetGroupingToControl()
      {
         if (Control != null)
            Control.Grouping = Grouping;
      }
   }
}
