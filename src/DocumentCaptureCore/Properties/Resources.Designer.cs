namespace DocumentCaptureCore.Properties {
    /// <summary>
    ///   指定した文字列をローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DocumentCaptureCore.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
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
        
        /// <summary>
        ///   バーコード検出 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string Barcode_Detection_Title {
            get {
                return ResourceManager.GetString("Barcode_Detection_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   選択範囲: に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string DetecteArea_Label {
            get {
                return ResourceManager.GetString("DetecteArea_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (処理なし) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string Label_TakeNoAction {
            get {
                return ResourceManager.GetString("Label_TakeNoAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   保存ドライブの空き容量が不足しています。
        ///不要なファイルを削除してください。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string Message_DiskSpaceNoEnough {
            get {
                return ResourceManager.GetString("Message_DiskSpaceNoEnough", resourceCulture);
            }
        }
        
        /// <summary>
        ///   画像の処理に失敗しました。ジョブ分離条件の見直しを行って下さい。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string Message_Error_ImageProcess {
            get {
                return ResourceManager.GetString("Message_Error_ImageProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   このフォーマットでは、2GB以上のファイルを作成でき
        ///ません。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string Message_FileFormatLimitation {
            get {
                return ResourceManager.GetString("Message_FileFormatLimitation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   不明なエラーによりファイルが作成できませんでした。
        ///Windowサービス(jobrunner.exe)を再起動してください。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string Message_UnknownError {
            get {
                return ResourceManager.GetString("Message_UnknownError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   OCR検出 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string OCR_Detection_Title {
            get {
                return ResourceManager.GetString("OCR_Detection_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ページ に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string Page_Label {
            get {
                return ResourceManager.GetString("Page_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Document Capture に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string String_AppName {
            get {
                return ResourceManager.GetString("String_AppName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   指定なし に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string String_NoDetectionArea {
            get {
                return ResourceManager.GetString("String_NoDetectionArea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   フォルダを開く に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string String_OpenFolder {
            get {
                return ResourceManager.GetString("String_OpenFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   スキャナーが使用中です に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string String_ScannerBusy {
            get {
                return ResourceManager.GetString("String_ScannerBusy", resourceCulture);
            }
        }
    }
}
