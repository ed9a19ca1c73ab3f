/*
 * UI control that holds the current query result and tells listeners when it changes. SetResult
 * replaces the stored IQueryable and raises ResultChanged. TryUseSettingFor first raises
 * RequestSettingForElement so a handler can update the result, then reports whether the element is
 * in the result. SetDetails passes a text to the enclosing FormStandard, if there is one.
 */
namespace MelnoFen.Source.Controls
{
    using System;
    using System.Linq;

    using MelnoFen.Source.Interfaces;

    using LanvaVan.MelnoFen.Lib;

    public class ControlSource : ControlStandard, ISource
    {
        private IQueryable _result;
        public event EventHandler RequestResult;
        public event EventHandler<TypedEventArgs<object>> RequestSettingForElement;
        public event EventHandler ResultChanged;

        public IQueryable GetResult()
        {
            return _result;
        }

        public void SetResult<T>(params T[] result)
        {
            // An empty call gives an empty queryable whose ElementType is T, which listeners such
            // as a table can use to choose columns.
            _result = result.AsQueryable();
            OnResultChanged();
        }

        /// <summary>
        /// <see langword="True"/>, wenn <paramref name="element"/> von in <see cref="ControlSource"/> übergeben wird.<br/>
        /// Request Setting anderer Plugins, bevor das Entscheidung getroffen wird.
        /// </summary>
        /// <param name="element"></param>
        public bool TryUseSettingFor(object element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            // Raised before the search so that handlers can replace _result, through SetResult,
            // with a result that contains the element.
            OnRequestSettingForElement(element);

            if (_result != null)
            {
                foreach (var item in _result)
                {
                    // Both sides are typed as object, so this is reference equality: an equal but
                    // separate instance does not count as a match.
                    if (item == element)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        protected virtual void OnRequestResult()
        {
            if (RequestResult != null)
            {
                RequestResult(this, EventArgs.Empty);
            }
        }

        protected virtual void OnResultChanged()
        {
            if (ResultChanged != null)
            {
                ResultChanged(this, EventArgs.Empty);
            }
        }

        protected void SetDetails(string details)
        {
            // Outside a FormStandard, or before the control is placed on a form, the details are
            // dropped without error.
            var form = FindForm() as FormStandard;
            if (form != null)
            {
                form.Details = details;
            }
        }

        private void OnRequestSettingForElement(object o)
        {
            if (RequestSettingForElement != null)
            {
                RequestSettingForElement(this, new TypedEventArgs<object>(o));
            }
        }
    }
}
