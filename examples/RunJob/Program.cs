/*
 * Runs one scan job from the command line: it points the job's save settings at the given folder
 * and format, runs it through JobRunnerImpl.RunProject, then prints the result code and every file
 * under that folder.
 */
using System;
using System.IO;
using DocumentCapture;
using DocumentCaptureCore;

namespace RunJob
{
	/// <summary>
	/// Runs one scan job: RunJob &lt;save folder&gt; [JPEG|PDF|BMP|TIFF|MultiTiff|PNG].
	/// </summary>
	static class Program
	{
		static int Main(string[] args)
		{
			if (args.Length < 1) {
				Console.Error.WriteLine("usage: RunJob <save folder> [JPEG|PDF|BMP|TIFF|MultiTiff|PNG]");
				return 2;
			}

			ProjectInfo job = new ProjectInfo() { Name = "RunJob" };
			SaveSetting save = job.ScanProfile.SaveSettings;
			save.TargetFolderIndex = TargetFolderIndex.Custom;
			save.TargetFolder = Path.GetFullPath(args[0]);
			// The format name matches without case, so "pdf" gives PDF; a name matching no member
			// makes Enum.Parse throw, and with no second argument PDF is used.
			save.Format = args.Length > 1 ? (SaveFormat) Enum.Parse(typeof(SaveFormat), args[1], true) : SaveFormat.PDF;
			Directory.CreateDirectory(save.TargetFolder);

			DeviceInfo device = new DeviceInfo() { DriverInfo = new DriverProperty("Scanner", 1, 0) };
			ProjectResultCode result = JobRunnerImpl.RunProject(IntPtr.Zero, device, job, null, () => FileNameCreationMode.Counter, true);

			Console.WriteLine("Result: " + result);
			foreach (string file in Directory.GetFiles(save.TargetFolder, "*", SearchOption.AllDirectories)) {
				Console.WriteLine(file);
			}
			// Exit codes are 0 on Success, 1 on any other result and 2 when the folder argument is
			// missing.
			return result == ProjectResultCode.Success ? 0 : 1;
		}
	}
}
