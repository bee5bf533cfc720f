using System;
using System.Drawing;

namespace DocumentCapture
{
	/// <summary>
	/// OCRの検出対象エリア設定・OCRの属性情報等を設定・取得する為の機能を提供します。
	/// </summary>
	public class OcrSetting : IFileNameSetting, ICloneable
	{
		private const string KeyName = "OCRSetting";
		private RectangleF targetRectangle;

		/// <summary>
		/// <see cref="OcrSetting"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		public OcrSetting()
		{
			this.DetectAllArea = false;
			// The area is stored as fractions of the page; this default is the lower half of the page.
			this.TargetArea = new RectangleF(0 , 0.5f , 1, 0.5f);
			this.FontType	= OcrFontType.OCRB;
			this.TargetCharacter = OcrTargetCharacter.SmallAlphabet | OcrTargetCharacter.CapitalAlphabet | OcrTargetCharacter.Numeric | OcrTargetCharacter.Symbol;
			this.MaxTextLength = DefaultManager.OcrMaxLength;
			this.Language = OcrLanguage.LNG_1BYTE_EN;
			this.OcrMode = DocumentCapture.OcrMode.OcrAb;
		}
		
		/// <summary>
		/// 文字検出の言語を取得または設定します。
		/// </summary>
		public OcrLanguage Language { get; set; }

		/// <summary>
		/// デフォルトのファイル名の長さの最大値を取得または設定します。
		/// </summary>
		public int MaxTextLength {
			get; set;
		}

		/// <summary>
		/// 入力モードを取得または設定します。
		/// </summary>
		public OcrMode OcrMode { get; set; }
		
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
		/// 検出対象の文字種を取得または設定します。
		/// </summary>
		public OcrTargetCharacter TargetCharacter { get; set; }

		/// <summary>
		/// 文字フォントを取得または設定します。
		/// </summary>
		public OcrFontType FontType { get; set; }

		/// <summary>
		/// OCRが検出されなかった場合に、OCRの確認ダイアログを表示するかどうかを表す値を取得または設定します。
		/// </summary>
		public bool ShowConfirmationDialog { get; set; }
		
		/// <summary>
		/// 指定した設定ファイルから、既定のキーで始まる設定情報を読み出して <see cref="OcrSetting"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="fileName">設定ファイル名</param> 
		public OcrSetting(String fileName)
		{
			this.MaxTextLength = DefaultManager.OcrMaxLength;
			LoadWithKey(fileName, KeyName);
		}

		#region iniファイルの読み込み


		/// <summary>
		/// 設定ファイルパスとキー名から設定を読み込みます。
		/// </summary>
		/// <param name="fileName">設定ファイルのパス</param>
		/// <param name="rootKey">設定ルートキー</param>
		public void Load(String fileName, String rootKey)
		{
			// Builds "root.OCRSetting", or "OCRSetting" for an empty root key, the same name Save writes.
			LoadWithKey(fileName, String.IsNullOrEmpty(rootKey) ? KeyName : rootKey + "." + KeyName);
		}
		
		private void LoadWithKey(String fileName, String saveKey)
		{
			IniDocument document = new IniDocument();

			document.Load(fileName);
			Load(document, saveKey);
		}

		/// <summary>
		/// 指定した設定ファイルの指定したセクションから値を読み出して初期化します。
		/// </summary>
		public void Load(IniDocument document, String sectionName)
		{
			// Unlike barcode settings, a missing DetectAllArea key leaves OCR restricted to the
			// target area.
			this.DetectAllArea = document.GetValueAsInt(sectionName, "DetectAllArea", 0) != 0;
			// A missing TargetCharacter reads as 0, which is not the character mask the
			// parameterless constructor sets.
			this.TargetCharacter = (OcrTargetCharacter) document.GetValueAsInt(sectionName, "TargetCharacter", 0);
			this.FontType = (OcrFontType) document.GetValueAsInt(sectionName, "FontType", 0);
			this.ShowConfirmationDialog = document.GetValueAsInt(sectionName, "ShowConfirmationDialog", 0) != 0;
			var x = (float) document.GetValueAsDouble(sectionName, "TargetArea.X", 0.0);
			var y = (float) document.GetValueAsDouble(sectionName, "TargetArea.Y", 0.0);
			var width = (float) document.GetValueAsDouble(sectionName, "TargetArea.Width", 0.0);
			var height = (float) document.GetValueAsDouble(sectionName, "TargetArea.Height", 0.0);
			this.TargetArea = new RectangleF(x, y, width, height);
			// A value in the file is used as is, without the 30..1024 clamp applied to
			// Defaults.ini.
			this.MaxTextLength = document.GetValueAsInt(sectionName, "MaxTextLength", DefaultManager.OcrMaxLength);
			// A missing Language key falls back to English, while a missing OcrMode falls back to 0.
			this.Language = (OcrLanguage) document.GetValueAsInt(sectionName, "Language", (int) OcrLanguage.LNG_1BYTE_EN);
			this.OcrMode = (OcrMode) document.GetValueAsInt(sectionName, "OcrMode", 0);
		}
		
