using System;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Everything (3) equals Initial | Addition, and Nothing (0) means no flag is set. RenewSource
    /// hands over all available objects again whenever objects are created or deleted.
    /// </summary>
    [Flags]
    public enum AddDataEnum
    {
        Nothing = 0,
        Initial = 1,
        Addition = 2,
        Everything = 3,
        RenewSource = 4
    }
}
