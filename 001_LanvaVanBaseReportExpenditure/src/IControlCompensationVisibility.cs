namespace LanvaVan.Base.ReportExpenditure
{
   /// <summary>
   /// Ein Steuerelement, das Buchungen nach ihrem Ausgleich ein- und ausblendet.
   /// </summary>
   public interface IControlCompensationVisibility
   {
      CompensationVisibility CompensationVisibility { get; set; }
   }
}
