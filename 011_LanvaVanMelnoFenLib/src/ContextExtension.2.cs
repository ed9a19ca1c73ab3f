/*
 * Builds a context function from three delegates: extract pulls a value from the Context, test
 * decides whether it applies, and action runs on it. Update is called on Context notifications and
 * Access changes. It sets Visible from that check, sets Enabled only when Access is also true,
 * then raises Changed so the Context refreshes the item.
 */
namespace LanvaVan.MelnoFen.Lib {
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public sealed class ContextExtension<T> : ContextExtension {
        readonly Action<T> _action;
        readonly Func<Context, T> _extract;
        readonly Func<T, bool> _test;

        public ContextExtension(string caption, ContextFunctionCategory category, Image image, string rank, Keys shortcut, Func<Context, T> extract, Func<T, bool> test, Action<T> action) {
            Condition.ArgumentIsNotNull(extract, "extract");
            Condition.ArgumentIsNotNull(test, "test");
            Condition.ArgumentIsNotNull(action, "action");

            this.Caption = caption;
            this.Category = category;
            this.Image = image;
            this.Rank = rank;
            this.Shortcut = shortcut;

            this._extract = extract;
            this._test = test;
            this._action = action;
        }

        public override void Execute() {
            if (this.CanExecute()) {
                this._action(this._extract(this.Context));
            }
        }

        protected override void Update() {
            bool visible = this.CanExecute();

            this.Enabled = visible && this.Access;
            this.Visible = visible;

            this.OnChanged();
        }

        /// <summary>
        /// Returns false when there is no Context or extract yields a null reference. Value types
        /// always reach test even at their default, such as 0 for int, while a null
        /// Nullable&lt;T&gt; boxes to null and is rejected.
        /// </summary>
        bool CanExecute() {
            if (this.Context == null) {
                return false;
            }

            T t = this._extract(this.Context);

            if (object.Equals(t, default(T)) && !(t is ValueType)) {
                return false;
            }

            return this._test(t);
        }
    }
}
