/*
 * Holds one element of a Setting's value: its position in the array, its text, and the owning
 * setting.
 */
namespace LanvaVan.MelnoFen.Lib
    {
    #region Usings

    #endregion

    public class SettingData : UserCreatedObject
        {
        public SettingData(Setting parent, int arrayIndex, string value)
            {
            Condition.ArgumentIsNotNull(parent, "parent");
            // The index must not be negative; Setting.GetValues treats index 0 as the start of a
            // new array.
            Condition.ArgumentIsInRangeIf(arrayIndex, arrayIndex >= 0, "arrayIndex");

            Parent = parent;
            ArrayIndex = arrayIndex;
            // A null value is allowed, and GetValues leaves it out.
            Value = value;
            }

        #region Properties

        public int ArrayIndex { get; protected set; }

        public Setting Parent { get; protected set; }

        public string Value { get; protected set; }

        #endregion
        }
    }
