using System;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Management of named user views for a form.
    /// </summary>
    public interface ISettingsFormUserViewsBase
    {
        /// <summary>
        /// Raised before the current view changes.
        /// </summary>
        event EventHandler BeforeUserViewChanged;
        /// <summary>
        /// Raised when adding a view is requested.
        /// </summary>
        event EventHandler DemandAddUserViewSetting;
        /// <summary>
        /// Raised when removing all views is requested.
        /// </summary>
        event EventHandler DemandRemoveAllUserViewSettings;
        /// <summary>
        /// Raised when removing a view is requested.
        /// </summary>
        event EventHandler DemandRemoveUserViewSetting;
        /// <summary>
        /// Raised when saving the current view is requested.
        /// </summary>
        event EventHandler DemandSaveCurrentUserViewSetting;
        /// <summary>
        /// Raised when updating the current view data is requested.
        /// </summary>
        event EventHandler DemandUpdateCurrentUserViewData;
        /// <summary>
        /// Raised after the current view changed.
        /// </summary>
        event EventHandler UserViewChanged;

        /// <summary>
        ///     CurrentUserView
        /// </summary>
        INumberNameDescriptionObject CurrentUserView { get; set; }

        /// <summary>
        ///     Used as FormName addition for DB-Data
        ///     If FormName is empty its a Shared Default for the User
        /// </summary>
        string FormNameAddOn { get; set; }

        /// <summary>
        ///     Name
        /// </summary>
        string Name { get; }

        /// <summary>
        ///     Creates a User View
        /// </summary>
        void CreateUserView(INumberNameDescriptionObject userView);

        /// <summary>
        ///     QualifiedSettingKey
        /// </summary>
        string GetQualifiedSettingKey();

        /// <summary>
        ///     QualifiedSettingKeyOrdering
        /// </summary>
        string GetQualifiedSettingKeyOrdering();

        /// <summary>
        ///     Removes all User Views
        /// </summary>
        void RemoveAllUserViews();

        /// <summary>
        ///     Removes a User View
        /// </summary>
        void RemoveUserView(INumberNameDescriptionObject newUserView);

        /// <summary>
        ///     Saves the Current User View
        /// </summary>
        void SaveCurrentUserView();

        /// <summary>
        ///     Updates User View Data
        /// </summary>
        void UpdateCurrentUserViewData(INumberNameDescriptionObject userView);
    }
}
