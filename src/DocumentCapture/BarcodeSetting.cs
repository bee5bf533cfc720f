/*
 * Holds where on a page to look for barcodes, which symbologies to accept, the text length limit
 * and whether to ask for confirmation, and moves these values to and from ini sections. The
 * file-based Load and Save build the section name "root.BarcodeSetting", or "BarcodeSetting" for
 * an empty root, then read or rewrite the file. Both route through the document-based overloads,
 * which BarcodeCharacterNamingItem also calls directly with its own section name. Clone gives an
 * independent copy for naming items.
 */
using System;
using System.Drawing;

namespace DocumentCapture
{
	/// <summary>
	/// バーコードの検出対象エリア設定・バーコードの属性情報等を設定・取得する為の機能を提供します。
	/// </summary>
	public class BarcodeSetting : IFileNameSetting, ICloneable
	{
		private const string KeyName = "BarcodeSetting";
		private RectangleF targetRectangle;

		/// <summary>
		/// <see cref="BarcodeSetting"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		public BarcodeSetting()
		{
			this.DetectAllArea = true;
			// The area is stored as fractions of the page, not pixels; this default is the lower
			// half of the page.
			this.TargetArea = new RectangleF(0, 0.5f, 1, 0.5f);
			// Flags combined with |. Save stores them as their integer value and Load casts it
			// back; a missing key yields 0, so no type is selected.
			this.TargetType = BarcodeType.CODABAR | BarcodeType.CODE128 | BarcodeType.CODE39 | BarcodeType.UPC | BarcodeType.ITF | BarcodeType.QR | BarcodeType.PDF417;
			// Takes the limit from Defaults.ini via DefaultManager, already clamped to 30..1024. A
			// value read later by Load replaces it unchanged.
			this.MaxTextLength = DefaultManager.BarcodeMaxLength;
		}

		/// <summary>
		/// デフォルトのファイル名の長さの最大値を取得または設定します。
		/// </summary>
		public int MaxTextLength {
			get; set;}

		/// <summary>
		/// 検出対象のバーコードの種類を取得または設定します。
		/// </summary>
		public BarcodeType TargetType { get; set; }

		/// <summary>
		/// バーコードが検出されなかった場合に、バーコードの確認ダイアログを表示するかどうかを表す値を取得または設定します。
		/// </summary>
		public bool ShowConfirmationDialog { get; set; }

		/// <summary>
		/// 検出領域を取得または設定します。
		/// </summary>
		public RectangleF TargetArea {
			get {
				return targetRectangle;
			}
			set {
				this.targetRectangle = value;
			}
		}

		/// <summary>
		/// 画像全体を検出対象とするかどうかを取得または設定します。
		/// </summary>
		public bool DetectAllArea { get; set; }

		/// <summary>
		/// 指定した設定ファイルから、既定のキーで始まる設定情報を読み出して <see cref="BarcodeSetting"/>  クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="fileName">設定ファイル名</param> 
		public BarcodeSetting(String fileName)
		{
			// Only the length limit is preset. LoadWithKey then assigns every property, so missing
			// keys get Load's defaults rather than the parameterless constructor's, e.g. an empty
			// 0,0,0,0 area.
			this.MaxTextLength = DefaultManager.BarcodeMaxLength;	
			LoadWithKey(fileName, KeyName);
		}
		
		/// <summary>
		/// デフォルトのファイル名の長さの最大値を利用して、
		/// 指定した設定ファイルから、指定したキーで始まる設定情報を読み出して <see cref="BarcodeSetting"/> クラスを初期化する新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="fileName">設定ファイル名</param>
		/// <param name="sectionName">セクション名</param> 
		public BarcodeSetting(String fileName, String sectionName)
		{
			this.MaxTextLength = DefaultManager.BarcodeMaxLength;
			// sectionName is treated as a root key: for "Job" the values come from section
			// "Job.BarcodeSetting".
			Load(fileName, sectionName);
		}

		#region iniファイルの読み込み

		private void LoadWithKey(String fileName, String keyName)
		{
			IniDocument document = new IniDocument();
			
			document.Load(fileName);
			Load(document, keyName);
		}