		/// <summary>
		/// デフォルトのファイル名の長さの最大値を利用して、
		/// 指定した設定ファイルから、指定したキーで始まる設定情報を読み出して <see cref="OcrSetting"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="fileName">設定ファイル名</param>
		/// <param name="rootKey">セクション名</param> 
		public OcrSetting(String fileName, String rootKey)
		{
			// These values stand only if loading throws before setting them; a successful Load
			// overwrites them from the file or its defaults.
			this.Language = OcrLanguage.LNG_1BYTE_EN;
			this.OcrMode = DocumentCapture.OcrMode.OcrAb;
			this.MaxTextLength = DefaultManager.OcrMaxLength;
			Load(fileName, rootKey);
		}
		
		/// <summary>
		/// <see cref="OcrSetting"/> クラスのコピー コンストラクタとして、新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="ocrSetting">コピー元の <see cref="OcrSetting"/> クラスのインスタンス</param>
		public OcrSetting(OcrSetting ocrSetting)
		{
			// Every stored field is copied, so Clone through this constructor gives an independent
			// copy; the area is a value type.
			this.MaxTextLength = ocrSetting.MaxTextLength;
			this.TargetArea = ocrSetting.TargetArea;
			this.TargetCharacter = ocrSetting.TargetCharacter;
			this.FontType = ocrSetting.FontType;
			this.ShowConfirmationDialog = ocrSetting.ShowConfirmationDialog;
			this.DetectAllArea = ocrSetting.DetectAllArea;
			this.Language = ocrSetting.Language;
			this.OcrMode = ocrSetting.OcrMode;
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
		public void Save(IniDocument document, string sectionName)
		{
			document.SetValueAsInt(sectionName, "DetectAllArea", this.DetectAllArea ? 1 : 0);
			document.SetValueAsInt(sectionName, "TargetCharacter", (int)this.TargetCharacter);
			document.SetValueAsInt(sectionName, "FontType", (int)this.FontType);
			document.SetValueAsInt(sectionName, "ShowConfirmationDialog", this.ShowConfirmationDialog ? 1 : 0);
			document.SetValueAsDouble(sectionName, "TargetArea.X", this.TargetArea.X);
			document.SetValueAsDouble(sectionName, "TargetArea.Y", this.TargetArea.Y);
			document.SetValueAsDouble(sectionName, "TargetArea.Width", this.TargetArea.Width);
			document.SetValueAsDouble(sectionName, "TargetArea.Height", this.TargetArea.Height);
			document.SetValueAsInt(sectionName, "MaxTextLength", this.MaxTextLength);
			document.SetValueAsInt(sectionName, "Language", (int) this.Language);
			document.SetValueAsInt(sectionName, "OcrMode", (int) this.OcrMode);
		}
		
		/// <summary>
		/// 設定ファイルパスと設定ルートキーを指定して上書き保存します。
		/// </summary>
		/// <param name="fileName">上書き保存する設定ファイルのパス</param>
		/// <param name="rootKey">上書き保存する設定ルートキー</param>
		public void Save(String fileName, String rootKey)
		{
			IniDocument document = new IniDocument();
			// The existing file is loaded first so that other sections survive; only this
			// section's keys are replaced.
			document.Load(fileName);
			
			String sectionName = KeyName;
			// An empty root key writes the bare "OCRSetting" section, the same one the
			// single-argument constructor reads.
			if (false == String.IsNullOrEmpty(rootKey)) {
				sectionName = rootKey + "." + KeyName;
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
			return new OcrSetting(this);
		}
		#endregion
	}
	
}
