namespace DocumentCapture
{
	/// <summary>

	/// Specifies DbImage factory interface.

	/// </summary>

	public interface IDbImageFactory
	{
		/// <summary>
		/// determines whether or not can create DbImage.
		/// </summary>
		bool CanCreate(string file);
		/// <summary>

		/// Creates a new DbImage instance.

		/// </summary>

		/// <param name="file">filename</param>

		/// <returns> IDbImage instance</returns>

		IDbImage CreateImage(string file);
	}
}