		/// <summary>
		/// 指定した設定ファイルの指定したセクションから値を読み出して初期化します。
		/// </summary>
		public void Load(IniDocument document, String sectionName)
		{
			// Missing keys default to detecting the whole image, no confirmation dialog, and a
			// length limit from DefaultManager.
			this.DetectAllArea = document.GetValueAsInt(sectionName, "DetectAllArea", 1) != 0;
			this.TargetType = (BarcodeType) document.GetValueAsInt(sectionName, "TargetType", 0);
			this.ShowConfirmationDialog = document.GetValueAsInt(sectionName, "ShowConfirmationDialog", 0) != 0;
			// Coordinates are read as doubles and narrowed to float; a missing key gives 0.
			var x = (float) document.GetValueAsDouble(sectionName, "TargetArea.X", 0.0);
			var y = (float) document.GetValueAsDouble(sectionName, "TargetArea.Y", 0.0);
			var width = (float) document.GetValueAsDouble(sectionName, "TargetArea.Width", 0.0);
			var height = (float) document.GetValueAsDouble(sectionName, "TargetArea.Height", 0.0);
			this.TargetArea = new RectangleF(x, y, width, height);
			this.MaxTextLength = document.GetValueAsInt(sectionName, "MaxTextLength", DefaultManager.BarcodeMaxLength);
		}

		/// <summary>
		/// 設定ファイルパスと設定ルートキーを指定して、設定を読み込みます。
		/// </summary>
		/// <param name="fileName">設定ファイルのパス</param>
		/// <param name="rootKey">設定ルートキー</param>
		public void Load(String fileName, String rootKey)
		{
			// Sections are named "root.BarcodeSetting", or "BarcodeSetting" for an empty root,
			// matching what Save(fileName, rootKey) writes.
			LoadWithKey(fileName, String.IsNullOrEmpty(rootKey) ? KeyName : rootKey + "." + KeyName);
		}
		#endregion
		
		#region iniファイルの保存

		/// <summary>
		/// 現在の設定を、ファイルに保存します。
		/// </summary>
		/// <param name="fileName">保存するファイル名</param>
		public void Save(String fileName)
		{
			Save(fileName, string.Empty);
		}

		/// <summary>
		/// 指定したドキュメントの指定したセクションに、現在の設定内容を保存します。
		/// </summary>
		public void Save(IniDocument document , string sectionName )
		{
			// Only writes into the given document; the caller decides when it is written to disk,
			// as Save(fileName, rootKey) does.
			document.SetValueAsInt(sectionName, "DetectAllArea", this.DetectAllArea ? 1 : 0);
			document.SetValueAsInt(sectionName, "TargetType", (int)this.TargetType);
			document.SetValueAsInt(sectionName, "ShowConfirmationDialog", this.ShowConfirmationDialog ? 1 : 0);
			document.SetValueAsDouble(sectionName, "TargetArea.X", this.TargetArea.X);
			document.SetValueAsDouble(sectionName, "TargetArea.Y", this.TargetArea.Y);
			document.SetValueAsDouble(sectionName, "TargetArea.Width", this.TargetArea.Width);
			document.SetValueAsDouble(sectionName, "TargetArea.Height", this.TargetArea.Height);
			document.SetValueAsInt(sectionName, "MaxTextLength", this.MaxTextLength);
		}
		
		
		/// <summary>
		/// 設定ファイルパスと設定ルートキーを指定して上書き保存します。
		/// </summary>
		/// <param name="fileName">上書き保存する設定ファイルのパス</param>
		/// <param name="rootKey">上書き保存する設定ルートキー</param>
		public void Save(String fileName, String rootKey)
		{
			// The existing file is read first and only this section's keys are changed, so the
			// document written back still carries whatever else was read from it.
			IniDocument document = new IniDocument();
			document.Load(fileName);
			
			String sectionName = KeyName;
			if (false == String.IsNullOrEmpty(rootKey)) {
				sectionName = rootKey + "." + sectionName;
			}

			Save(document, sectionName);
			document.Save(fileName);
		}
		#endregion
		
		#region ICloneable 実装

		/// <summary>
		/// 別のインスタンスに現在のインスタンスをコピーします。
		/// </summary>
		public object Clone()
		{
			// RectangleF is a value type, so the area is copied. Every constructor default of the
			// new object is overwritten here.
			return new BarcodeSetting() { TargetType = this.TargetType,
			                              ShowConfirmationDialog = this.ShowConfirmationDialog,
			                              TargetArea = this.TargetArea,
			                              DetectAllArea = this.DetectAllArea, 
			                              MaxTextLength = this.MaxTextLength };
		}
		#endregion
	}
	
}
