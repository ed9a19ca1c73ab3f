/*
 * Base for a plugin that opens a standard form from the main menu and keeps the open forms in
 * _forms. By default it reuses a single form. Call, Show, Show<T> and HandleDemand all lead either
 * to a new form or to the first tracked form. A new form is built by ShowNewForm and then filled
 * by InitializeSafe, which adds extensions, connects the facade and runs Prepare. Closing a form
 * removes it again. The plugin also acts as a parent for child functions: Define and Register
 * collect menu nodes that every new form receives. Access connectors re-apply rights to every open
 * form whenever those rights change. Access to _forms is serialized by locking on the list itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using MelnoFen.Kernel.Attributes;

using LanvaVan.MelnoFen.Lib.Properties;

namespace LanvaVan.MelnoFen.Lib
{
    public abstract class PluginFunctionForm<TForm> : PluginFunction, IPluginFunctionExtensible where TForm : FormStandard, new()
    {
        /// <summary>
        /// Per access path, a callback that adjusts a form for granted or denied rights. It runs on
        /// each new form and is re-run on all open forms when the right changes.
        /// </summary>
        private readonly Dictionary<string, AccessConnector> _accessConnectors = new Dictionary<string, AccessConnector>();
        /// <summary>
        /// Open forms in creation order. The list also serves as the lock object. When
        /// MultipleForms is false, the first entry is the one reused.
        /// </summary>
        private readonly List<TForm> _forms = new List<TForm>();
        /// <summary>
        /// Menu nodes keyed by path. Define and Register require a node's parent path to already be
        /// a key here.
        /// </summary>
        private readonly Dictionary<string, MenuNode> _nodes = MenuNode.RootDictionary;
        private bool _available = true;

        protected delegate void AccessConnector(TForm form, bool access);
        public delegate void FormAction(TForm form);

        /// <summary>
        /// Defaults: one reusable form and no access check, until a subclass sets AccessPath.
        /// </summary>
        protected PluginFunctionForm()
        {
            MultipleForms = false;
            AccessPath = null;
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

        /// <summary>
        /// OnEnabledChanged fires only when the combined Enabled value actually flips. Example:
        /// setting Available to false while access is already denied leaves Enabled false, so no
        /// event is raised.
        /// </summary>
        protected bool Available
        {
            get
            {
                return _available;
            }
            set
            {
                if (value != _available)
                {
                    bool wasEnabled = Enabled;

                    _available = value;

                    if (wasEnabled != Enabled)
                    {
                        OnEnabledChanged();
                    }
                }
            }
        }

        public override sealed bool Enabled
        {
            get
            {
                // Both conditions must hold. A null AccessPath skips the rights check entirely.
                return Available && ((AccessPath == null) || PluginAuth.Access(AccessPath, true));
            }
            protected set
            {
                throw new NotSupportedException();
            }
        }

        public string FormTitle { get; protected set; }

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

        protected bool MultipleForms
        {
            get;
            set;
        }

        [Requirement]
        public IPluginAuth PluginAuth
        {
            get;
            set;
        }

        [Requirement]
        public IPluginConnectFormStandardToFacade PluginConnectFormStandardToFacade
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
        public IPluginMenu PluginMenu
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

        /// <summary>
        /// With a non-empty context, the public generic Show&lt;T&gt; is found by reflection and
        /// closed over the runtime type of the first element. Example: a string element calls
        /// Show&lt;string&gt;. Because T is constrained to class, that element must be a reference
        /// type for MakeGenericMethod to accept it. Any further elements are ignored.
        /// </summary>
        public override sealed void Call(ArrayList context)
        {
            if ((context != null) && (context.Count > 0))
            {
                Type argumentType = context[0].GetType();

                MethodInfo showGeneric = this.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod).
                                             First(m => (m.Name == "Show") && m.IsGenericMethodDefinition);

                MethodInfo showSpecific = showGeneric.MakeGenericMethod(argumentType);

                showSpecific.Invoke(this, new[] { context[0] });
            }
            else
            {
                this.Show();
            }
        }

        public void Define(string path, string caption)
        {
            Define(path, caption, null, null, Keys.None);
        }

        public void Define(string path, string caption, string description)
        {
            Define(path, caption, description, null, Keys.None);
        }

        /// <summary>
        /// Throws when the parent path is not yet defined. Defining an existing path again is
        /// ignored, so the first definition's caption, image and shortcut stay.
        /// </summary>
        public void Define(string path, string caption, string description, Image image, Keys shortcutKeys)
        {
            if (!_nodes.ContainsKey(PathNode.GetParentPath(path)))
            {
                throw new ArgumentException("Der Elternmenüeintrag ist nicht definiert.");
            }

            if (!_nodes.ContainsKey(path))
            {
                MenuNode node = new MenuNode(path, caption, description, image, true, shortcutKeys);
                _nodes.Add(path, node);
            }
        }

        /// <summary>
        /// Recurses depth-first, listing each child's descendants before the direct children
        /// themselves. The control passed in is not included. Example: a form holding panel P,
        /// which holds button B, yields B then P.
        /// </summary>
        public IEnumerable<Control> GetAllControls(Control control)
        {
            Control[] controlArray = control.Controls.OfType<Control>().ToArray();

            return controlArray.SelectMany(GetAllControls).Concat(controlArray);
        }

        /// <summary>
        /// DefineAccess runs last, after the menu and the main access rights exist.
        /// </summary>
        public override sealed void Init()
        {
            PluginMenu.Define(MenuPathBase, MenuCaptionBase);
            PluginMenu.Register(MenuPath, this);

            if (AccessPathBase != null)
            {
                PluginAuth.Define(AccessPathBase, AccessCaptionBase, AccessDescriptionBase);
            }

            if (AccessPath != null)
            {
                PluginAuth.Define(AccessPath, AccessCaption, AccessDescription, (a, b) => OnEnabledChanged());
            }

            DefineAccess();
        }

        /// <summary>
        /// Besides adding the node, subscribes to the child's Demand event so its requests run
        /// through HandleDemand here. A duplicate path is ignored, which also avoids a second
        /// subscription.
        /// </summary>
        public void Register(string path, IPluginFunction function)
        {
            if (!_nodes.ContainsKey(PathNode.GetParentPath(path)))
            {
                throw new ArgumentException("Der Elternmenüeintrag ist nicht definiert.");
            }

            if (!_nodes.ContainsKey(path))
            {
                MenuNode node = new MenuNode(path, function);
                _nodes.Add(path, node);
                function.Demand += Function_Demand;
            }
        }

        public TForm Show()
        {
            return Show(null);
        }

        /// <summary>
        /// When an existing form is reused, it is only restored and brought to front. Neither
        /// InitializeSafe nor the prepare callback runs on it again.
        /// </summary>
        public TForm Show(FormAction prepare)
        {
            lock (_forms)
            {
                if ((_forms.Count == 0) || MultipleForms)
                {
                    TForm form = ShowNewForm();
                    InitializeSafe(form, prepare);
                    form.Show();

                    return form;
                }
                else
                {
                    TForm form = ShowExistingForm();
                    return form;
                }
            }
        }

        /// <summary>
        /// Instancie, initialize and show a TForm with a given ID or reuse in case this ID already exists.
        /// When reusing that form its row is located by the given ID.
        /// </summary>
        public TForm Show<T>(T t) where T : class
        {
            lock (_forms)
            {
                bool newForm = ((_forms.Count == 0) || MultipleForms);

                // Following code is designed to avoid flickering of the selected record which results when
                // the row with the given ID is selected twice; this happened when the called form was new
                // and also later when the row got selected.
                TForm form = newForm ? ShowNewForm() : ShowExistingForm();

                if (newForm)
                {
                    InitializeSafe(form, null);
                    form.Show();
                }

                // A new form selects t only when t is given. A reused form always receives Select,
                // even with a null t.
                if (!newForm || t != null)
                {
                    form.Select(t);
                }

                return form;
            }
        }

        /// <summary>
        /// Looks at every public Add method on the form that takes exactly one parameter. It tests
        /// the parameter type against the context, editable and plain extension interfaces in that
        /// order, and only the first match is used. Every extension from all plugins of the
        /// matching kind is then passed to that Add method.
        /// </summary>
        protected virtual void AddExtensions(TForm form)
        {
            foreach (var addMethod in form.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod).
                                               Where(m => m.Name == "Add"))
            {
                ParameterInfo[] parameters = addMethod.GetParameters();

                if (parameters.Length == 1)
                {
                    Type extensionContextType = typeof(IExtensionContext);
                    Type extensionEditableType = typeof(IExtensionEditable);
                    Type extensionType = typeof(IExtension);

                    Type returnedExtensionMenuType = parameters[0].ParameterType;

                    if (extensionContextType.IsAssignableFrom(returnedExtensionMenuType))
                    {
                        foreach (var p1InstanciatedList in Kernel.GetPlugins<IPluginControl<IExtensionContext>>())
                        {
                            foreach (IExtensionContext e in p1InstanciatedList.GetExtensions())
                            {
                                addMethod.Invoke(form, new object[] { e });
                            }
                        }
                    }
                    else if (extensionEditableType.IsAssignableFrom(returnedExtensionMenuType))
                    {
                        foreach (var p1InstanciatedList in Kernel.GetPlugins<IPluginControl<IExtensionEditable>>())
                        {
                            foreach (IExtensionEditable e in p1InstanciatedList.GetExtensions())
                            {
                                addMethod.Invoke(form, new object[] { e });
                            }
                        }
                    }
                    else if (extensionType.IsAssignableFrom(returnedExtensionMenuType))
                    {
                        foreach (var p1InstanciatedList in Kernel.GetPlugins<IPluginControl<IExtension>>())
                        {
                            foreach (IExtension e in p1InstanciatedList.GetExtensions())
                            {
                                addMethod.Invoke(form, new object[] { e });
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hook called at the end of Init, for subclasses to declare further rights.
        /// </summary>
        protected virtual void DefineAccess()
        {
        }

        protected void DefineAccess(string path, string caption, string description)
        {
            PluginAuth.Define(path, caption, description);
        }

        /// <summary>
        /// The connector is stored so that forms opened later receive it too. A second call with
        /// the same path throws, because Dictionary.Add rejects duplicate keys.
        /// </summary>
        protected void DefineAccess(string path, string caption, string description, AccessConnector accessConnector)
        {
            _accessConnectors.Add(path, accessConnector);
            PluginAuth.Define(path, caption, description, (a, b) => AdjustAccess(path, accessConnector));
        }

        protected IEnumerable<TForm> GetForms()
        {
            lock (_forms)
            {
                return _forms.AsEnumerable();
            }
        }

        /// <summary>
        /// A null context behaves like Show. Otherwise the context is selected in the active MDI
        /// form, or failing that in the most recently opened form. The selection runs on that
        /// form's UI thread. With neither form present, nothing happens.
        /// </summary>
        protected void HandleDemand(object context)
        {
            if (context == null)
            {
                this.Show();
            }
            else
            {
                FormStandard form;

                lock (_forms)
                {
                    form = (PluginMdi.ActiveFormStandard ?? _forms.LastOrDefault()) as FormStandard;
                }

                form?.Invoke(
                    new MethodInvoker(() => form.Select(context))
                );
            }
        }

        protected virtual void Prepare(TForm form)
        {
        }

        protected virtual void UnPrepare(TForm form)
        {
        }

        /// <summary>
        /// Access is read once and then applied to each open form, marshalled onto the form's
        /// thread when called from another thread. The local copy gives each lambda its own form
        /// reference.
        /// </summary>
        private void AdjustAccess(string path, AccessConnector accessConnector)
        {
            bool access = PluginAuth.Access(path);

            lock (_forms)
            {
                foreach (TForm form in _forms)
                {
                    TForm temp = form;
                    if (temp.InvokeRequired)
                    {
                        temp.Invoke(
                            new MethodInvoker(() => accessConnector(temp, access))
                        );
                    }
                    else
                    {
                        accessConnector(temp, access);
                    }
                }
            }
        }

        /// <summary>
        /// Unhooks the handler and calls UnPrepare. Removing the form from the list lets the next
        /// Show create a new one.
        /// </summary>
        private void Form_Closed(object sender, EventArgs e)
        {
            lock (_forms)
            {
                TForm form = (TForm)sender;

                form.Closed -= Form_Closed;
                UnPrepare(form);

                _forms.Remove(form);
            }
        }

        private void Function_Demand(object sender, TypedEventArgs<object> e)
        {
            HandleDemand(e.Argument);
        }

        /// <summary>
        /// Any exception is traced and swallowed, so Show still displays the form. EndUpdate is not
        /// reached if an earlier step throws.
        /// </summary>
        private void InitializeSafe(TForm form, FormAction prepare)
        {
            try
            {
                form.BeginUpdate();

                AddExtensions(form);
                PluginConnectFormStandardToFacade.Connect(form);

                // Every ControlStandard nested anywhere in the form gets the form set in its
                // Context.
                PublishFormToContext(form);

                Prepare(form);

                if (prepare != null)
                {
                    prepare(form);
                }

                form.EndUpdate();
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception);
            }
        }

        private void PublishFormToContext(TForm form)
        {
            foreach (ControlStandard controlStandard in GetAllControls(form).OfType<ControlStandard>())
            {
                controlStandard.Context.Form = form;
            }
        }

        /// <summary>
        /// Reuses the oldest tracked form, restoring it first if it is minimized.
        /// </summary>
        private TForm ShowExistingForm()
        {
            TForm form = _forms.First();

            if (form.WindowState == FormWindowState.Minimized)
            {
                form.WindowState = FormWindowState.Normal;
            }

            form.BringToFront();
            return form;
        }

        /// <summary>
        /// Unlike InitializeSafe, a failure while constructing the form is traced and then
        /// rethrown. The form is tracked and its Closed handler hooked before initialization.
        /// </summary>
        private TForm ShowNewForm()
        {
            TForm form;

            try
            {
                form = new TForm
                {
                    Status = Resources.StatusLoadingData
                };

                PluginHelpFile.ApplyHelp(form, HelpTopic);

                if (!String.IsNullOrEmpty(FormTitle))
                {
                    form.Text = FormTitle;
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception);
                throw;
            }

            if (_nodes.Count > 0)
            {
                // The form receives every collected node, including entries registered by child
                // functions.
                form.Add(_nodes.Values);
            }

            form.Closed += Form_Closed;
            _forms.Add(form);

            foreach (KeyValuePair<string, AccessConnector> connector in _accessConnectors)
            {
                // Applies each stored connector with the current rights, so a new form starts in
                // the right state.
                connector.Value(form, PluginAuth.Access(connector.Key));
            }

            // PluginMdi becomes the parent only for forms flagged ShowAsMdiChild; otherwise, or
            // with no PluginMdi, the form is top-level.
            form.MdiParent = form.ShowAsMdiChild ? PluginMdi?.MdiParent : null;

            return form;
        }
    }
}
