/*
 * Represents a barcode slot in a file naming scheme. It carries a BarcodeSetting that says where
 * and what to read, plus the text that stands in the name. The text starts as the placeholder
 * "[Barcode]" and is replaced through SetText, cut to the setting's MaxTextLength. Save and Load
 * write the directory flag and hand the settings to a ".Barcode" subsection.
 * FileNamingScheme.Create builds the empty instance by TypeId before Load fills it.
 */
using System;

namespace DocumentCapture
{
	/// <summary>
	/// ファイル名設定のバーコード要綱に関する機能を提供します。
	/// </summary>
	public class BarcodeCharacterNamingItem : INamingSchemeItem
	{
		private bool isDirectory;
		
		/// <summary>
		/// <see cref="BarcodeCharacterNamingItem"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		public BarcodeCharacterNamingItem()
		{
			this.BarcodeSettings = new BarcodeSetting();
		}
		
		/// <summary>
		/// <see cref="BarcodeCharacterNamingItem"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="isDirectory">ディレクトリ名かどうか</param>
		public BarcodeCharacterNamingItem(bool isDirectory)
		{
			this.isDirectory = isDirectory;
			this.BarcodeSettings = new BarcodeSetting();
		}

		/// <summary>
		/// Text returned by ToString. Load does not restore it, so a freshly loaded item shows the
		/// placeholder until SetText is called.
		/// </summary>
		private string barcodeCharacter = "[Barcode]";
		/// <summary>
		/// Fixed identifier written as TypeId and matched by FileNamingScheme.Create to pick this
		/// class when a saved scheme is loaded.
		/// </summary>
		private readonly Guid typeId = new Guid("DA96A910-7429-4AF0-ABAA-60C76A7B99E0");

		/// <summary>
		/// バーコードの設定を取得または設定します。
		/// </summary>
		public BarcodeSetting BarcodeSettings { get; set; }
		
		/// <summary>
		/// ファイル名設定の命名規則を文字列で返します。
		/// </summary>
		public override string ToString()
		{
			return barcodeCharacter;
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
			BarcodeSettings.Save(document, sectionName + ".Barcode");
		}

		/// <summary>
		/// 指定した指定したiniファイルから読み出します。
		/// </summary>
		/// <param name="document">ドキュメント</param>
		/// <param name="sectionName">セクション名</param>
		public void Load(IniDocument document, string sectionName)
		{
			this.isDirectory = document.GetValueAsInt(sectionName, "IsFolder", 0) != 0;
			BarcodeSettings.Load(document, sectionName + ".Barcode");
		}

		#endregion
		
		#region ICloneable Members

		/// <summary>
		/// 別のインスタンスに現在のインスタンスをコピーします。
		/// </summary>
		/// <returns>コピーされたインスタンス</returns>
		public object Clone()
		{
			// Clones the settings, so changing the copy's area or limits leaves this item
			// untouched.
			return new BarcodeCharacterNamingItem() { isDirectory = this.IsDirectory,
			                                         BarcodeSettings = (BarcodeSetting) this.BarcodeSettings.Clone(),
			                                          barcodeCharacter = this.barcodeCharacter };
		}

		/// <summary>
		/// バーコードのテキストを設定します。
		/// </summary>
		/// <param name="text">テキスト</param>
		public void SetText(string text)
		{
			if (String.IsNullOrEmpty(text)) {
				barcodeCharacter = "[Barcode]";
			} else {
				// Example: with MaxTextLength 30, a 45-character decode keeps its first 30
				// characters. Null or empty text restores the placeholder.
				if (text.Length > this.BarcodeSettings.MaxTextLength) {
					barcodeCharacter = text.Substring(0, this.BarcodeSettings.MaxTextLength);
				} else {
					barcodeCharacter = text;
				}
			}
		}
		#endregion
	}
}
