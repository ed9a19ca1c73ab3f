/*
 * Reads typed payloads from a Windows Forms data object. GetDataPresent<T> reports whether any
 * format holds a T, and GetData<T> returns default(T) unless that check passes. It then fetches by
 * the type's full name and otherwise falls back to the first T found across all formats. Both
 * methods turn an InvalidCastException into default(T) or false.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{

    public static class IDataObjectExtension
    {
        #region Methods

        public static T GetData<T>(this IDataObject dataObject)
        {
            try
            {
                if (!(dataObject.GetDataPresent<T>()))
                {
                    return default(T);
                }

                var ret = dataObject.GetData(typeof(T).FullName);

                return ret.IsNotNull()
                           ? (T)ret
                           : dataObject.GetFormats().Select(dataObject.GetData).OfType<T>().FirstOrDefault();
            }
            catch (InvalidCastException)
            {
                return default(T);
            }
        }

        public static bool GetDataPresent<T>(this IDataObject dataObject)
        {
            var t = typeof(T);

            try
            {
                // Every format's data is fetched and tested for type T before the type-based
                // format check runs.
                if (dataObject.GetFormats().Select(dataObject.GetData).OfType<T>().Any())
                {
                    return true;
                }

                if (dataObject.GetDataPresent(t))
                {
                    return true;
                }

                return false;
            }
            catch (InvalidCastException)
            {
                return false;
            }
        }

        #endregion
    }

}
