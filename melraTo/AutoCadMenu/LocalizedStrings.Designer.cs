namespace AutoCadMenu
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), System.Diagnostics.DebuggerNonUserCodeAttribute(), System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LocalizedStrings
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal LocalizedStrings()
        {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(StringTable2.GetString(1), typeof(global::AutoCadMenu.LocalizedStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string MyCommandLocal
        {
            get
            {
                return ResourceManager.GetString(StringTable2.GetString(72), resourceCulture);
            }
        }

        internal static string MyLispFunctionLocal
        {
            get
            {
                return ResourceManager.GetString(StringTable2.GetString(101), resourceCulture);
            }
        }

        internal static string MyPickFirstLocal
        {
            get
            {
                return ResourceManager.GetString(StringTable2.GetString(140), resourceCulture);
            }
        }

        internal static string MySessionCmdLocal
        {
            get
            {
                return ResourceManager.GetString(StringTable2.GetString(173), resourceCulture);
            }
        }
    }
}
