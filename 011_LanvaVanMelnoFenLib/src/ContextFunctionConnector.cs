/*
 * Turns the method, property and resource names carried by a ContextFunctionAttribute into
 * delegates bound to one plugin instance. Each name is resolved by reflection once, in the
 * constructor. There are delegates for acting on one item of type T and, where the plugin offers a
 * matching overload taking IEnumerable<T>, on a whole collection. The public methods just call
 * these delegates, and the collection methods fall back to the per-item delegates when no
 * collection overload was found. Lookups that find nothing leave the execute delegates null, while
 * can-execute, caption and image get default delegates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using MelnoFen.Kernel.Interfaces;
using LanvaVan.MelnoFen.Lib.Attributes;

namespace LanvaVan.MelnoFen.Lib
{
	public class ContextFunctionConnector<T> where T : class
	{   //--------------------------------------------------------------------------------------------------------------
		/// <summary>
		/// Never null after construction: either the plugin's bool method or a check that returns
		/// true for every item.
		/// </summary>
		private readonly Func<T, bool> _canExecute;
		/// <summary>
		/// Null when the plugin has no bool method of the CanExecute name taking
		/// IEnumerable&lt;T&gt;; CanExecute over a collection then asks each item instead.
		/// </summary>
		private readonly Func<IEnumerable<T>, bool> _canExecuteOnIEnumerable;
		private readonly Func<T, string> _caption;
		private readonly Func<IEnumerable<T>, string> _captionOnIEnumerable;
		/// <summary>
		/// Null when no public method of the Execute name takes a single T, which HasExecuteMethod
		/// reports.
		/// </summary>
		private readonly Func<T, object> _execute;
		private readonly Func<IEnumerable<T>, object> _executeOnIEnumerable;
		/// <summary>
		/// Never null: blank or unresolved image names yield a delegate that returns null.
		/// </summary>
		private readonly Func<T, Image> _image;

		//--------------------------------------------------------------------------------------------------------------
		public ContextFunctionConnector(IPlugin plugin, ContextFunctionAttribute attribute)
		{
			Condition.ArgumentIsNotNull(plugin, "plugin");
			Condition.ArgumentIsNotNull(attribute, "attribute");

			// Must be set before CreateHandleFunction runs, because that method clears it to false
			// when it finds a real bool check; setting it afterwards would overwrite that result.
			IsDefaultTrueCanExecute = true;

			_execute = CreateExecuteFunction(attribute, plugin);
			_executeOnIEnumerable = CreateExecuteFunctionOnIEnumerable(attribute, plugin);
			_canExecute = CreateHandleFunction(attribute, plugin);
			_canExecuteOnIEnumerable = CreateHandleFunctionOnIEnumerable(attribute, plugin);
			_caption = CreateCaptionFunction(attribute, plugin);
			_captionOnIEnumerable = CreateCaptionFunctionOnIEnumerable(attribute, plugin);
			_image = CreateImageFunction(attribute, plugin);
		}

		//--------------------------------------------------------------------------------------------------------------    
		public bool HasExecuteMethod
		{
			get { return _execute != null; }
		}

		//--------------------------------------------------------------------------------------------------------------
		public bool HasExecuteMethodOnIEnumerable
		{
			get { return _executeOnIEnumerable != null; }
		}

		//--------------------------------------------------------------------------------------------------------------    
		public bool IsDefaultTrueCanExecute { get; private set; }

		//--------------------------------------------------------------------------------------------------------------    
		public bool CanExecute(T t)
		{
			return _canExecute(t);
		}

		//--------------------------------------------------------------------------------------------------------------    
		public bool CanExecute(IEnumerable<T> ts)
		{
			// Without a collection overload the result is true when at least one item passes the
			// per-item check, and false for an empty sequence; for example, three items where only
			// the second passes give true.
			return _canExecuteOnIEnumerable != null ? _canExecuteOnIEnumerable(ts) : ts.Any(CanExecute);
		}

		//--------------------------------------------------------------------------------------------------------------    
		public object Execute(T t)
		{
			// Throws when _execute is null, so callers check HasExecuteMethod first.
			return _execute(t);
		}

		//--------------------------------------------------------------------------------------------------------------
		public object Execute(IEnumerable<T> ts)
		{
			if (_executeOnIEnumerable == null)
			{
				// The fallback is lazy: nothing runs on the plugin until the returned sequence is
				// enumerated, and every enumeration runs the items again. Items failing the
				// per-item check are skipped, and void plugin methods contribute null entries.
				return ts.Where(CanExecute).Select(Execute);
			}

			return _executeOnIEnumerable(ts);
		}

		//--------------------------------------------------------------------------------------------------------------    
		public string GetCaption(T t)
		{
			return _caption(t);
		}

		//--------------------------------------------------------------------------------------------------------------    
		public string GetCaption(IEnumerable<T> t)
		{
			if (_captionOnIEnumerable != null)
			{
				return _captionOnIEnumerable(t);
			}

			// Without a collection caption method, the first item's caption stands for all of
			// them; an empty sequence makes First throw.
			return GetCaption(t.First());
		}

		//--------------------------------------------------------------------------------------------------------------    
		public Image GetImage(T t)
		{
			return _image(t);
		}

		//--------------------------------------------------------------------------------------------------------------    
		private static Func<object, string> CreateCaptionFunction(ContextFunctionAttribute attribute, IPlugin plugin)
		{
			// A blank caption name makes the caption the plugin's full type name, whatever the
			// item.
			if (string.IsNullOrWhiteSpace(attribute.Caption))
			{
				return o => plugin.GetType().FullName;
			}

			// Resolution order is a method taking attribute.Type or no arguments, then a readable
			// property on the plugin, then a static property of the Resources type, then the
			// caption text itself. Once Resources is set, the resources step always returns a
			// delegate, so the later steps are not reached and a missing resource property yields
			// a null caption.
			return GetCaptionFromMethod(attribute, plugin)
				   ?? GetCaptionFromProperty(attribute, plugin)
				   ?? GetCaptionFromRessources(attribute)
				   ?? GetCaptionFromString(attribute)
				   ?? GetCaptionError();
		}

		//--------------------------------------------------------------------------------------------------------------    
		private static Func<IEnumerable<T>, string> CreateCaptionFunctionOnIEnumerable(ContextFunctionAttribute attribute,
																					   IPlugin plugin)
		{
			if (string.IsNullOrWhiteSpace(attribute.Caption))
			{
				return null;
			}

			// Only a method whose single parameter is IEnumerable<T> qualifies; property and
			// resource captions have no collection form, so GetCaption over many items then uses
			// the first item's caption.
			MethodInfo method = plugin.GetType().GetMethod(attribute.Caption, new[] {typeof(IEnumerable<T>)});

			if (method != null && method.ReturnType != typeof(void))
			{
				return o => method.Invoke(plugin, new object[] {o}).ToString();
			}

			return null;
		}


		//--------------------------------------------------------------------------------------------------------------    
		private static Func<T, object> CreateExecuteFunction(ContextFunctionAttribute attribute, IPlugin plugin)
		{
			Type type = plugin.GetType();
			// Looks up a public method whose name is attribute.Execute and whose parameter list is
			// exactly one T.
			MethodInfo method = type.GetMethod(attribute.Execute, new[] {typeof(T)});

			if (method == null)
			{
				return null;
			}

			// Void methods are wrapped to return null so that every execute delegate has the same
			// object result.
			if (method.ReturnType == typeof(void))
			{
				return t =>
				       {
					       method.Invoke(plugin, new object[] {t});
					       return null;
				       };
			}

			return o => method.Invoke(plugin, new object[] {o});
		}

		//--------------------------------------------------------------------------------------------------------------    
        private static Func<IEnumerable<T>, object> CreateExecuteFunctionOnIEnumerable(ContextFunctionAttribute attribute, 
            																		   IPlugin plugin)
		{
			Type type = plugin.GetType();
			// Same resolution as CreateExecuteFunction but for a single IEnumerable<T> parameter;
			// both may exist, and Execute over a collection prefers this one.
			MethodInfo method = type.GetMethod(attribute.Execute, new[] {typeof(IEnumerable<T>)});

			if (method == null)
			{
				return null;
			}

			if (method.ReturnType == typeof(void))
			{
				return t =>
				       {
					       method.Invoke(plugin, new object[] {t});
					       return null;
				       };
			}

			return o => method.Invoke(plugin, new object[] {o});
		}


		//--------------------------------------------------------------------------------------------------------------    
		private Func<object, bool> CreateHandleFunction(ContextFunctionAttribute attribute, IPlugin plugin)
		{
			// Non-static, unlike its siblings, because it clears IsDefaultTrueCanExecute. A blank
			// name means every item may run.
			if (string.IsNullOrWhiteSpace(attribute.CanExecute))
			{
				return o => true;
			}

			Type type = plugin.GetType();
			MethodInfo method = type.GetMethod(attribute.CanExecute, new[] {typeof(T)});

			// A missing method, or one not returning bool, is treated as always allowed and leaves
			// IsDefaultTrueCanExecute true.
			if ((method == null) || (method.ReturnType != typeof(bool)))
			{
				return o => true;
			}

			IsDefaultTrueCanExecute = false;
			// The return type check above ensures the boxed result unboxes to bool.
			return o => (bool) method.Invoke(plugin, new object[] {o});
		}

		//--------------------------------------------------------------------------------------------------------------    
		private static Func<IEnumerable<object>, bool> CreateHandleFunctionOnIEnumerable(
			ContextFunctionAttribute attribute,
			IPlugin plugin)
		{
			// Returning null here, rather than an always-true delegate, lets CanExecute over a
			// collection fall back to testing each item.
			if (string.IsNullOrWhiteSpace(attribute.CanExecute))
			{
				return null;
			}

			Type type = plugin.GetType();
			MethodInfo method = type.GetMethod(attribute.CanExecute, new[] {typeof(IEnumerable<T>)});

			if ((method == null) || (method.ReturnType != typeof(bool)))
			{
				return null;
			}

			return o => (bool) method.Invoke(plugin, new object[] {o});
		}

		//--------------------------------------------------------------------------------------------------------------    
		private static Func<T, Image> CreateImageFunction(ContextFunctionAttribute attribute, IPlugin plugin)
		{
			// A blank image name means no image for any item.
			if (string.IsNullOrWhiteSpace(attribute.Image))
			{
				return o => null;
			}

			// Tries a readable Image-typed property on the plugin, then a static property of the
			// Resources type, else a delegate returning null. When Resources is set, the resources
			// step always returns a delegate, so GetImageNull is used only when Resources is null.
			return GetImageFromProperty(attribute, plugin)
				   ?? GetImageFromResources(attribute)
				   ?? GetImageNull();
		}
		//--------------------------------------------------------------------------------------------------------------    
		private static Func<object, string> GetCaptionError()
		{
			// Fixed fallback text, independent of the item.
			return o => "Keine Beschriftung vorhanden";
		}

		//--------------------------------------------------------------------------------------------------------------
		private static Func<object, string> GetCaptionFromMethod(ContextFunctionAttribute attribute, IPlugin plugin)
		{
			// First tries a method taking one argument of attribute.Type and passes the item
			// through; for example, with Type string, a plugin method of the caption name taking a
			// string is called with the item, and ToString is applied to its result.
			MethodInfo method = plugin.GetType().GetMethod(attribute.Caption, new[] {attribute.Type});

			if (method != null && method.ReturnType != typeof(void))
			{
				return o => method.Invoke(plugin, new[] {o}).ToString();
			}

			// Next, a parameterless method of that name, whose caption ignores the item.
			method = plugin.GetType().GetMethod(attribute.Caption, new Type[0]);

			if (method != null && method.ReturnType != typeof(void))
			{
				return o => method.Invoke(plugin, new object[0]).ToString();
			}

			return null;
		}
		//--------------------------------------------------------------------------------------------------------------
		private static Func<object, string> GetCaptionFromProperty(ContextFunctionAttribute attribute, IPlugin plugin)
		{
			PropertyInfo property = plugin.GetType().GetProperty(attribute.Caption);
			if (property != null && property.CanRead)
			{
				MethodInfo method = property.GetGetMethod();
				// The getter runs on every call, so the caption reflects the property's current
				// value.
				return o => method.Invoke(plugin, new object[0]).ToString();
			}
			return null;
		}
		//--------------------------------------------------------------------------------------------------------------
		private static Func<object, string> GetCaptionFromRessources(ContextFunctionAttribute attribute)
		{
			if (attribute.Resources == null)
			{
				return null;
			}

			// Static properties of any visibility are searched; the value is read on every call
			// rather than cached.
			PropertyInfo property = attribute.Resources.GetProperty(attribute.Caption,
																	BindingFlags.Static | BindingFlags.Public |
																	BindingFlags.NonPublic);
			return o =>
				   {
					   if (property != null)
					   {
						   return (string) property.GetValue(null, null);
					   }
					   return null;
				   };
		}
		//--------------------------------------------------------------------------------------------------------------
		private static Func<object, string> GetCaptionFromString(ContextFunctionAttribute attribute)
		{
			return o => attribute.Caption;
		}
		//--------------------------------------------------------------------------------------------------------------
		private static Func<T, Image> GetImageFromProperty(ContextFunctionAttribute attribute, IPlugin plugin)
		{
			PropertyInfo property = plugin.GetType().GetProperty(attribute.Image);
			// The property type must be exactly Image; a property declared with a type derived
			// from Image is not accepted.
			if (property != null && property.CanRead && property.PropertyType == typeof(Image))
			{
				MethodInfo method = property.GetGetMethod();
				return o => (Image) method.Invoke(plugin, new object [0]);
			}
			return null;
		}
		//--------------------------------------------------------------------------------------------------------------
		private static Func<T, Image> GetImageFromResources(ContextFunctionAttribute attribute)
		{
			if (attribute.Resources == null)
			{
				return null;
			}

			// Unlike the caption lookup, only static non-public properties are searched here.
			PropertyInfo property = attribute.Resources.GetProperty(attribute.Image, BindingFlags.Static | BindingFlags.NonPublic);
			return o =>
				   {
					   if (property != null)
					   {
						   return (Image) property.GetValue(null, null);
					   }
					   return null;
				   };

		}
		//--------------------------------------------------------------------------------------------------------------
		private static Func<T, Image> GetImageNull()
		{
			return o => null;
		}
	}
}
