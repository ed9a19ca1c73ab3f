/*
 * Adapts a list to the FinTS contact folder interface. Add and Remove forward to the list, and
 * Update does nothing.
 */
using System.Collections.Generic;
using Subsembly.FinTS;

namespace LanvaVan.Payment.Lib
{
    public sealed class FinContactFolder : List<FinContact>, IFinContactFolder
    {
        void IFinContactFolder.Add(FinContact aContact)
        {
            Add(aContact);
        }

        void IFinContactFolder.Update(FinContact aContact)
        {
        }

        void IFinContactFolder.Remove(FinContact aContact)
        {
            Remove(aContact);
        }
    }
}
