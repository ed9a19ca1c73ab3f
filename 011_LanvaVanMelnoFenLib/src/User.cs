/*
 * A user identified by a login that cannot change after construction. Forename, surname and
 * password hash are read through FromLastData from the UserData records kept by the base class,
 * with string.Empty as the fallback value. The display strings fall back to the login when both
 * names are empty. As INumberNameDescriptionObject, the login serves as Number and ToString serves
 * as Name.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text;
using LanvaVan.MelnoFen.Lib.Properties;

namespace LanvaVan.MelnoFen.Lib
{
    public class User : UserDeletableObject<UserData>, INumberNameDescriptionObject
    {
        public const Int32 ID_DEFAULT_USER = 1;

        private readonly String _login;

        public User(string login)
        {
            Condition.ArgumentIsNotNull(login, "login");

            _login = login;
        }

        public String ForeName
        {
            get
            {
                return FromLastData(d => d.ForeName, string.Empty);
            }
        }

        /// <summary>
        /// True when the creating user, compared with ==, is this same user.
        /// </summary>
        public Boolean IsAdmin
        {
            get
            {
                return UserCreation == this;
            }
        }

        [Display(ResourceType = typeof(Resources), Name= "DisplayNameLogin")]
        public String Login
        {
            get { return _login; }
        }

        public String Passhash
        {
            get
            {
                return FromLastData(d => d.PassHash, string.Empty);
            }
        }

        public String SurName
        {
            get
            {
                return FromLastData(d => d.SurName, string.Empty);
            }
        }

        /// <summary>
        /// Takes a login of at most 32 characters, pads it with '#' to 32 characters and appends
        /// the password. For example, "abc" becomes "abc" followed by 29 '#' characters and then
        /// the password. That string goes to Util.Sha1Base64, and the first 27 characters of the
        /// result are kept.
        /// </summary>
        public static string CalculateHash(string login, string password)
        {
            Condition.ArgumentIsNotNull(login, "login", "Der Login darf nicht null sein");
            Condition.ArgumentIs(login, l => l.Length <= 32, "login", "Der Login darf höchstens 32 Zeichen lang sein.");
            Condition.ArgumentIsNotNull(password, "password", "Das Passwort darf nicht null sein");

            return Util.Sha1Base64(login.PadRight(32, '#') + password).Substring(0, 27);
        }

        /// <summary>
        /// Uses the "Login: " form only when both names are empty; otherwise the names form is
        /// used.
        /// </summary>
        public override string ToString()
        {
            var surname = SurName;
            var forename = ForeName;

            if (string.IsNullOrEmpty(surname) && string.IsNullOrEmpty(forename))
            {
                return ToStringLogin();
            }

            return ToStringNames();
        }

        private string ToStringLogin()
        {
            return "Login: " + Login;
        }

        /// <summary>
        /// Joins the names as "S, F" when both are present. Otherwise plain concatenation returns
        /// the one that is present, or an empty string.
        /// </summary>
        private string ToStringNames()
        {
            if (!string.IsNullOrEmpty(SurName) && !string.IsNullOrEmpty(ForeName))
            {
                return SurName + ", " + ForeName;
            }
            return SurName + ForeName;
        }

        /// <summary>
        /// With names, gives "S, F, Login: x"; without names, gives only "Login: x". AppendLine
        /// adds a line terminator at the end either way.
        /// </summary>
        public string ToStringLong()
        {
            var stringBuilder = new StringBuilder();
            var bezeichnung = ToStringNames();
            stringBuilder.Append(bezeichnung);
            if (bezeichnung.Length > 0)
            {
                stringBuilder.Append(", ");
            }
            stringBuilder.AppendLine(ToStringLogin());
            return stringBuilder.ToString();

        }

        #region INumberNameDescriptionObject Members

        public string Description
        {
            get { return string.Empty; }
        }

        public string Name
        {
            get { return this.ToString(); }
        }

        public string Number
        {
            get { return Login; }
        }

        #endregion
    }
}
