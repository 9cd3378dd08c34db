namespace ZenvoTro.SetupActions.Templates {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Templates {
        private static System.Resources.ResourceManager resourceMan;
        
        private static System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Templates() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("ZenvoTro.SetupActions.Templates.Templates", typeof(Templates).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ExternalActionTemplate {
            get {
                return ResourceManager.GetString("ExternalActionTemplate", resourceCulture);
            }
        }
        
        internal static string ExternalParamTemplate {
            get {
                return ResourceManager.GetString("ExternalParamTemplate", resourceCulture);
            }
        }
        
        internal static string ExternalTemplate {
            get {
                return ResourceManager.GetString("ExternalTemplate", resourceCulture);
            }
        }
        
        internal static string SetupInfoTemplate {
            get {
                return ResourceManager.GetString("SetupInfoTemplate", resourceCulture);
            }
        }
    }
}
