using System.Collections.Generic;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Die Potenzmenge einer Menge: alle ihre Teilmengen. </summary>
    public interface IPowerSet<T> : IEnumerable<IEnumerable<T>>
    {
    }
}
