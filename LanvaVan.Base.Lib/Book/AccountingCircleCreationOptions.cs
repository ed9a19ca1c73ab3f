using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Book.Lib
{
    public class AccountingCircleCreationOptions
    {
        public AccountingCircleCreationOptions(User userCreation)
        {
            UserCreation = userCreation;
        }

        /// <summary> Der Benutzer, dem der neue Kreis gehört. </summary>
        public User UserCreation { get; }

        /// <summary> Für dynamische offene Posten der Quelle immer neue anlegen. </summary>
        public bool EnforceCreateDynamicOpenItem { get; set; }

        /// <summary> Auch gespeicherte offene Posten der Quelle durch neue ersetzen. </summary>
        public bool ExcludeExistingOpenItems { get; set; }
    }
}
