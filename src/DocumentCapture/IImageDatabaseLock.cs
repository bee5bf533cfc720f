using System;

namespace DocumentCapture
{
	/// <summary>
	/// Specifies the interface of the class that locks image database.
	/// </summary>
	public interface IImageDatabaseLock : IDisposable
	{
		/// <summary>
		/// Locks the image database.
		/// </summary>
		void Lock();

		/// <summary>
		/// Unlocks the image database.
		/// </summary>
		void Unlock();
	}
}
