namespace MobileTicket.Forms.Images {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, telle que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class MapAssets {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MapAssets() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager, mise en cache, utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MobileTicket.Forms.Images.MapAssets", typeof(MapAssets).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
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
        
        internal static byte[] IconTransportStation {
            get {
                object obj = ResourceManager.GetObject("IconTransportStation", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] Lines {
            get {
                object obj = ResourceManager.GetObject("Lines", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] parkingmetergreen {
            get {
                object obj = ResourceManager.GetObject("parkingmetergreen", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] parkingmetergreenselected {
            get {
                object obj = ResourceManager.GetObject("parkingmetergreenselected", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] parkingmeterorange {
            get {
                object obj = ResourceManager.GetObject("parkingmeterorange", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] parkingmeterorangeselected {
            get {
                object obj = ResourceManager.GetObject("parkingmeterorangeselected", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] parkingmeteryellow {
            get {
                object obj = ResourceManager.GetObject("parkingmeteryellow", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] parkingmeteryellowselected {
            get {
                object obj = ResourceManager.GetObject("parkingmeteryellowselected", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] parkingmeterztcd {
            get {
                object obj = ResourceManager.GetObject("parkingmeterztcd", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] parkingmeterztcdselected {
            get {
                object obj = ResourceManager.GetObject("parkingmeterztcdselected", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] pmrparkingfree {
            get {
                object obj = ResourceManager.GetObject("pmrparkingfree", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] pmrparkingoccupied {
            get {
                object obj = ResourceManager.GetObject("pmrparkingoccupied", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] pmrparkingunknow {
            get {
                object obj = ResourceManager.GetObject("pmrparkingunknow", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] zones {
            get {
                object obj = ResourceManager.GetObject("zones", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}
