namespace ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class StringsOpcUa {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringsOpcUa() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ELREVIA.IecSymbolPublishing.Protocols.OpcUaPlcOpen.StringsOpcUa", typeof(StringsOpcUa).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ChangePlcOpenSymbolSetAction_Description {
            get {
                return ResourceManager.GetString("ChangePlcOpenSymbolSetAction_Description", resourceCulture);
            }
        }
        
        internal static string Error_UaCoreModelNotFound {
            get {
                return ResourceManager.GetString("Error_UaCoreModelNotFound", resourceCulture);
            }
        }
        
        internal static string ErrorLm_SymbolDecl {
            get {
                return ResourceManager.GetString("ErrorLm_SymbolDecl", resourceCulture);
            }
        }

        internal static string FirstSymbolSetDefaultName {
            get {
                return ResourceManager.GetString("FirstSymbolSetDefaultName", resourceCulture);
            }
        }
        
        internal static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        internal static string ProtocolObject_BaseName {
            get {
                return ResourceManager.GetString("ProtocolObject_BaseName", resourceCulture);
            }
        }
        
        internal static string ProtocolObject_FactoryName {
            get {
                return ResourceManager.GetString("ProtocolObject_FactoryName", resourceCulture);
            }
        }
        
        internal static string SymbolSet_NotAvailable {
            get {
                return ResourceManager.GetString("SymbolSet_NotAvailable", resourceCulture);
            }
        }
    }
}
