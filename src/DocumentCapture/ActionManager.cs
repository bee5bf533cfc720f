/*
 * Describes one kind of capture action, either read from a per-action INI file or built in code,
 * and turns that description into live objects. The file constructor fills the name, module names,
 * type ID, icon paths, accepted save formats and flags; the other constructor and NullInit give a
 * manager that accepts every format. CreateAction and the three UI factory methods each load the
 * named module from the folder of the running assembly, create a factory class by fixed name, and
 * return null when the module or class cannot be loaded. SetActions replaces the list of saved
 * entries that Actions enumerates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using Mivolix.Action;

namespace DocumentCapture
{
    /// <summary>
    /// アクションを管理するためのクラス.
    /// </summary>
    public class ActionManager
    {
        /// <summary>
        /// A filter whose first comma-separated token equals this accepts every SaveFormat; it is
        /// also the default when the file has no AcceptableFileTypes key.
        /// </summary>
        private const string WildCard = "*";
        private const string ActionFactoryClassName = "Mivolix.Action.ActionFactory";

        /// <summary>
        /// Saved action entries of this type; replaced as a whole by SetActions and read through
        /// Actions.
        /// </summary>
        private readonly List<ActionProject> actions = new List<ActionProject>();
        /// <summary>
        /// Every constructor path assigns this, so the empty initial array only holds until then.
        /// </summary>
        private SaveFormat[] supportedFileTypes = new SaveFormat[0];

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="file">支援情報ファイル</param>
        public ActionManager(string file)
        {
            // A null or empty path yields the take-no-action manager with Guid.Empty as its type
            // ID and all formats; every other property stays at its default, so Enabled is false
            // and Id is 0.
            if (string.IsNullOrEmpty(file))
            {
                NullInit();
                return;
            }

            IniDocument doc = new IniDocument();
            doc.Load(file);

            // The icon paths below are built from the folder holding the file plus a subfolder
            // named after the file without its extension.
            var baseFolder = Path.GetDirectoryName(file);

            Name = ProjectUtility.LoadString(baseFolder, Path.GetFileNameWithoutExtension(file), "Caption");
            ExtensionUIModule = doc.GetValueAsString("Launch_Win", "ExtUIModule", string.Empty);
            ExtModule = doc.GetValueAsString("Launch_Win", "ExtActionModule", string.Empty);
            // new Guid throws FormatException if the TypeId key is missing (empty default) or
            // malformed, so every action file must carry a valid GUID here.
            TypeId = new Guid(doc.GetValueAsString("Launch", "TypeId", string.Empty));
            // For a file C:\act\Mail.ini this gives C:\act\Mail\icon.png; Icon32File below gives
            // C:\act\Mail\icon32.png the same way.
            IconFile = baseFolder + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(file) + Path.DirectorySeparatorChar + "icon.png";
            Icon32File = baseFolder + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(file) + Path.DirectorySeparatorChar + "icon32.png";

            string acceptableFileTypes = doc.GetValueAsString("Launch", "AcceptableFileTypes", WildCard);
            supportedFileTypes = ParseAdiFileFormatFilter(acceptableFileTypes);
            // Integer flags: any non-zero value means true, and a missing key means false.
            CanDeleteFile = doc.GetValueAsInt("Launch", "CanDeleteFile", 0) != 0;
            OrderHint = doc.GetValueAsInt("Launch", "OrderHint", 0);
            DestinationSelectionToolDisabled = doc.GetValueAsInt("Launch", "DestinationSelectionToolDisabled", 0) != 0;

            Id = 900;
            // Only managers read from a file start enabled; the other constructors leave Enabled
            // false.
            Enabled = true;
        }

        /// <summary>
        /// 指定したタイプIDと名称で初期化するコンストラクタ
        /// </summary>
        /// <param name="typeId">身元番号</param>
        /// <param name="name">アクション名称</param>
        public ActionManager(Guid typeId, string name)
        {
            Name = name;
            TypeId = typeId;
            // Managers built in code accept every SaveFormat value, with no filter parsing.
            supportedFileTypes = (SaveFormat[])Enum.GetValues(typeof(SaveFormat));
        }

        /// <summary>
        /// サブクラスはこのプロパティをオーバーライドして空アクションへの対応の法性を行う。
        /// </summary>
        public virtual bool CanCreateEmptyAction { get { return false; } }
        
        #region ParseAdiFileFormatFilter
        /// <summary>
        /// ADIファイル内のAcceptableFileTypesの値を基にサポートするファイルフォーマットの配列を戻す。
        /// </summary>
        /// <param name="fileFormatFilter">ADIファイル内のAcceptableFileTypesの値</param>
        /// <returns>サポートするファイルフォーマットの配列</returns>
        public static SaveFormat[] ParseAdiFileFormatFilter(string fileFormatFilter)
        {
            SaveFormat[] allFormat = (SaveFormat[])Enum.GetValues(typeof(SaveFormat));

            // from DCA/SaveFormatType.cs
            string[] formatStrings = { "JPEG", "PDF", "BMP", "TIFF", "MultiTiff", "PNG" };

            // fileFormatFilter must not be null. For example "pdf, Png ,xyz" splits into three
            // tokens; the trimmed "pdf" and "Png" match PDF and PNG case-insensitively, and "xyz"
            // matches nothing and is dropped, giving [PDF, PNG].
            string[] token = fileFormatFilter.Split(',');
            if (token.Length == 0)
                return allFormat;

            // Only a wildcard in the first position means all formats; in "PDF,*" the second token
            // matches no name and the result is just [PDF].
            if (token[0] == WildCard)
                return allFormat;

            // Duplicates are kept, so "PDF,pdf" yields PDF twice; an empty filter, or one with no
            // known names, yields an empty array, and the action then accepts no format.
            List<SaveFormat> list = new List<SaveFormat>();
            foreach (string s in token)
            {
                string filter = s.Trim();
                int index = Array.FindIndex(
                    formatStrings,
                    delegate(string value)
                    {
                        return string.Compare(value, filter, StringComparison.OrdinalIgnoreCase) == 0;
                    });

                if (index >= 0)
                {
                    // Converts the matched name back into the enum by name, so each entry of
                    // formatStrings must be spelled exactly like a SaveFormat member or Enum.Parse
                    // throws ArgumentException.
                    list.Add((SaveFormat)Enum.Parse(typeof(SaveFormat), formatStrings[index]));
                }
            }

            return list.ToArray();
        }
        #endregion /* ParseAdiFileFormatFilter */

        /// <summary>
        /// NullのActionManagerとして初期化する.
        /// </summary>
        private void NullInit()
        {
            Name = DocumentCaptureCore.Properties.Resources.Label_TakeNoAction;
            TypeId = Guid.Empty;
            supportedFileTypes = (SaveFormat[])Enum.GetValues(typeof(SaveFormat));
        }


        /// <summary>
        /// サポートするファイルフォーマットの配列を戻す。
        /// </summary>
        /// <returns>サポートするファイルフォーマットの配列</returns>
        public SaveFormat[] GetSupportedFileFormat()
        {
            // Returns the internal array itself, not a copy, so changes made by a caller alter
            // what IsSupported sees.
            return supportedFileTypes;
        }

        /// <summary>
        /// このアクションで処理済みのファイルを削除できるかどうかの判定.
        /// </summary>
        public bool CanDeleteFile
        {
            get;
            protected set;
        }

        /// <summary>
        /// エクスポートRibbonMenuに使うアイコンファイル情報.
        /// </summary>
        public string IconFile
        {
            get;
            protected set;
        }

        /// <summary>
        /// このアクションが呼び出すdllの名前
        /// </summary>
        public string ExtModule
        {
            get;
            protected set;
        }

        /// <summary>
        /// オプション画面を作るのに必要なdllの名前
        /// </summary>
        public string ExtensionUIModule
        {
            get;
            protected set;
        }

        /// <summary>
        /// アクション名称
        /// </summary>
        public string Name
        {
            get;
            protected set;
        }

        /// <summary>
        /// アクションのsingleton ID.
        /// </summary>
        public int Id
        {
            get;
            protected set;
        }

        /// <summary>
        /// アクションのベース位置
        /// </summary>
        public string SettingBaseLocation
        {
            get;
            protected set;
        }

        /// <summary>
        /// 身元番号.
        /// </summary>
        public Guid TypeId
        {
            get;
            protected set;
        }

        /// <summary>
        /// 出力先選択ツールのサポート (サポートしない場合はtrue)
        /// </summary>
        public bool DestinationSelectionToolDisabled
        {
            get;
            protected set;
        }

        /// <summary>
        /// エクスポートアクションアイコンファイル情報.
        /// </summary>
        public string Icon32File { get; protected set; }

        /// <summary>
        /// 設定UIをもっているか否か
        /// </summary>
        public bool HasSettingUI { get { return !string.IsNullOrEmpty(ExtensionUIModule); } }

        /// <summary>
        /// actionのリストにアクセスするためのプロパティ.
        /// </summary>
        public IEnumerable<ActionProject> Actions
        {
            get
            {
                // Enumerates the live list lazily; calling SetActions while a caller is still
                // iterating makes the list enumerator throw InvalidOperationException.
                foreach (ActionProject a in actions)
                    yield return a;
            }
        }

        /// <summary>
        /// アクションを保存する必要があるかを示すプロパティ.
        /// </summary>
        public bool IsSaveReuired
        {
            get
            {
                // Compares against one fixed type ID; every manager whose TypeId differs,
                // including the Guid.Empty null manager, reports that saving is required.
                Guid none = new System.Guid("4BC1135B-AFE0-483f-8B86-1F5DA1314D55");
                // None以外は保存の必要がある
                return (TypeId != none);
            }
        }

        /// <summary>
        /// アクションリストに表示するかを示すプロパティ.
        /// </summary>
        public bool Enabled
        {
            get;
            set;
        }

        /// <summary>
        /// alignment in the list.
        /// </summary>
        public int OrderHint
        {
            get;
            set;
        }

        /// <summary>
        /// キャプチャが終わって処理するにはアクションを作成する。一回だけの設定ならタイプIDは空で保存ファイル名は無しで渡されてくるので処理する。
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public virtual IAction CreateAction(string file)
        {
            // With no ExtModule this base method cannot build an action and returns null; the
            // built-in managers override it instead.
            if (!string.IsNullOrEmpty(ExtModule))
            {
                // クラス名も定数にして何かの拍子で取りこぼさないようにする。
                const string ClassName = "Mivolix.Action.ActionFactory";

                // The module name is resolved relative to the folder of the assembly containing
                // this code, not to the folder of the action file.
                var runningFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                // Module load failures and cast failures are swallowed and yield null. An
                // InvalidOperationException from loading or from the factory's Create deletes the
                // file passed in before null is returned. Other exception types from Create reach
                // the caller.
                try
                {
                    Assembly loadedModule = Assembly.LoadFile(Path.Combine(runningFolder, ExtModule));

                    // CreateInstance returns null when the module has no class with this exact
                    // name, which falls through to return null; a class that does not implement
                    // IActionFactory raises InvalidCastException.
                    IActionFactory actionFactory = (IActionFactory)loadedModule.CreateInstance(ClassName);
                    if (actionFactory != null)
                        return actionFactory.Create(TypeId, file);
                }
                catch (System.IO.FileLoadException)
                {
                }
                catch (BadImageFormatException)
                {
                }
                catch (System.IO.FileNotFoundException)
                {
                }
                catch (InvalidOperationException)
                {
                    // skip corrupted file
                    File.Delete(file);
                }
                catch (InvalidCastException)
                {
                }
            }

            return null;
        }

        /// <summary>
        /// 目的地選択ツールで用いるエクスポート用UIを構成する.
        /// </summary>
        public IActionRunnerUI CreateRunnerForm()
        {
            // Uses the same SettingUIFactory class as CreateSettingForm, but asks it for the
            // runner UI of the destination selection tool.
            if (!string.IsNullOrEmpty(ExtensionUIModule))
            {
                // クラス名も定数にして何かの拍子で取りこぼさないようにする。
                const string ClassName = "Mivolix.Action.SettingUIFactory";

                //  Load Setting dll
                var runningFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                try
                {
                    Assembly loadTargetAssembly = Assembly.LoadFile(Path.Combine(runningFolder, ExtensionUIModule));

                    // Create instance in core.
                    IActionSettingUIFactory settingFactory = (IActionSettingUIFactory)loadTargetAssembly.CreateInstance(ClassName);
                    // A missing factory class gives null, and the four caught load and type errors
                    // also give null; an InvalidCastException from the cast is not caught here.
                    if (settingFactory != null)
                        return settingFactory.CreateRunnerUI(TypeId);
                }
                catch (System.IO.FileLoadException)
                {
                    // Simple Skip when the dll is not found.
                }
                catch (BadImageFormatException)
                {
                    // Simple Skip when the dll not a Mivolix ADI Module dll.
                }
                catch (System.IO.FileNotFoundException)
                {
                }
                catch (TypeLoadException)
                {
                }
            }

            return null;
        }

        /// <summary>
        /// 設定でアクションオプション画面を判定するためのオーバーロード
        /// </summary>
        /// <returns></returns>
        public IActionSettingUI2 CreateSettingControl()
        {
            // Looks for a separate SettingUIFactory2 class in the same UI module, so a module can
            // provide this factory, the IActionSettingUIFactory one, or both.
            if (!string.IsNullOrEmpty(ExtensionUIModule))
            {
                // クラス名も定数にして何かの拍子で取りこぼさないようにする。
                const string ClassName = "Mivolix.Action.SettingUIFactory2";

                //  Load Setting dll
                var runningFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                try
                {
                    Assembly loadTargetAssembly = Assembly.LoadFile(Path.Combine(runningFolder, ExtensionUIModule));

                    // Create instance in core.
                    IActionSettingUIFactory2 settingFactory = (IActionSettingUIFactory2)loadTargetAssembly.CreateInstance(ClassName);
                    if (settingFactory != null)
                        return settingFactory.Create(TypeId);
                }
                catch (System.IO.FileLoadException)
                {
                    // Simple Skip when the dll is not found.
                }
                catch (BadImageFormatException)
                {
                    // Simple Skip when the dll not a Mivolix ADI Module dll.
                }
                catch (System.IO.FileNotFoundException)
                {
                }
                catch (TypeLoadException)
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Get setting form.
        /// </summary>
        /// <returns></returns>
        public IActionSettingUI CreateSettingForm()
        {
            // Same loading path as CreateRunnerForm, but calls Create to get the option form.
            if (!string.IsNullOrEmpty(ExtensionUIModule))
            {
                // クラス名も定数にして何かの拍子で取りこぼさないようにする。
                const string ClassName = "Mivolix.Action.SettingUIFactory";

                //  Load Setting dll
                var runningFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                try
                {
                    Assembly loadTargetAssembly = Assembly.LoadFile(Path.Combine(runningFolder, ExtensionUIModule));

                    // Create instance in core.
                    IActionSettingUIFactory settingFactory = (IActionSettingUIFactory)loadTargetAssembly.CreateInstance(ClassName);
                    if (settingFactory != null)
                        return settingFactory.Create(TypeId);
                }
                catch (System.IO.FileLoadException)
                {
                    // Simple Skip when the dll is not found.
                }
                catch (BadImageFormatException)
                {
                    // Simple Skip when the dll not a Mivolix ADI Module dll.
                }
                catch (System.IO.FileNotFoundException)
                {
                }
                catch (TypeLoadException)
                {
                }
            }
            return null;
        }

        /// <summary>
        /// 新規ActionListの項目を設定する。
        /// </summary>
        /// <param name="newActions">新ActionListの項目</param>
        public void SetActions(ActionProject[] newActions)
        {
            // Clears first, so the list always reflects only the latest call; passing null leaves
            // it empty.
            actions.Clear();

            // newActions が null の場合は、List 内の要素は 0 個になる。
            if (newActions != null)
                actions.AddRange(newActions);
        }

        /// <summary>
        /// 指定したファイルフォーマットをサポートしているかを判定する。
        /// </summary>
        /// <param name="currentFormat">指定ファイルフォーマット</param>
        /// <returns>サポートしているとき、true を戻す。</returns>
        public bool IsSupported(SaveFormat currentFormat)
        {
            // Linear search over the array returned by GetSupportedFileFormat.
            return Array.FindIndex(GetSupportedFileFormat(), delegate(SaveFormat value) { return value == currentFormat; }) >= 0;
        }

        /// <summary>
        /// ワンタイムアクションをサポートしているかを判定する。
        /// </summary>
        public bool IsOnetimeActionSupported
        {
            // True only when icon32.png exists in the action's subfolder; managers not built from
            // a file have a null Icon32File, for which File.Exists returns false.
            get { return File.Exists(Icon32File); }
        }
    }
}
