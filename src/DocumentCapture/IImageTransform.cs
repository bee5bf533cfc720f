using System;
using System.Drawing;

namespace DocumentCapture
{
	/// <summary>

	/// Models an object can make transformations to an System.Drawing.Image.

	/// </summary>

	public interface IImageTransform
	{
		/// <summary>

		/// Changes the base image to new one.

		/// </summary>

		/// <param name="img"> before converting image.</param>

		/// <returns> after transformation image.</returns>

		Image DoCommand(Image img);
		// Occurs when the transform class wants the image to lock used memory from the DocumentCapture.
		event System.EventHandler RequestMemory;

	}
}
