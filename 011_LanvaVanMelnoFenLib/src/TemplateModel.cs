/*
 * Base model that stores property values in a name-keyed dictionary and raises PropertyChanged
 * when Set changes one. Property names are read from lambdas such as () => Name. Between
 * BeginUpdate and EndUpdate, notifications are held back and only the last property name is kept,
 * so EndUpdate raises at most one event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace LanvaVan.MelnoFen.Lib {
   public abstract class TemplateModel : INotifyPropertyChanged {
      #region Variables
      private string _cachedPropertyChangedPropertyName;
      private readonly Dictionary<string, object> _propertyValues = new Dictionary<string, object>();
      #endregion


      #region Properties
      public bool Updating { get; private set; }

      #endregion




      #region Construction/Destruction
      protected TemplateModel() {
      }
      #endregion




      public void BeginUpdate() {
         // BeginUpdate cannot nest: a second call before EndUpdate fails this check.
         Condition.IsValidOperationIf(!Updating, "Updating");

         Updating = true;
      }

      public void EndUpdate() {
         Condition.IsValidOperationIf(Updating, "! Updating");

         Updating = false;

         // The cache is cleared before raising, so a later EndUpdate does not repeat this name.
         if (_cachedPropertyChangedPropertyName != null) {
            var temp = _cachedPropertyChangedPropertyName;

            _cachedPropertyChangedPropertyName = null;

            OnPropertyChanged(temp);
         }
      }

      protected T Get<T>(Expression<Func<object>> prop) {
         var name = GetPropertyName(prop);

         // A property that was never set returns default(T), for example 0 for int or null for
         // string.
         if (_propertyValues.TryGetValue(name, out var value) == false) {
            return default(T);
         }

         return (T)value;
      }

      #region INotifyPropertyChanged Members
      public event PropertyChangedEventHandler PropertyChanged;

      protected virtual void OnPropertyChanged(string propertyName) {
         Condition.ArgumentIsNotNull(propertyName, "propertyName");

         if (Updating) {
            // Overwrites any earlier cached name, so setting A then B during an update raises only
            // B.
            _cachedPropertyChangedPropertyName = propertyName;

            return;
         }

         var temp = PropertyChanged;

         temp?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }

      protected void OnPropertyChanged(Expression<Func<object>> prop) {
         Condition.ArgumentIsNotNull(prop, "prop");

         OnPropertyChanged(GetPropertyName(prop));
      }
      #endregion

      protected bool Set<T>(T value, Expression<Func<object>> prop) {
         Condition.ArgumentIsNotNull(prop, "prop");

         var propName = GetPropertyName(prop);
         var objValue = (object)value;

         if (_propertyValues.TryGetValue(propName, out var oldValue)) {
            // Equality is checked in both directions so a change to or from null counts. Null to
            // null, or equal values, falls through to return false with no event.
            if (oldValue != null && oldValue.Equals(objValue) == false ||
                objValue != null && objValue.Equals(oldValue) == false) {
               _propertyValues[propName] = objValue;
               OnPropertyChanged(propName);

               return true;
            }
         } else {
            _propertyValues.Add(propName, objValue);
            OnPropertyChanged(propName);

            return true;
         }

         return false;
      }

      static string GetPropertyName(Expression<Func<object>> prop) {
         // Value-type properties are boxed to object, so the lambda body is a Convert
         // UnaryExpression wrapping the member access.
         if (prop.Body is UnaryExpression uexp) {
            return ((MemberExpression)uexp.Operand).Member.Name;
         } else if (prop.Body is MemberExpression mexp) {
            return mexp.Member.Name;
         } else {
            throw new ApplicationException();
         }
      }
   }
}
