using System;

namespace DocumentCaptureCore
{
	/// <summary>
	/// The object that JobChannelServer publishes as "BullteinBoard" and JobChannelClient reaches
	/// through the IPC channel.
	/// </summary>
	public class JobChannel : MarshalByRefObject
	{
		/// <summary>
		/// Gets whether the job runner answers; a client that reaches it gets true.
		/// </summary>
		public bool IsRunning
		{
			get { return true; }
		}

		/// <summary>
		/// Asks the job runner to start, raising ServerMethods.StartHandler in its process.
		/// </summary>
		public void Start()
		{
			ServerMethods.Start();
		}
	}
}
