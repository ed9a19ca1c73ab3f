/*
 * Finds the public instance methods of a control that are marked with AddDataAttribute and take
 * one IEnumerable<X>, and feeds them objects of type X from the model facade. Connect builds one
 * ConnectMethod<X> per such method through reflection. Each one loads data and subscribes to
 * facade events as the attribute's option asks, then returns an action that undoes the
 * subscription. These actions are kept per control under a lock, and Remove runs them once and
 * forgets the control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Verbindet die mit <see cref="AddDataAttribute"/> gekennzeichneten Methoden Add(IEnumerable&lt;T&gt;)
    /// eines Steuerelements mit der Modellfassade: beim Verbinden werden die verfügbaren Objekte
    /// übergeben, danach je nach Option neu erzeugte Objekte oder wieder alle verfügbaren.
    /// </summary>
    public class FacadeConnector<T> where T : Control
    {
        private readonly Func<IPluginModelFacade> _facadeProvider;
        /// <summary>
        /// Unsubscribe actions per connected control; only read or changed under a lock on this
        /// dictionary.
        /// </summary>
        private readonly Dictionary<T, List<Action>> _removers = new Dictionary<T, List<Action>>();

        public FacadeConnector(Func<IPluginModelFacade> facadeProvider)
        {
            Condition.ArgumentIsNotNull(facadeProvider, nameof(facadeProvider));
            _facadeProvider = facadeProvider;
        }

        public void Connect(T target)
        {
            Condition.ArgumentIsNotNull(target, nameof(target));
            var removers = new List<Action>();
            var connect = typeof(FacadeConnector<T>).GetMethod(nameof(ConnectMethod), BindingFlags.NonPublic | BindingFlags.Instance);

            foreach (var method in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                var attribute = method.GetCustomAttributes(typeof(AddDataAttribute), true).Cast<AddDataAttribute>().FirstOrDefault();
                var parameters = method.GetParameters();
                // Skips unmarked methods and any method not taking exactly one IEnumerable<>; for
                // example, Add(IEnumerable<Tag>) yields Tag as the object type.
                if (attribute == null || parameters.Length != 1 || !parameters[0].ParameterType.IsGenericType ||
                    parameters[0].ParameterType.GetGenericTypeDefinition() != typeof(IEnumerable<>))
                {
                    continue;
                }

                var objectType = parameters[0].ParameterType.GetGenericArguments()[0];
                // MakeGenericMethod throws if the type is not a class implementing
                // IUserDeletableObject, and exceptions from ConnectMethod arrive wrapped in
                // TargetInvocationException.
                removers.Add((Action)connect.MakeGenericMethod(objectType).Invoke(this, new object[] { target, method, attribute.Option }));
            }

            lock (_removers)
            {
                _removers[target] = removers;
            }
        }

        public void Remove(T target)
        {
            List<Action> removers;
            lock (_removers)
            {
                if (!_removers.TryGetValue(target, out removers))
                {
                    return;
                }
                _removers.Remove(target);
            }
            // Runs outside the lock; an unknown or already removed control is ignored.
            removers.ForEach(r => r());
        }

        private Action ConnectMethod<TObject>(T target, MethodInfo method, AddDataEnum option)
            where TObject : class, IUserDeletableObject
        {
            // Fetched once, so every later event of this connection uses this facade instance.
            var facade = _facadeProvider();
            Action<IEnumerable<TObject>> add = objects =>
            {
                // Enumerated on the calling thread before marshalling. BeginInvoke then delivers
                // the list asynchronously on the UI thread, and a disposed control gets nothing.
                var list = objects.ToList();
                if (target.IsDisposed)
                {
                    return;
                }
                if (target.InvokeRequired)
                {
                    target.BeginInvoke((MethodInvoker)(() => method.Invoke(target, new object[] { list })));
                }
                else
                {
                    method.Invoke(target, new object[] { list });
                }
            };

            // Initial and RenewSource both load all available objects at once. With
            // Initial|Addition, the method gets all objects now and afterwards only each batch of
            // newly created ones.
            if ((option & (AddDataEnum.Initial | AddDataEnum.RenewSource)) != 0)
            {
                add(facade.GetAvailable<TObject>());
            }

            EventHandler<TypedEnumerableEventArgs<TObject>> created = null;
            EventHandler<TypedEnumerableEventArgs<TObject>> deleted = null;
            // RenewSource takes precedence over Addition and reloads the full set after every
            // creation or deletion.
            if ((option & AddDataEnum.RenewSource) != 0)
            {
                created = deleted = (sender, e) => add(facade.GetAvailable<TObject>());
                facade.ObserveCreated(created);
                facade.ObserveDeleted(deleted);
            }
            else if ((option & AddDataEnum.Addition) != 0)
            {
                created = (sender, e) => add(e.Enumerable);
                facade.ObserveCreated(created);
            }

            return () =>
            {
                if (created != null)
                {
                    facade.RemoveObserver(created);
                }
            };
        }
    }
}
