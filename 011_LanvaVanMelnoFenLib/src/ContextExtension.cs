/*
 * Base for context functions that follow a Context. Assigning Context moves the Changed and
 * Executed subscriptions from the old Context to the new one. Each of those notifications, like a
 * change of Access, calls the derived Update, and the assignment itself does not call Update.
 * Derived classes set the display properties and report through OnChanged, which Context uses to
 * refresh the menu item, and through OnDemand, which Context relays.
 */
namespace LanvaVan.MelnoFen.Lib {
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public abstract class ContextExtension : IContextExtension {
        /// <summary>
        /// Starts false, so a derived Update that folds it into Enabled keeps the function disabled
        /// until Access is set to true.
        /// </summary>
        bool _access;
        Context _context;

        public event EventHandler Changed;

        public event EventHandler<TypedEventArgs<object>> Demand;

        public event EventHandler Discarded;

        protected ContextExtension() {
            this.Category = ContextFunctionCategory.All;
        }

        public bool Access {
            get {
                return this._access;
            }
            set {
                if (this._access != value) {
                    this._access = value;

                    this.Update();
                }
            }
        }

        public string Caption {
            get;
            protected set;
        }

        public ContextFunctionCategory Category {
            get;
            protected set;
        }

        public Context Context {
            get {
                return this._context;
            }
            set {
                if (value != this._context) {
                    if (this._context != null) {
                        this._context.Changed -= this._context_Changed;
                        this._context.Executed -= this._context_Executed;
                    }

                    this._context = value;

                    if (this._context != null) {
                        this._context.Changed += this._context_Changed;
                        this._context.Executed += this._context_Executed;
                    }
                }
            }
        }

        public bool Enabled {
            get;
            protected set;
        }

        public Image Image {
            get;
            protected set;
        }

        public string Rank {
            get;
            protected set;
        }

        public Keys Shortcut {
            get;
            protected set;
        }

        public string ToolTip {
            get;
            protected set;
        }

        public bool Visible {
            get;
            protected set;
        }

        public abstract void Execute();

        /// <summary>
        /// Raises Discarded at most once. Clearing the delegate afterwards drops all handlers, so
        /// later calls, or calls with no handlers, do nothing.
        /// </summary>
        public virtual void Discard() {
            if (this.Discarded != null) {
                this.Discarded(this, EventArgs.Empty);

                this.Discarded = null;
            }
        }

        protected void OnChanged() {
            this.Changed?.Invoke(this, EventArgs.Empty);
        }

        protected void OnDemand(object o) {
            this.Demand?.Invoke(this, new TypedEventArgs<object>(o));
        }

        void _context_Changed(object sender, EventArgs e) {
            this.Update();
        }

        void _context_Executed(object sender, EventArgs e) {
            this.Update();
        }

        protected abstract void Update();
    }
}
