/*
 * Holds one ActionManager per action type ID and persists their saved entries in an INI table plus
 * one XML file per action. The constructor registers the built-in no-action and open-folder
 * managers and one manager per action file; Location must then be set before Load, Update or
 * CreateAction, which build paths under it. Update deletes a type's old action files, saves each
 * new action, replaces that manager's entries and rewrites the whole table. Load reads the table
 * back into every registered manager, and CreateAction hands the stored XML path for a type and
 * UID to that type's manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;

using Mivolix.Action;

namespace DocumentCapture
{
    /// <summary>
    /// Actionの生成元
    /// </summary>
    public class ActionStore
    {
        private const string ActionTableFile = "actionTable.ini";
        /// <summary>
        /// Each action's settings live in Location/&lt;uid&gt;.xml, with the GUID in its default
        /// hyphenated form.
        /// </summary>
        private const string FileExtension = ".xml";

        /// <summary>
        /// Keyed by ActionManager.TypeId, so each type ID can be registered only once.
        /// </summary>
        private readonly Dictionary<Guid, ActionManager> actionManagerList = new Dictionary<Guid, ActionManager>();

        /// <summary>
        /// Actionをファイルから保存あるいは読み込むところのディレクトリ
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// ActionManagerのコレクション
        /// </summary>
        public IEnumerable<ActionManager> Item
        {
            get { foreach (ActionManager manager in actionManagerList.Values) yield return manager; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="factorySettingFiles">設定ファイルのリスト</param>
        public ActionStore(string[] factorySettingFiles)
        {
            // factorySettingFiles must not be null; an empty array leaves only the two built-in
            // managers.
            InitializeActionFactory(factorySettingFiles);
        }

        /// <summary>
        /// AF情報を初期化する.
        /// </summary>
        /// <param name="factorySettingFiles">AF情報ファイルのリスト</param>
        private void InitializeActionFactory(string[] factorySettingFiles)
        {
            // 空リストに対応するManager
            ActionManager nullManager = new NullActionManager();
            // OpenFolderアクションのためのマネージャー
            ActionManager openFolderManager = new OpenFolderActionManager();

            // Dictionary.Add throws ArgumentException on a repeated key. An action file whose
            // TypeId is Guid.Empty or the open-folder GUID, an empty path in the list (which
            // becomes a Guid.Empty manager), or two files sharing a TypeId all make construction
            // fail.
            actionManagerList.Add(nullManager.TypeId, nullManager);
            actionManagerList.Add(openFolderManager.TypeId,openFolderManager);

            // AF情報ファイルはActionManagerで保管
            foreach (string actionFile in factorySettingFiles)
            {
                // A missing or malformed TypeId makes the ActionManager constructor throw, and
                // that exception leaves this constructor.
                ActionManager manager = new ActionManager(actionFile);
                actionManagerList.Add(manager.TypeId, manager);
            }
        }

        /// <summary>
        /// Writes a type's entries as item0000, item0001 and so on under the section named by its
        /// type ID, then the count, so Load can walk indexes 0 to count-1; a type with no entries
        /// still gets count=0.
        /// </summary>
        private static void StoreActions(IniDocument doc, ActionManager actionManager)
        {
            int entryCount = 0;

            foreach (ActionProject action in actionManager.Actions)
            {
                StoreActionEntry(doc, entryCount, action);
                entryCount++;
            }

            doc.SetValueAsInt(actionManager.TypeId.ToString(), "count", entryCount);  // アクションの数
        }

        /// <summary>
        /// Each entry is written twice: its name and type ID go under a section named by its UID,
        /// and its UID goes under the type's section at the given index.
        /// </summary>
        private static void StoreActionEntry(IniDocument doc, int entryIndex, ActionProject action)
        {
            String id = action.Uid.ToString();
            String typeId = action.TypeId.ToString();

            doc.SetValueAsString(id, "name", action.Name);  // アクションの名前
            doc.SetValueAsString(id, "TypeId", typeId);     // アクション生成元のアクションマネージャーのタイプID

            // アクションを格納する
            doc.SetValueAsString(typeId, "item" + entryIndex.ToString("D4", CultureInfo.InvariantCulture), id);
        }

        /// <summary>
        /// アクションのロード
        /// </summary>
        public void Load()
        {
            // The table is always read from Location/actionTable.ini.
            if (string.IsNullOrEmpty(Location))
                throw new InvalidOperationException("Location is empty");
            Load(Path.Combine(Location, ActionTableFile));
        }

        /// <summary>
        /// 指定パスにアクションを保存
        /// </summary>
        private void Save()
        {
            if (string.IsNullOrEmpty(Location))
                throw new InvalidOperationException("Location is empty");
            Save(Path.Combine(Location, ActionTableFile));
        }

        /// <summary>
        /// アクションテーブルを指定ファイルに保存する
        /// </summary>
        /// <param name="actionTableIniFile">保存先ファイル</param>
        public void Save(string actionTableIniFile)
        {
            // Builds a fresh document, so what is saved is exactly the registered managers and
            // their current entries.
            IniDocument doc = new IniDocument();
            doc.SetValueAsInt("ActionTypes", "count", actionManagerList.Count);

            int number = 0;

            foreach (var actionManager in actionManagerList.Values)
            {
                // Type IDs are numbered TypeId0000 upward in dictionary order. Load does not read
                // this section; it walks the registered managers instead.
                doc.SetValueAsString("ActionTypes", "TypeId" + number.ToString("D4", CultureInfo.InvariantCulture), actionManager.TypeId.ToString());
                // ExtModule is never assigned for the two built-in managers, so their value here
                // is null.
                doc.SetValueAsString(actionManager.TypeId.ToString(), "Module", actionManager.ExtModule);

                StoreActions(doc, actionManager);
                number++;
            }

            doc.Save(actionTableIniFile);
        }

        /// <summary>
        /// アクションテーブルを指定ファイルから読み込む
        /// </summary>
        /// <param name="actionTableIniFile">読み込むファイル</param>
        public void Load(string actionTableIniFile)
        {
            IniDocument doc = new IniDocument();
            doc.Load(actionTableIniFile);

            // Every registered manager gets its list replaced, including types absent from the
            // file, which end up with no entries; type IDs in the file with no registered manager
            // are ignored.
            foreach (ActionManager manager in actionManagerList.Values)
                LoadActions(doc, manager);
        }

        private static void LoadActions(IniDocument doc, ActionManager actionManager)
        {
            string typeId = actionManager.TypeId.ToString();
            int actionCount = doc.GetValueAsInt(actionManager.TypeId.ToString(), "count", 0);

            List<ActionProject> restoredActions = new List<ActionProject>();

            for (int i = 0; i < actionCount; i++)
            {
                // A missing item key reads as empty and is skipped by CreateAction, so a gap
                // shrinks the restored list instead of failing.
                string id = doc.GetValueAsString(typeId, "item" + i.ToString("D4", CultureInfo.InvariantCulture), string.Empty);

                ActionProject newProject = CreateAction(doc, typeId, id);
                if (newProject != null)
                {
                    restoredActions.Add(newProject);
                }
            }

            actionManager.SetActions(restoredActions.ToArray());
        }

        /// <summary>
        /// Name comes from the section named by the UID; Id and SettingBaseLocation are left at
        /// their defaults.
        /// </summary>
        private static ActionProject CreateAction(IniDocument doc, string typeId, string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            // new Guid throws FormatException for a malformed UID string, and that aborts the
            // whole Load.
            return new ActionProject()
            {
                TypeId = new Guid(typeId),
                Uid = new Guid(id),
                Name = doc.GetValueAsString(id, "name", string.Empty),
            };
        }

        /// <summary>
        /// アクションを作る.
        /// </summary>
        /// <param name="typeId">アクションのタイプ</param>
        /// <param name="actionUid">アクションのID</param>
        /// <returns>作られたアクション</returns>
        public IAction CreateAction(Guid typeId, Guid actionUid)
        {
            // Location must be set or this throws, and an unregistered type ID gives null. For
            // example, type T and UID U resolve to Location/U.xml, which is passed to T's manager;
            // that manager's CreateAction may still return null.
            if (!string.IsNullOrEmpty(Location))
            {
                if (actionManagerList.ContainsKey(typeId))
                    return actionManagerList[typeId].CreateAction(Path.Combine(Location, actionUid + FileExtension));
            }
            else
            {
                throw new InvalidOperationException("Please initialize database location before calling this method.");
            }

            return null;
        }

        /// <summary>
        /// アクションマネージャを得る.
        /// </summary>
        /// <param name="typeId">アクションのタイプ</param>
        /// <returns></returns>
        public ActionManager GetAcionManager(Guid typeId)
        {
            // Null for an unregistered type.
            if (actionManagerList.ContainsKey(typeId))
                return actionManagerList[typeId];

            return null;
        }
        
        /// <summary>
        /// アクションマネージャを更新する。
        /// </summary>
        /// <param name="typeId">アクションのタイプ</param>
        /// <param name="actions">アクションのリスト</param>
        public void Update(Guid typeId, IAction[] actions)
        {
            // actions must not be null, and typeId must name a registered manager, because the
            // manager is dereferenced below without a null check.
            ActionProject[] newActions = new ActionProject[actions.Length];
            var manager = GetAcionManager(typeId);

            // Old XML files are removed before new ones are written, so actions dropped from the
            // list lose their files, while kept ones are rewritten under the same UID.
            DeleteActionSettings(manager);

            // The folder is created only when Location is set; the final Save() still throws if
            // Location is empty.
            if (!string.IsNullOrEmpty(Location))
                Directory.CreateDirectory(Location);


            int number = 0;

            foreach (IAction action in actions)
            {
                newActions[number] = new ActionProject(action);
                // The file name comes from the action's Id, which ActionProject also stores as
                // Uid, so CreateAction later finds the same file.
                string actionFile = Path.Combine(Location, action.Id + FileExtension);
                action.Save(actionFile);
                ++number;
            }

            // Entries are replaced only after every action has saved. An exception from
            // action.Save leaves the old list in memory, with the old files already deleted.
            manager.SetActions(newActions);

            // Rewrites the table for all types, not only this one.
            Save();
        }

        #region Delete
        /// <summary>
        /// Actionマネージャに格納しているActionProjectを削除する.
        /// </summary>
        /// <param name="targetManager">Actionマネージャ</param>
        private void DeleteActionSettings(ActionManager targetManager)
        {
            foreach (ActionProject project in targetManager.Actions)
            {
                string fileName = Path.Combine(Location, project.Uid + FileExtension);
                if (File.Exists(fileName))
                {
                    // A file that cannot be deleted is left in place without notice; it is
                    // overwritten if an action with that UID is saved again.
                    try { File.Delete(fileName); }
                    catch (IOException) { }
                    catch (UnauthorizedAccessException) { }
                }
            }
        }
        #endregion
        #region OpenFolderActionManager
        /// <summary>
        /// フォルダをExplorerで開くActionを管理するクラス.
        /// </summary>
        private class OpenFolderActionManager : ActionManager
        {
            /// <summary>
            /// Fixed type ID that ties this manager, its actions' TypeId and their table entries
            /// together.
            /// </summary>
            private static readonly Guid OpenFolderActionTypeId = new Guid("893E1127-852A-4032-977B-3DD51C30B294");

            #region SimpleOpenFolderAction
            private class SimpleOpenFolderAction : IAction
            {
                private string targetFolder;

                private void OpenFolderWithExplorer()
                {
                    // Starting a folder path as a process opens it in the shell's file browser;
                    // Close only releases the process handle.
                    Process proc = Process.Start("\"" + targetFolder + "\"");
                    if (proc != null)
                        proc.Close();
                }

                public void AddFile(IFileInfo fileInfo)
                {
                    // Only the first file decides the folder; later files are ignored.
                    if (!string.IsNullOrEmpty(targetFolder))
                        return;

                    // Defaults to the file's own folder, which the BaseFolder property replaces
                    // when it names an existing directory; any error reading or casting the
                    // property keeps the default.
                    targetFolder = Path.GetDirectoryName(fileInfo.FileName);
                    try
                    {
                        string folder = (string)fileInfo.GetProperty("BaseFolder");
                        if (Directory.Exists(folder))
                            targetFolder = folder;
                    }
                    catch (Exception)
                    {
                    }
                }

                public bool Cancel()
                {
                    return true;
                }

                /// <summary>
                /// Reports 100 percent right after launching, without waiting for the browser.
                /// </summary>
                public void DoAction()
                {
                    OpenFolderWithExplorer();
                    if (ProgressChanged != null)
                        ProgressChanged(this, new ProgressChangedEventArgs(100, null));
                }

                /// <summary>
                /// Every instance reports Guid.Empty and ignores assignments, and Save writes
                /// nothing, so this action never has an XML file of its own.
                /// </summary>
                public Guid Id
                {
                    get
                    {
                        return Guid.Empty;
                    }
                    set
                    {
                    }
                }

                public string Name
                {
                    get
                    {
                        return string.Empty;
                    }
                    set
                    {
                    }
                }

                public event ProgressChangedEventHandler ProgressChanged;

                public void Save(string fileName)
                {
                }

                public void SetParameter(string name, object value)
                {
                    // Can override the folder at any time, even after AddFile, but only with a
                    // string value.
                    if (name == "BaseFolder" && value is string)
                        targetFolder = (string)value;
                }

                public Guid TypeId
                {
                    get
                    {
                        // Matches the manager's TypeId, so an ActionProject built from this action
                        // points back to this manager.
                        return ActionStore.OpenFolderActionManager.OpenFolderActionTypeId;
                    }
                }
            }
            #endregion /* SimpleOpenFolderAction */

            public OpenFolderActionManager()
                : base(OpenFolderActionTypeId, DocumentCaptureCore.Properties.Resources.String_OpenFolder)
            {
                // Lower than the default of 0 read from action files, and above the null manager's
                // -99.
                OrderHint = -1;
            }

            /// <summary>
            /// Allows an action of this type with no stored settings; CreateAction ignores the file
            /// path and returns a new instance each call.
            /// </summary>
            public override bool CanCreateEmptyAction { get { return true; } }

            public override IAction CreateAction(string file)
            {
                return new SimpleOpenFolderAction();
            }
        }
        #endregion /* OpenFolderActionManager */

        #region NullActionManager
        /// <summary>
        /// 「何もしない」のためのActionManager
        /// </summary>
        private class NullActionManager : ActionManager
        {
            /// <summary>
            /// Guid.Empty is also the type ID of an ActionManager built from an empty path, so both
            /// cannot be registered in one store.
            /// </summary>
            private static readonly Guid NullActionTypeId = Guid.Empty;

            #region NullAction
            /// <summary>
            /// 何もしない時のためのアクション（Dummy action）
            /// </summary>
            private class NullAction : IAction
            {
                /// <summary>
                /// 処理対象ファイルを追加する。
                /// </summary>
                /// <param name="fileInfo">処理対象ファイル情報</param>
                public void AddFile(IFileInfo fileInfo)
                {
                }

                /// <summary>
                /// 処理をキャンセルする。
                /// </summary>
                /// <returns></returns>
                public bool Cancel()
                {
                    return true;
                }

                public void DoAction()
                {
                    // Does nothing except report completion, so a caller waiting on progress still
                    // sees it finish.
                    if (ProgressChanged != null)
                        ProgressChanged(this, new ProgressChangedEventArgs(100, null));
                }

                /// <summary>
                /// 登録UID
                /// </summary>
                public Guid Id
                {
                    get { return Guid.Empty; }
                    set { } // Dummy implement
                }

                /// <summary>
                /// 登録名称
                /// </summary>
                public string Name
                {
                    get { return string.Empty; }
                    set { } // Dummy implement
                }

                /// <summary>
                /// 進捗状態を更新する
                /// </summary>
                public event ProgressChangedEventHandler ProgressChanged;

                /// <summary>
                /// 保存する
                /// </summary>
                /// <param name="fileName"></param>
                public void Save(string fileName)
                {
                }

                /// <summary>
                /// パラメータを設定する
                /// </summary>
                /// <param name="name">パラメータ変数名</param>
                /// <param name="value">設定値</param>
                public void SetParameter(string name, object value)
                {
                }

                /// <summary>
                /// 固定UID → クラスが一致しているか確認する.
                /// </summary>
                public Guid TypeId
                {
                    get { return NullActionTypeId; }
                }
            }
            #endregion /* NullAction */

            public NullActionManager()
                : base(NullActionTypeId, DocumentCaptureCore.Properties.Resources.Label_TakeNoAction)
            {
                OrderHint = -99;
            }

            /// <summary>
            /// 空アクションへの対応をサポート
            /// </summary>
            public override bool CanCreateEmptyAction { get { return true; } }

            /// <summary>
            /// NullActionの実体を作る
            /// </summary>
            /// <param name="file"></param>
            /// <returns>NullActionのインスタンス</returns>
            public override IAction CreateAction(string file)
            {
                return new NullAction();
            }
        }
        #endregion /* NullActionManager */
    }
}
