/*
 * Driver source codes; TPU values have no DocumentSource counterpart and read back as Auto.
 */
namespace DocumentCapture.Scanner
{
	public enum MivolixScanDocumentSource
	{
		Auto,
		Flatbed,
		ADF_Single,
		ADF_Double,
		TPU_Posi,
		TPU_Nega,
		ADF_Single_Carrier_Sheet,
		ADF_Double_Carrier_Sheet,
		ADF_Stiching
	}
}
