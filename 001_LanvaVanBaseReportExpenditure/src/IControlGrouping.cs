namespace LanvaVan.Base.ReportExpenditure
{
   /// <summary>
   /// Ein Steuerelement, dessen Zeilen sich nach <see cref="Grouping"/> gruppieren lassen.
   /// </summary>
   public interface IControlGrouping
   {
      Grouping Grouping { get; set; }
   }
}
