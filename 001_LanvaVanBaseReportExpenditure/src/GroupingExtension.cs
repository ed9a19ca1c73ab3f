/*
 * Classifies Grouping values into standard and additional-by-main-account variants, each with or
 * without open item details, and derives an outline level and a caption suffix from them.
 */
namespace LanvaVan.Base.ReportExpenditure
{
   using MelnoFen.Lib;
   using Properties;

   public static class GroupingExtension
   {
      /// <summary>
      /// Standard groupings stay at the given level and all others sit one deeper, e.g. default 2
      /// gives 3 for AdditionalByMainAccount.
      /// </summary>
      public static int GetOutlineLevel(this Grouping grouping, int @default)
      {
         if (grouping.IsStandardGrouping())
            return @default;

         return @default + 1;
      }

      public static bool IsAdditionalByMainAccountGrouping(this Grouping grouping) =>
         grouping == Grouping.AdditionalByMainAccount || grouping == Grouping.AdditionalByMainAccountWithoutOpDetails;

      public static bool IsGroupingWithOpDetails(this Grouping grouping) =>
         grouping == Grouping.Standard || grouping == Grouping.AdditionalByMainAccount;

      public static bool IsStandardGrouping(this Grouping grouping) =>
         (grouping == Grouping.Standard) || (grouping == Grouping.StandardWithoutOpDetails);

      public static string ToTextGrouping(this Grouping grouping)
      {
         // Suffixes start with a space so they can be appended to a title; plain Standard and
         // unknown values add nothing.
         switch (grouping)
         {
            case Grouping.Standard:
               return string.Empty;

            case Grouping.StandardWithoutOpDetails:
               return $" {grouping.ToDisplayName()}";

            case Grouping.AdditionalByMainAccount:
            case Grouping.AdditionalByMainAccountWithoutOpDetails:
               return $" {Resources.TextGroupingAdditional} {grouping.ToDisplayName()}";

            default:
               return string.Empty;
         }
      }
   }
}
