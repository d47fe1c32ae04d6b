    
    
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder というクラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションを指定して ResGen
    // を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed class Resources2 {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources2() {
        }
        
        /// <summary>
        ///   The cached ResourceManager over the embedded Resources2.resx.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources2", typeof(Resources2).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Drawing.Bitmap CertificateIcon() {
            return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("CertificateIcon", resourceCulture)));
        }
        
        internal static global::System.Drawing.Bitmap TseIcon() {
            return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("TseIcon", resourceCulture)));
        }
        
        internal static global::System.Drawing.Bitmap LmnPowerPluggedPic() {
            return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("LmnPowerPluggedPic", resourceCulture)));
        }
        
        internal static global::System.Drawing.Bitmap LmnBatteryPic() {
            return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("LmnBatteryPic", resourceCulture)));
        }
    }
