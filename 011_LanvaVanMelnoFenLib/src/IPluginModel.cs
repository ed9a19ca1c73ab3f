/*
 * Plugin contract managing one IIdObject entity type: load, lookup by Id, select all or by
 * predicate, insert and delete, with events for created and deleted batches and for completion of
 * the initial load.
 */
using System;
using System.Collections.Generic;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    public interface IPluginModel<TObject> : IPlugin
        where TObject : IIdObject
    {
        event EventHandler<TypedEnumerableEventArgs<TObject>> Created;

        event EventHandler<TypedEnumerableEventArgs<TObject>> Deleted;

        event EventHandler InitialLoadComplete;

        /// <summary>
        /// The params array allows calls with zero objects; the bool result reports the outcome to
        /// the caller.
        /// </summary>
        bool Delete(params TObject[] objects);

        bool ExecuteAllowDeletePredicate(params TObject[] objects);

        void Insert(params TObject[] objects);

        void Load();

        TObject Lookup(int id);

        List<TObject> Select(Predicate<TObject> p);

        List<TObject> Select();
    }
}
