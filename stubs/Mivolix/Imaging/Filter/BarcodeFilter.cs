// Stand-in for the maker's image filter library (Mivolix.Imaging.Filter): reads a barcode in the target
// area of the page with ZXing.Net and reports its text.
using System.Collections.Generic;
using System.Drawing;
using ZXing;

namespace Mivolix.Imaging.Filter
{
	/// <summary>
	/// Reads the first barcode of the chosen types in the target area; its text is property 0.
	/// </summary>
	public class BarcodeFilter : TextFilter
	{
		// The bits of DocumentCapture.BarcodeType, which this assembly cannot reference.
		private const int Codabar = 0x01;
		private const int Code128 = 0x02;
		private const int Code39 = 0x04;
		private const int Upc = 0x08;
		private const int Itf = 0x10;
		private const int Qr = 0x20;
		private const int Pdf417 = 0x40;

		private readonly List<BarcodeFormat> formats = new List<BarcodeFormat>();
		private readonly RectangleF targetArea;

		/// <summary>
		/// Initializes a new instance of the <see cref="BarcodeFilter"/> class.
		/// </summary>
		/// <param name="barcodeTypes">The barcode types to read, as bits of DocumentCapture.BarcodeType; 0 reads none.</param>
		/// <param name="targetArea">The area to read, in fractions of the page; <see cref="RectangleF.Empty"/> for the whole page.</param>
		public BarcodeFilter(int barcodeTypes, RectangleF targetArea)
		{
			this.targetArea = targetArea;
			if ((barcodeTypes & Codabar) != 0) {
				this.formats.Add(BarcodeFormat.CODABAR);
			}
			if ((barcodeTypes & Code128) != 0) {
				this.formats.Add(BarcodeFormat.CODE_128);
			}
			if ((barcodeTypes & Code39) != 0) {
				this.formats.Add(BarcodeFormat.CODE_39);
			}
			if ((barcodeTypes & Upc) != 0) {
				this.formats.Add(BarcodeFormat.UPC_A);
				this.formats.Add(BarcodeFormat.UPC_E);
				this.formats.Add(BarcodeFormat.EAN_13);
				this.formats.Add(BarcodeFormat.EAN_8);
			}
			if ((barcodeTypes & Itf) != 0) {
				this.formats.Add(BarcodeFormat.ITF);
			}
			if ((barcodeTypes & Qr) != 0) {
				this.formats.Add(BarcodeFormat.QR_CODE);
			}
			if ((barcodeTypes & Pdf417) != 0) {
				this.formats.Add(BarcodeFormat.PDF_417);
			}
		}

		/// <summary>
		/// The text of the first barcode found in the target area, or null.
		/// </summary>
		protected override string FindText(Bitmap image)
		{
			// An empty list would let ZXing try every format, so no types means nothing to find.
			if (this.formats.Count == 0) {
				return null;
			}
			using (Bitmap area = FilterArea.Crop(image, this.targetArea)) {
				if (area == null) {
					return null;
				}
				BarcodeReader reader = new BarcodeReader();
				reader.Options.TryHarder = true;
				reader.Options.PossibleFormats = this.formats;
				Result result = reader.Decode(area);
				if (result == null) {
					return null;
				}
				return result.Text;
			}
		}
	}
}
