/*
 * Facade contract through which one plugin serves data operations for many entity types, each
 * picked by the generic type argument. The constraints split the methods into two tiers: Load,
 * Lookup, Select, Save, Delete<T>, ObserveCreated, ObserveInitialLoadComplete and RemoveObserver
 * need only an IIdObject class, while Default, GetAvailable, ExecuteAllowDeletePredicate,
 * ObserveDeleted and both save-and-delete pairs need IUserDeletableObject.
 */
using System;
using System.Collections.Generic;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    ///     Facade plugin which provides data for an business entity
    /// </summary>
    public interface IPluginModelFacadeBase : IPlugin
    {
        /// <summary>
        /// Also requires IDefaultObject, so only types implementing both interfaces can have a
        /// default fetched.
        /// </summary>
        TObject Default<TObject>()
            where TObject : class, IDefaultObject, IUserDeletableObject;

        bool Delete(params IUserDeletableObject[] objects);

        /// <summary>
        /// Constrained only to IIdObject, unlike the non-generic overload, which takes
        /// IUserDeletableObject instances.
        /// </summary>
        bool Delete<TObject>(params TObject[] objects)
            where TObject : class, IIdObject;

        /// <summary>
        /// Marked Obsolete, so each use raises a compiler warning; SaveAndDelete takes the same two
        /// lists in the reverse parameter order.
        /// </summary>
        [Obsolete]
        void DeleteAndSave<TObject>(List<TObject> toDelete, List<TObject> toSave)
            where TObject : class, IUserDeletableObject;

        bool ExecuteAllowDeletePredicate<TObject>(params TObject[] objects)
            where TObject : class, IUserDeletableObject;

        List<TObject> GetAvailable<TObject>()
            where TObject : class, IUserDeletableObject;

        void Load<TObject>()
            where TObject : class, IIdObject;

        TObject Lookup<TObject>(int id)
            where TObject : class, IIdObject;

        void ObserveCreated<TObject>(EventHandler<TypedEnumerableEventArgs<TObject>> handler)
            where TObject : class, IIdObject;

        /// <summary>
        /// Requires IUserDeletableObject, whereas ObserveCreated accepts any IIdObject class.
        /// </summary>
        void ObserveDeleted<TObject>(EventHandler<TypedEnumerableEventArgs<TObject>> handler)
            where TObject : class, IUserDeletableObject;

        void ObserveInitialLoadComplete<TObject>(EventHandler handler)
            where TObject : class, IIdObject;

        void RemoveObserver<TObject>(EventHandler<TypedEnumerableEventArgs<TObject>> handler)
            where TObject : class, IIdObject;

        void Save<TObject>(params TObject[] objects)
            where TObject : class, IIdObject;

        /// <summary>
        /// Non-generic overload lets one call pass objects of different IIdObject types.
        /// </summary>
        void Save(params IIdObject[] objects);

        void SaveAndDelete<TObject>(List<TObject> toSave, List<TObject> toDelete)
            where TObject : class, IUserDeletableObject;

        List<TObject> Select<TObject>(Predicate<TObject> p)
            where TObject : class, IIdObject;

        List<TObject> Select<TObject>()
            where TObject : class, IIdObject;
    }
}
