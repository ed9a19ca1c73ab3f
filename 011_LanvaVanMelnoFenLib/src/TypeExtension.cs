using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LanvaVan.MelnoFen.Lib
{

    /// <summary>
    /// Helper Class for getting Type objects
    /// </summary>
    public static class TypeExtension
    {
        #region Methods

        /// <summary>
        /// To get all the public properties defined on a type.
        /// </summary>
        /// <param name="type">Type to examine for public properties.</param>
        /// <returns>Array of <see cref="PropertyInfo"/> for type.</returns>
        ///<remarks> Due to a framework bug, this method will return public properties inherited from all the interfaces implemented by the type. 
        /// This method might be removed in the future when this bug is fixed.</remarks>
        public static PropertyInfo[] GetPublicProperties(this Type type)
        {
            if (!type.IsInterface)
            {
                // For non-interfaces this covers public instance properties, including inherited
                // ones.
                return type.GetProperties(BindingFlags.Public | BindingFlags.FlattenHierarchy | BindingFlags.Instance);
            }

            // GetProperties on an interface omits properties of the interfaces it extends. Those
            // interfaces are therefore visited breadth-first.
            var propertyInfos = new List<PropertyInfo>();

            var considered = new List<Type>();
            var queue = new Queue<Type>();
            considered.Add(type);
            queue.Enqueue(type);

            while (queue.Count > 0)
            {
                var subType = queue.Dequeue();

                foreach (var subInterface in subType.GetInterfaces())
                {
                    // considered keeps an interface reached by two paths from being visited twice.
                    if (!considered.Contains(subInterface))
                    {
                        considered.Add(subInterface);
                        queue.Enqueue(subInterface);
                    }
                }

                var typeProperties = subType.GetProperties(BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.Instance);
                var newPropertyInfos = from x in typeProperties where !propertyInfos.Contains(x) select x;
                // Inserting at 0 puts each later-visited interface's properties before those
                // already collected, so base interfaces end up first. Same-named properties from
                // different interfaces are all kept.
                propertyInfos.InsertRange(0, newPropertyInfos);
            }

            return propertyInfos.ToArray();
        }
        #endregion
    }
}
