/*
 * Holds the ordered list of items that make up a generated file path and turns it into a string.
 * Each item's text is escaped, and a directory separator follows each directory item. Items are
 * saved to ini sections numbered by position, together with a count. To load them back, each
 * section's TypeId is read and Create makes a fresh instance of the matching prototype, which then
 * reads its own keys. The static prototype list is shared by all instances and by
 * FixedStringCharacterNamingItem, which uses Create for its nested items.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using IO = System.IO;

namespace DocumentCapture
{
	/// <summary>
	/// ファイル名設定の命名規則を提供します。
	/// </summary>
	public class FileNamingScheme : ICloneable
	{
		/// <summary>
		/// Built once by InitPrototype. Only each prototype's type and TypeId are used; the
		/// constructor arguments given there do not reach created items.
		/// </summary>
		private static List<INamingSchemeItem> itemPrototypes;
		private const string SaveKey = "File Naming Scheme";

		private readonly List<INamingSchemeItem> items = new List<INamingSchemeItem>();

		/// <summary>
		/// <see cref="FileNamingScheme"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		public FileNamingScheme()
		{
			InitPrototype();
		}
		
		/// <summary>
		/// <see cref="FileNamingScheme"/> クラスのコピー コンストラクタとして、新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="fileNamingScheme">コピー元の <see cref="FileNamingScheme"/> クラスのインスタンス</param>
		public FileNamingScheme(FileNamingScheme fileNamingScheme)
		{
			// Each item is cloned, so the two schemes share no item objects.
			foreach (INamingSchemeItem item in fileNamingScheme.items) {
				items.Add((INamingSchemeItem) item.Clone());
			}
		}

		/// <summary>
		/// 保存されている要素の数を取得します。
		/// </summary>
		public int Count {
			get {
				return items.Count;
			}
		}

		/// <summary>
		/// 指定されたアイテムを、最後の要素として追加します。
		/// </summary>
		/// <param name="item">要素</param>
		public void Add(INamingSchemeItem item)
		{
			items.Add(item);
		}

		/// <summary>
		/// ファイル名設定の命名規則を文字列で返します。
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			var index = 0;
			INamingSchemeItem prevItem = null;
			foreach (INamingSchemeItem item in items) {
				// Escaping runs before the separator is appended, so on Windows a '/' in decoded
				// text turns into '_' instead of opening a folder.
				string name = PathUtility.CreateEscapedFileName(item.ToString());
				// An underscore follows a date-time item that is part of the file name, e.g. a
				// date item then "img" gives "<date>_img". After a directory item, the separator
				// already divides the two.
				if (null != prevItem && false == prevItem.IsDirectory &&
				    prevItem is DateTimeCharacterNamingItem && 0 < index)
				{
					sb.Append("_");
				}
				sb.Append(name);

				if (item.IsDirectory) {
					sb.Append(IO.Path.DirectorySeparatorChar);
				}
				prevItem = item;
				index++;
			}

			return sb.ToString();
		}

		/// <summary>
		/// 連番を使用している場合に足す整数をセットします。
		/// </summary>
		/// <param name="index">足す整数</param>
		public virtual void SetPageIndex(int index)
		{
		}

		static FileNamingScheme()
		{
		}

		private static void InitPrototype()
		{
			if (itemPrototypes == null) {
				itemPrototypes =  new List<INamingSchemeItem>();
				itemPrototypes.Add(new DateTimeCharacterNamingItem(DateTime.Now));
				itemPrototypes.Add(new FixedStringCharacterNamingItem(false));
				itemPrototypes.Add(new CounterCharacterNamingItem(3, 1));
				itemPrototypes.Add(new BarcodeCharacterNamingItem());
				itemPrototypes.Add(new OcrCharacterNamingItem());
			}
		}

		/// <summary>
		/// iniファイルに、現在の設定内容を保存します。
		/// </summary>
		/// <param name="fileName">保存するファイル名</param>
		public void Save(string fileName)
		{
			IniDocument document = new IniDocument();
			document.Load(fileName);
			// Item sections are written as "FileName.Item0", "FileName.Item1" and onward, and
			// ItemCount tells Load how many to read.
			document.SetValueAsInt(SaveKey, "ItemCount", items.Count);
			for (int index = 0; index < items.Count; index++) {
				var sectionName = "FileName.Item" + index.ToString(CultureInfo.InvariantCulture);
				var item = items[index];
				item.Save(document, sectionName);
				// Written after the item's own Save, so these two keys end up holding the item's
				// TypeId and IsDirectory.
				document.SetValueAsString(sectionName, "TypeId", item.TypeId.ToString());
				document.SetValueAsInt(sectionName, "IsFolder", item.IsDirectory ? 1 : 0); //互換性の為に残す。
			}
			
			document.Save(fileName);
		}


		/// <param name="file">設定ファイルのパス</param>
		/// <param name="parentSection">親のセクション名</param>
		internal void Save(string file, string parentSection)
		{
			IniDocument document = new IniDocument();
			document.Load(file);
			// Same layout with a prefix: for parentSection "Job" the count goes to "Job.File
			// Naming Scheme" and the items to "Job.FileName.Item0" and onward.
			string sectionName = parentSection + "." + SaveKey;
			document.SetValueAsInt(sectionName, "ItemCount", items.Count);
			for (int index = 0; index < items.Count; index++) {
				var saveKey = parentSection + ".FileName.Item" + index.ToString(CultureInfo.InvariantCulture);
				var item = items[index];
				item.Save(document, saveKey);
				document.SetValueAsString(saveKey, "TypeId", item.TypeId.ToString());
				document.SetValueAsInt(saveKey, "IsFolder", item.IsDirectory ? 1 : 0); //互換性の為に残す。
			}
			
			document.Save(file);
		}
		
		/// <summary>
		/// 指定した指定したiniファイルから読み出します。
		/// </summary>
		/// <param name="fileName">設定ファイルのパス</param>
		public void Load(string fileName)
		{
			IniDocument document = new IniDocument();
			document.Load(fileName);
			var itemCount = document.GetValueAsInt(SaveKey, "ItemCount", 0);

			// Existing items are dropped even when the file has no count, which leaves the scheme
			// empty.
			items.Clear();
			for (int index = 0; index < itemCount; index++) {
				string sectionName = "FileName.Item" + index.ToString(CultureInfo.InvariantCulture);
				// A missing TypeId reads as the empty Guid and is skipped, as is an unknown type,
				// so the loaded Count can be smaller than ItemCount. A malformed Guid string
				// throws FormatException.
				var typeId = new Guid(document.GetValueAsString(sectionName, "TypeId", Guid.Empty.ToString()));
				if (typeId != Guid.Empty) {
					INamingSchemeItem item = Create(typeId);
					if (item != null) {
						item.Load(document, sectionName);
						items.Add(item);
					}
				}
			}
		}

		/// <param name="fileName">設定ファイルのパス</param>
		/// <param name="parentSection">親のセクション名</param>
		internal void Load(string fileName, string parentSection)
		{
			IniDocument document = new IniDocument();
			document.Load(fileName);
			string sectionName = parentSection + "." + SaveKey;
			var itemCount = document.GetValueAsInt(sectionName, "ItemCount", 0);

			items.Clear();
			for (int index = 0; index < itemCount; index++) {
				var loadKey = parentSection + ".FileName.Item" + index.ToString(CultureInfo.InvariantCulture);
				var typeId = new Guid(document.GetValueAsString(loadKey, "TypeId", Guid.Empty.ToString()));
				if (typeId != Guid.Empty) {
					INamingSchemeItem item = Create(typeId);
					if (item != null) {
						item.Load(document, loadKey);
						items.Add(item);
					}
				}
			}
		}

		/// <summary>
		/// ファイル名設定の命名要綱を生成します。
		/// </summary>
		/// <param name="typeId">GUID形式の要素タイプ</param>
		/// <returns>ファイル名設定の命名要綱</returns>
		public static INamingSchemeItem Create(Guid typeId)
		{
			if (itemPrototypes == null) {
				InitPrototype();
			}
			foreach (INamingSchemeItem prototype in itemPrototypes) {
				if (prototype.TypeId == typeId) {
					// Needs a public parameterless constructor on the item type. The new instance
					// has default state until its Load runs.
					return (INamingSchemeItem) Activator.CreateInstance(prototype.GetType());
				}
			}
			return null;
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
				// Out-of-range indexes, including negatives, throw rather than return null.
				throw new IndexOutOfRangeException();
			}
		}

		/// <summary>
		/// 指定した要素タイプの要素を検索します。
		/// </summary>
		/// <param name="typeId">要素タイプ</param>
		/// <returns>要素</returns>
		public INamingSchemeItem GetItem(Guid typeId)
		{
			foreach (INamingSchemeItem item in items) {
				// Returns the first item of that type when several share it, or null when none
				// does.
				if (item.TypeId == typeId) {
					return item;
				}
			}
			return null;
		}

		#region ICloneable Members

		/// <summary>
		/// 別のインスタンスに現在のインスタンスをコピーします。
		/// </summary>
		/// <returns>コピーされたインスタンス</returns>
		public virtual object Clone()
		{
			FileNamingScheme newInstance = new FileNamingScheme();

			foreach (INamingSchemeItem item in items) {
				newInstance.items.Add((INamingSchemeItem) item.Clone());
			}

			return newInstance;
		}

		#endregion
	}
}
