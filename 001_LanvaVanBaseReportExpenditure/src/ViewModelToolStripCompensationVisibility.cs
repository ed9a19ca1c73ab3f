/*
 * Keeps three toolbar flags and a combined CompensationVisibility value in step, and mirrors that
 * value to an optional attached control. Changing a flag rewrites the combined value through Set,
 * whose setter then re-derives all three flags. The flag setters push the value to the control on
 * every assignment, even an unchanged one. Attaching a control pulls its value into the model
 * first.
 */
namespace LanvaVan.Base.ReportExpenditure
{
   using MelnoFen.Lib;

   public class ViewModelToolStripCompensationVisibility : TemplateModel
   {
      /// <summary>
      /// The initial state agrees with the combined value: only ClearedInPeriod is on.
      /// </summary>
      private bool _clearedInPeriod = true;
      private bool _clearedOffPeriod;
      private CompensationVisibility _compensationVisibility = CompensationVisibility.ClearedInPeriod;
      private IControlCompensationVisibility _control;
      private bool _notCleared;

      public bool ClearedInPeriod
      {
         get => _clearedInPeriod;
         set
         {
            if (_clearedInPeriod != value)
            {
               _clearedInPeriod = value;
               OnPropertyChanged(nameof(ClearedInPeriod));
               CompensationVisibility = CompensationVisibility.Set(CompensationVisibility.ClearedInPeriod, value);
            }
            SetCompensationVisibilityToControl();
         }
      }

      public bool ClearedOffPeriod
      {
         get => _clearedOffPeriod;
         set
         {
            if (_clearedOffPeriod != value)
            {
               _clearedOffPeriod = value;
               OnPropertyChanged(nameof(ClearedOffPeriod));
               CompensationVisibility = CompensationVisibility.Set(CompensationVisibility.ClearedOffPeriod, value);
            }
            SetCompensationVisibilityToControl();
         }
      }

      public CompensationVisibility CompensationVisibility
      {
         get => _compensationVisibility;
         set
         {
            if (_compensationVisibility != value)
            {
               _compensationVisibility = value;
               OnPropertyChanged(nameof(CompensationVisibility));
               // A direct assignment reaches the control only through the flag setters called
               // here, each of which pushes the value; a flag that already matches changes
               // nothing, so the recursion stops.
               SetFlagsLikeCompensationVisibility();
            }
         }
      }

      public IControlCompensationVisibility Control
      {
         get => _control;
         set
         {
            if (_control != value)
            {
               _control = value;
               OnPropertyChanged(nameof(Control));

               // The control's current value wins on attach; detaching with null leaves the model
               // unchanged.
               if (_control != null)
                  SetCompensationVisibilityLikeControl();
            }
         }
      }

      public bool NotCleared
      {
         get => _notCleared;
         set
         {
            if (_notCleared != value)
            {
               _notCleared = value;
               OnPropertyChanged(nameof(NotCleared));
               // Turning NotCleared on stores true and sets the combined value with that flag,
               // which re-applies all three flags; NotCleared already matches, so only pushes to
               // the control follow.
               CompensationVisibility = CompensationVisibility.Set(CompensationVisibility.NotCleared, value);
            }
            SetCompensationVisibilityToControl();
         }
      }

      public void SwitchClearedInPeriod()
      {
         ClearedInPeriod = !ClearedInPeriod;
      }

      public void SwitchClearedOffPeriod()
      {
         ClearedOffPeriod = !ClearedOffPeriod;
      }

      public void SwitchNotCleared()
      {
         NotCleared = !NotCleared;
      }

      private void SetCompensationVisibilityLikeControl()
      {
         CompensationVisibility = Control.CompensationVisibility;
      }

      private void SetCompensationVisibilityToControl()
      {
         if (Control != null)
            Control.CompensationVisibility = CompensationVisibility;
      }

      private void SetFlagsLikeCompensationVisibility()
      {
         var visibility = CompensationVisibility;

         // The combined value is already stored, so a flag that changes here computes Set on a
         // value already holding that flag and leaves it unchanged.
         ClearedOffPeriod = visibility.Contains(CompensationVisibility.ClearedOffPeriod);
         ClearedInPeriod = visibility.Contains(CompensationVisibility.ClearedInPeriod);
         NotCleared = visibility.Contains(CompensationVisibility.NotCleared);
      }
   }
}
