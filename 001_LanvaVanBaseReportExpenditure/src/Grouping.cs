namespace LanvaVan.Base.ReportExpenditure
{
   using System.ComponentModel.DataAnnotations;

   /// <summary>
   /// Die Gruppierung des Verwendungsnachweises: Standard oder zusätzlich nach Hauptkonto, jeweils
   /// mit oder ohne die Details der offenen Posten.
   /// </summary>
   public enum Grouping
   {
      [Display(Name = "Standard")]
      Standard = 0,

      [Display(Name = "ohne OP-Details")]
      StandardWithoutOpDetails,

      [Display(Name = "nach Hauptkonto")]
      AdditionalByMainAccount,

      [Display(Name = "nach Hauptkonto ohne OP-Details")]
      AdditionalByMainAccountWithoutOpDetails
   }
}
