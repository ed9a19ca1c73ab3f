/*
 * Base for a plugin whose form opens from a parent function's menu rather than the main menu. Init
 * registers the menu entry with PluginParent and defines the access rights. Each Call builds a
 * fresh TForm, applies help, connects the form to the model facade and lets the subclass Prepare
 * it. A FormDialog is shown modally and handed to Process only when the user confirms with OK. Any
 * other form is shown modelessly. Closing the form disconnects it and calls UnPrepare.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using MelnoFen.Kernel.Attributes;

namespace LanvaVan.MelnoFen.Lib
{
    public abstract class PluginFunctionChildForm<TParent, TForm> : PluginFunction where TParent : class, IPluginFunctionExtensible where TForm : Form, new()
    {
        /// <summary>
        /// Created in Init. Call and Form_Closing both use it, so Init must run before either.
        /// </summary>
        private FacadeConnector<TForm> _connector;

        /// <summary>
        /// Default menu placement comes from the concrete type. For type A.B.C, the menu base is
        /// "A.B", the path is "A.B.C" and the caption is "C".
        /// </summary>
        protected PluginFunctionChildForm()
        {
            Type type = this.GetType();
            MenuPathBase = type.Namespace;
            MenuCaptionBase = type.Namespace;
            MenuPath = type.FullName;
            Caption = type.Name;
        }

        protected string AccessCaption
        {
            get;
            set;
        }

        protected string AccessCaptionBase
        {
            get;
            set;
        }

        protected string AccessDescription
        {
            get;
            set;
        }

        protected string AccessDescriptionBase
        {
            get;
            set;
        }

        protected string AccessPath
        {
            get;
            set;
        }

        protected string AccessPathBase
        {
            get;
            set;
        }

        protected string HelpTopic
        {
            get;
            set;
        }

        protected string MenuCaptionBase
        {
            get;
            set;
        }

        protected string MenuPath
        {
            get;
            set;
        }

        protected string MenuPathBase
        {
            get;
            set;
        }

        /// <summary>
        /// Enabled is derived rather than stored. With no access path it is true; otherwise it asks
        /// PluginAuth. Assigning it throws.
        /// </summary>
        public override sealed bool Enabled
        {
            get
            {
                return (String.IsNullOrEmpty(AccessPath)) || PluginAuth.Access(AccessPath);
            }
            protected set
            {
                throw new NotSupportedException();
            }
        }

        [Requirement]
        public IPluginAuth PluginAuth
        {
            get;
            set;
        }

        [Requirement]
        public IPluginHelpFile PluginHelpFile
        {
            get;
            set;
        }

        [Requirement]
        public IPluginMdi PluginMdi
        {
            get;
            set;
        }

        [Requirement]
        public IPluginModelFacade PluginModelFacade
        {
            get;
            set;
        }

        [Requirement]
        public TParent PluginParent
        {
            get;
            set;
        }

        /// <summary>
        /// No form is reused: every call constructs a new TForm. The Closing handler is attached
        /// before anything else, so every form that gets shown is later disconnected.
        /// </summary>
        public override sealed void Call(ArrayList context)
        {
            TForm form = new TForm();
            form.Closing += Form_Closing;

            PluginHelpFile.ApplyHelp(form, HelpTopic);
            _connector.Connect(form);
            Prepare(form, context);

            FormStandard activeForm = PluginMdi.ActiveFormStandard;

            if (form is FormDialog)
            {
                // A modal dialog is owned by the active MDI form when there is one. Only the OK
                // result triggers Process.
                if ((activeForm == null ? form.ShowDialog() : form.ShowDialog(activeForm)) == DialogResult.OK)
                {
                    Process(form);
                }
            }
            else
            {
                form.Show();
            }
        }

        public override sealed void Init()
        {
            // The model facade is fetched from the kernel through a delegate when the connector
            // needs it, not at Init time.
            _connector = new FacadeConnector<TForm>(() => this.Kernel.GetPlugin<IPluginModelFacade>());

            // The base entry is defined before the function registers under it.
            PluginParent.Define(MenuPathBase, MenuCaptionBase);
            PluginParent.Register(MenuPath, this);

            if (AccessPathBase != null)
            {
                PluginAuth.Define(AccessPathBase, AccessCaptionBase, AccessDescriptionBase);
            }

            if (AccessPath != null)
            {
                // When this right changes, the callback raises OnEnabledChanged so the menu
                // re-reads Enabled.
                PluginAuth.Define(AccessPath, AccessCaption, AccessDescription, (a, b) => OnEnabledChanged());
            }
        }

        private void Form_Closing(object sender, CancelEventArgs e)
        {
            TForm form = (TForm)sender;

            _connector.Remove(form);
            UnPrepare(form);
        }

        /// <summary>
        /// Called only for a FormDialog that closed with DialogResult.OK.
        /// </summary>
        protected abstract void Process(TForm form);

        public override sealed void Start()
        {
            base.Start();
        }

        public override sealed void Stop()
        {
            base.Stop();
        }

        protected virtual void UnPrepare(TForm form)
        {
        }

        protected virtual void Prepare(TForm form, ArrayList context)
        {
        }
    }
}
