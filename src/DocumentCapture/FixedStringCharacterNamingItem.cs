/*
 * A naming item that contributes a fixed text, "img" by default, followed by the texts of nested
 * child items in order. Save writes the text, the directory flag and a child count, then writes
 * each child recursively into a section named after its parent plus ".ItemN". Load clears the
 * children and rebuilds them through FileNamingScheme.Create, using the TypeId found in each child
 * section. Clone copies the text and flag and clones every child.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace DocumentCapture
{
	/// <summary>
	/// ファイル名設定の固定文字要綱に関する機能を提供します。
	/// </summary>
	public class FixedStringCharacterNamingItem : INamingSchemeItem
	{
		/// <summary>
		/// Default text used by the parameterless constructor, which FileNamingScheme.Create relies
		/// on. Load also uses it for a file item with no "String" key.
		/// </summary>
		string stringValue = "img";
		bool isDirectory;
		/// <summary>
		/// Child items appended after the fixed text. They are saved, loaded and cloned together
		/// with this item.
		/// </summary>
		readonly List<INamingSchemeItem> items = new List<INamingSchemeItem>();
		private readonly Guid typeId = new Guid("A26BBB1B-88DD-431E-8C74-9E09E2734390");

		/// <summary>
		/// <see cref="FixedStringCharacterNamingItem"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		public FixedStringCharacterNamingItem()
		{
		}

		/// <summary>
		/// 格納している要素の数を取得します。
		/// </summary>
		public int Count {
			get {
				return items.Count;
			}
		}
		
		/// <summary>
		/// ファイル名の名前を取得します。
		/// </summary>
		public string NameString {
			get {
				return stringValue;
			}
		}

		/// <summary>
		/// <see cref="FixedStringCharacterNamingItem"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="isDirectory">ディレクトリ名かどうか</param>
		public FixedStringCharacterNamingItem(bool isDirectory)
		{
			this.isDirectory = isDirectory;
		}
		
		/// <summary>
		/// <see cref="FixedStringCharacterNamingItem"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="fixedString">固定の文字列</param>
		/// <param name="isDirectory">ディレクトリ名かどうか</param>
		public FixedStringCharacterNamingItem(string fixedString, bool isDirectory)
		{
			this.stringValue = fixedString;
			this.isDirectory = isDirectory;
		}

		/// <summary>
		/// ファイル名設定の命名規則を文字列で返します。
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(stringValue);
			// Example: text "img" with one child whose text is "[OCR]" gives "img[OCR]". The
			// combined text is escaped later by FileNamingScheme.ToString.
			for (var index = 0; index < items.Count; index++) {
				sb.Append(items[index].ToString());
			}

			return sb.ToString();
		}

		/// <summary>
		/// 指定されたアイテムを、最後の要素として追加します。
		/// </summary>
		/// <param name="item">アイテム</param>
		public void Add(INamingSchemeItem item)
		{
			this.items.Add(item);
		}

		/// <summary>
		/// 指定した索引番号のアイテムを検索します。
		/// </summary>
		/// <param name="i">索引番号</param>
		/// <returns>アイテム</returns>
		public INamingSchemeItem GetItem(int i)
		{
			if (i >= 0 && i < items.Count) {
				return items[i];
			} else {
				throw new IndexOutOfRangeException();
			}
		}

		#region INamingSchemeItem 実装

		/// <summary>
		/// ディレクトリ名かどうかを返します。
		/// </summary>
		public bool IsDirectory {
			get {
				return isDirectory;
			}
		}

		/// <summary>
		/// 要素タイプを取得します。
		/// </summary>
		public Guid TypeId {
			get {
				return typeId;
			}
		}

		/// <summary>
		/// iniファイルに、現在の設定内容を保存します。
		/// </summary>
		/// <param name="document">ドキュメント</param>
		/// <param name="sectionName">セクション名</param>
		public void Save(IniDocument document, string sectionName)
		{
			document.SetValueAsString(sectionName, "TypeId", this.TypeId.ToString());
			document.SetValueAsInt(sectionName, "IsFolder", this.IsDirectory ? 1 : 0); //互換性の為に残す。
			document.SetValueAsString(sectionName, "String", this.stringValue);
			document.SetValueAsInt(sectionName, "ItemCount", this.items.Count);
			for (int index = 0; index < this.items.Count; index++) {
				// Children nest by suffix: the second child of section "FileName.Item0" is written
				// to "FileName.Item0.Item1", and its own children go one level deeper.
				string childSectionName = sectionName + ".Item" + index.ToString(CultureInfo.InvariantCulture);
				this.items[index].Save(document, childSectionName);
			}
		}
		
		/// <summary>
		/// 指定したiniファイルから読み出します。
		/// </summary>
		public void Load(IniDocument document, string sectionName)
		{
			this.isDirectory = document.GetValueAsInt(sectionName, "IsFolder", 0) != 0;
			// A directory item without a "String" key reads as an empty name, a file item as
			// "img".
			if (this.IsDirectory) {
				this.stringValue = document.GetValueAsString(sectionName, "String", string.Empty);
			} else {
				this.stringValue = document.GetValueAsString(sectionName, "String", "img");
			}
			var itemCount = document.GetValueAsInt(sectionName, "ItemCount", 0);

			// Children are cleared first, so loading into an existing item replaces its children
			// rather than appending to them.
			items.Clear();
			for (int index = 0; index < itemCount; index++) {
				string childSectionName = sectionName + ".Item" + index.ToString(CultureInfo.InvariantCulture);
				var typeId = new Guid(document.GetValueAsString(childSectionName, "TypeId", Guid.Empty.ToString()));
				// Sections with no TypeId or an unknown one are skipped, leaving fewer children
				// than ItemCount.
				if (typeId != Guid.Empty) {
					INamingSchemeItem item = FileNamingScheme.Create(typeId);
					if (item != null) {
						item.Load(document, childSectionName);
						this.items.Add(item);
					}
				}
			}
		}
		#endregion
		
		#region ICloneable Members
		/// <summary>
		/// 別のインスタンスに現在のインスタンスをコピーします。
		/// </summary>
		/// <returns>コピーされたインスタンス</returns>
		public object Clone()
		{
			FixedStringCharacterNamingItem newInstance = new FixedStringCharacterNamingItem(this.stringValue, this.IsDirectory);

			for (int index = 0; index < items.Count; index++) {
				// Children are cloned deeply, so edits to the copy's children leave this item's
				// untouched.
				newInstance.Add((INamingSchemeItem) items[index].Clone());
			}

			newInstance.stringValue = this.stringValue;
			return newInstance;
		}
		#endregion
	}
}
