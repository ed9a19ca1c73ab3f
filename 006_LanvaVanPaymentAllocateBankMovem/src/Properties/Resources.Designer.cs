namespace LanvaVan.Payment.AllocateBankMovements.Properties {


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal partial class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LanvaVan.Payment.AllocateBankMovements.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AccessBookCaption {
            get {
                return ResourceManager.GetString("AccessBookCaption", resourceCulture);
            }
        }
        
        internal static string AccessBookDescription {
            get {
                return ResourceManager.GetString("AccessBookDescription", resourceCulture);
            }
        }
        
        internal static string AccessCaption {
            get {
                return ResourceManager.GetString("AccessCaption", resourceCulture);
            }
        }
        
        internal static string ActionNameBookBankMovements {
            get {
                return ResourceManager.GetString("ActionNameBookBankMovements", resourceCulture);
            }
        }
        
        internal static string Caption {
            get {
                return ResourceManager.GetString("Caption", resourceCulture);
            }
        }
        
        internal static string ErrorUpdateMovementsCaption {
            get {
                return ResourceManager.GetString("ErrorUpdateMovementsCaption", resourceCulture);
            }
        }
        
        internal static string ErrorUpdateMovementsText {
            get {
                return ResourceManager.GetString("ErrorUpdateMovementsText", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap FormRunHS {
            get {
                object obj = ResourceManager.GetObject("FormRunHS", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string MessageCaptionDemandOpenBankMovements {
            get {
                return ResourceManager.GetString("MessageCaptionDemandOpenBankMovements", resourceCulture);
            }
        }
        
        internal static string MessageCaptionDemandUpdate {
            get {
                return ResourceManager.GetString("MessageCaptionDemandUpdate", resourceCulture);
            }
        }
        
        internal static string MessageTextNotPossibleToBookBankMovements {
            get {
                return ResourceManager.GetString("MessageTextNotPossibleToBookBankMovements", resourceCulture);
            }
        }
        
        internal static string MessageUnexpectedSubtotalCaption {
            get {
                return ResourceManager.GetString("MessageUnexpectedSubtotalCaption", resourceCulture);
            }
        }
        
        internal static string MessageUnexpectedSubtotalText {
            get {
                return ResourceManager.GetString("MessageUnexpectedSubtotalText", resourceCulture);
            }
        }
        
        internal static string ProgressBook {
            get {
                return ResourceManager.GetString("ProgressBook", resourceCulture);
            }
        }
        
        internal static string ProgressDeleteLost {
            get {
                return ResourceManager.GetString("ProgressDeleteLost", resourceCulture);
            }
        }
        
        internal static string QuestionBookAndDeleteLostCaption {
            get {
                return ResourceManager.GetString("QuestionBookAndDeleteLostCaption", resourceCulture);
            }
        }
        
        internal static string QuestionBookCaption {
            get {
                return ResourceManager.GetString("QuestionBookCaption", resourceCulture);
            }
        }
        
        internal static string QuestionBookTextInstruction {
            get {
                return ResourceManager.GetString("QuestionBookTextInstruction", resourceCulture);
            }
        }
        
        internal static string QuestionBookTextMultiple {
            get {
                return ResourceManager.GetString("QuestionBookTextMultiple", resourceCulture);
            }
        }
        
        internal static string QuestionBookTextSingle {
            get {
                return ResourceManager.GetString("QuestionBookTextSingle", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteLostTextMultiple {
            get {
                return ResourceManager.GetString("QuestionDeleteLostTextMultiple", resourceCulture);
            }
        }
        
        internal static string QuestionDeleteLostTextSingle {
            get {
                return ResourceManager.GetString("QuestionDeleteLostTextSingle", resourceCulture);
            }
        }
        
        internal static string QuestionTextDemandOpenBankMovementsPendingBankMovementsForBooking {
            get {
                return ResourceManager.GetString("QuestionTextDemandOpenBankMovementsPendingBankMovementsForBooking", resourceCulture);
            }
        }
        
        internal static string QuestionTextDemandUpdatePendingBankMovementsForBooking {
            get {
                return ResourceManager.GetString("QuestionTextDemandUpdatePendingBankMovementsForBooking", resourceCulture);
            }
        }
        
        internal static string StatusNewOpenItemAcceptable {
            get {
                return ResourceManager.GetString("StatusNewOpenItemAcceptable", resourceCulture);
            }
        }
        
        internal static string StatusNewOpenItemMissingNumber {
            get {
                return ResourceManager.GetString("StatusNewOpenItemMissingNumber", resourceCulture);
            }
        }
    }
}
