/*
 * Collects the reasons per circle in a dictionary keyed by the circle; only this assembly adds
 * entries, and any entry means not all circles may be booked.
 */
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Base.Lib
{
    /// <summary> Die Gründe, aus denen Kreise nicht gebucht werden dürfen, je Kreis. </summary>
    public class AccountingCircleBookingValidatorResult
    {
        private readonly Dictionary<AccountingCircle, List<string>> _errors = new Dictionary<AccountingCircle, List<string>>();

        public bool IsAnyError => _errors.Any();

        public bool AllowAllToBook => !IsAnyError;

        public IEnumerable<KeyValuePair<AccountingCircle, List<string>>> Errors => _errors.ToList();

        internal void Add(AccountingCircle circle, string error)
        {
            // The first reason for a circle creates its list; Errors later copies the pairs into a
            // new list, but the reason lists themselves are the same instances.
            if (!_errors.ContainsKey(circle))
            {
                _errors.Add(circle, new List<string>());
            }
            _errors[circle].Add(error);
        }
    }
}
