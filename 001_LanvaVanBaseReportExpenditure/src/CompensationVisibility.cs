namespace LanvaVan.Base.ReportExpenditure
{
   using System;
   using System.ComponentModel.DataAnnotations;

   /// <summary>
   /// Welche Buchungen nach ihrem Ausgleich gezeigt werden; die Werte lassen sich kombinieren.
   /// </summary>
   [Flags]
   public enum CompensationVisibility
   {
      [Display(Name = "nicht ausgeglichen")]
      NotCleared = 1,

      [Display(Name = "im Zeitraum ausgeglichen")]
      ClearedInPeriod = 2,

      [Display(Name = "außerhalb des Zeitraums ausgeglichen")]
      ClearedOffPeriod = 4
   }
}
