/*
 * Represents an OCR slot in a file naming scheme. It pairs an OcrSetting that describes what and
 * where to read with the text that goes into the name. The text starts as the placeholder "[OCR]"
 * and SetText replaces it, cut to the setting's MaxTextLength. Save and Load keep the directory
 * flag in the item's section and pass the settings to a ".OCR" subsection.
 */
using System;

namespace DocumentCapture
{
	/// <summary>
	/// ファイル名設定のＯＣＲ要綱に関する機能を提供します。
	/// </summary>
	public class OcrCharacterNamingItem : INamingSchemeItem
	{
		private bool isDirectory;
		
		/// <summary>
		/// <see cref="OcrCharacterNamingItem"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		public OcrCharacterNamingItem()
		{
			this.OcrSettings = new OcrSetting();
		}
		
		/// <summary>
		/// <see cref="OcrCharacterNamingItem"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="isDirectory">ディレクトリ名かどうか</param>
		public OcrCharacterNamingItem(bool isDirectory)
		{
			this.isDirectory = isDirectory;
			this.OcrSettings = new OcrSetting();
		}

		/// <summary>
		/// Returned by ToString. Load does not restore it, so a loaded item shows "[OCR]" until
		/// SetText runs.
		/// </summary>
		private string ocrCharacter = "[OCR]";
		/// <summary>
		/// Written as TypeId and matched by FileNamingScheme.Create when a saved scheme is loaded.
		/// </summary>
		private readonly Guid typeId = new Guid("6116993A-66DE-4244-B8C1-4613495F19A4");

		/// <summary>
		/// OCRの設定情報を取得または設定します。
		/// </summary>
		public OcrSetting OcrSettings { get; set; }
		
		/// <summary>
		/// ファイル名設定の命名規則を文字列で返します。
		/// </summary>
		public override string ToString()
		{
			return ocrCharacter;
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
			OcrSettings.Save(document, sectionName + ".OCR");
		}

		/// <summary>
		/// 指定した指定したiniファイルから読み出します。
		/// </summary>
		public void Load(IniDocument document, string sectionName)
		{
			this.isDirectory = document.GetValueAsInt(sectionName, "IsFolder", 0) != 0;
			OcrSettings.Load(document, sectionName + ".OCR");
		}

		#endregion
		
		#region ICloneable Members

		/// <summary>
		/// 別のインスタンスに現在のインスタンスをコピーします。
		/// </summary>
		/// <returns>コピーされたインスタンス</returns>
		public object Clone()
		{
			// Uses the parameterless constructor, then replaces its fresh OcrSetting with a clone
			// of this one, so the copy has independent settings.
			return new OcrCharacterNamingItem() {
                                                   isDirectory = this.IsDirectory,
			                                       OcrSettings = (OcrSetting) this.OcrSettings.Clone(),
			                                       ocrCharacter = this.ocrCharacter
                                                 };
		}

		/// <summary>
		/// ファイル名に設定する文字列を設定します。
		/// </summary>
		/// <param name="text">ファイル名</param>
		public void SetText(string text)
		{
			if (String.IsNullOrEmpty(text)) {
				ocrCharacter = "[OCR]";
			} else {
				// With MaxTextLength 30, 50 recognized characters keep the first 30. Null or empty
				// text brings back the placeholder.
				if (text.Length > this.OcrSettings.MaxTextLength) {
					ocrCharacter = text.Substring(0, this.OcrSettings.MaxTextLength);
				} else {
					ocrCharacter = text;
				}
			}
		}
		#endregion
	}
}
