using System;

namespace LanvaVan.Base.Lib
{
    /// <summary> Ein Zeitraum als Einstellung eines Fensters. </summary>
    public interface ISettingBeginEnd
    {
        DateTime? Begin { get; set; }

        DateTime? End { get; set; }
    }
}
