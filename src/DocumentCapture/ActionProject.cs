using System;

using Mivolix.Action;

namespace DocumentCapture
{
    /// <summary>
    /// 保存されたアクションの登録情報.
    /// </summary>
    public class ActionProject
    {
        /// <summary>
        /// アクションの名前
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// アクションのID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// アクションのベース位置
        /// </summary>
        public string SettingBaseLocation { get; set; }

        /// <summary>
        /// 登録UID
        /// </summary>
        public Guid Uid { get; set; }

        /// <summary>
        /// アクション生成元のアクションマネージャーのタイプID
        /// </summary>
        public Guid TypeId { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public ActionProject()
        {
        }

        /// <summary>
        /// アクションの情報で初期化するコンストラクタ
        /// </summary>
        /// <param name="action">元になるアクション</param>
        public ActionProject(IAction action)
        {
            // Id, SettingBaseLocation and TypeId alone are not enough to rebuild an action; Uid
            // later names its settings file "<Uid>.xml".
            Name = action.Name;
            Uid = action.Id;
            TypeId = action.TypeId;
        }
    }
}
