/*
 * Base for a menu function that acts on the logged-in user. Enabled is computed, not stored: it is
 * true only while PluginAuth has a current user and HasAccess allows access. Init registers the
 * menu entry and raises the enabled-changed notification whenever the current user changes.
 * Subclasses call TrySave to store a new UserData record for that user.
 */
using System;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;
using LanvaVan.MelnoFen.Lib.Properties;

namespace LanvaVan.MelnoFen.Lib
{
    public abstract class TemplatePluginCurrentUser : PluginFunction
    {

        public override bool Enabled
        {
            get
            {
                return PluginAuth.Current != null && HasAccess();
            }
            // Enabled is derived from the login state, so assigning it throws
            // NotSupportedException.
            protected set
            {
                throw new NotSupportedException();
            }
        }

        protected virtual bool HasAccess()
        {
            return true;
        }

        #region Requirements

        [Requirement]
        public new IPluginAuth PluginAuth { get; set; }

        [Requirement]
        public IPluginMenu PluginMenu { get; set; }

        [Requirement]
        public IPluginModelFacade PluginModelFacade { get; set; }

        [Requirement]
        public IPluginTransactionRepeater PluginTransactionRepeater { get; set; }

        #endregion

        public override void Init()
        {
            ((IPluginFunctionExtensible)PluginMenu).Define("/x_system/3_current_user", Resources.CaptionCurrentUser, "C");
            // Without this subscription the menu would keep its enabled state after a login or
            // logout.
            PluginAuth.CurrentChanged += (a, b) => OnEnabledChanged();
        }

        /// <summary>
        /// Captures PluginAuth.Current when the call is made, not when the repeater runs the
        /// transaction. The save runs through a repeater cloned for actionName.
        /// </summary>
        protected void TrySave(string passHash, string foreName, string surName, string actionName)
        {
            var data = new UserData(PluginAuth.Current, passHash, foreName, surName);
            PluginTransactionRepeater.Clone(actionName).Start(() => { ((IPluginModelFacadeBase)PluginModelFacade).Save(data); });
        }
    }
}
