/*
 * Replaces each character the platform forbids in file names with '_'; for example, "a:b?" becomes
 * "a_b_" on Windows. Legal characters and the length are unchanged.
 */
using System;
using System.IO;
using System.Text;

namespace DocumentCapture
{
	/// <summary>
	/// パスに関する補助機能を提供します。
	/// </summary>
	internal static class PathUtility
	{
		/// <summary>
		/// ファイル名に使用できない文字を '_' に置き換えた文字列を返します。
		/// </summary>
		/// <param name="name">元のファイル名</param>
		/// <returns>置き換え後のファイル名</returns>
		public static string CreateEscapedFileName(string name)
		{
			char[] invalidChars = Path.GetInvalidFileNameChars();
			StringBuilder sb = new StringBuilder(name);
			foreach (char invalidChar in invalidChars) {
				sb.Replace(invalidChar, '_');
			}
			return sb.ToString();
		}
	}
}
