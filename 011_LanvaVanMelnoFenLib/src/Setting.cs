/*
 * Holds a named setting of a user whose value is stored as versioned data entries, each carrying
 * an array index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.MelnoFen.Lib
    {
    #region Usings

    #endregion

    public class Setting : VersionedDataObject<SettingData>
        {
        public string Name { get; protected set; }

        public User User { get; protected set; }

        public Setting(string name, User user)
            {
            Name = name;
            User = user;
            }

        /// <summary>
        /// Returns the latest array value: it starts at the last entry with ArrayIndex 0 and takes
        /// that entry and all later ones, skipping null values. Example: indices 0, 1, 0, 1 with
        /// values a, b, c, d give c, d. Without data the result is an empty array.
        /// </summary>
        public string[] GetValues()
            {
            if (!HasData)
                {
                return Array.Empty<string>();
                }

            List<SettingData> data = Data;

            int index = data.FindLastIndex(d => d.ArrayIndex == 0);
            List<string> result = new List<string>();
            for (int i = index; i < data.Count; i++)
                {
                if (data[i].Value != null)
                    {
                    result.Add(data[i].Value);
                    }
                }

            return result.ToArray();
            }
        }
    }
