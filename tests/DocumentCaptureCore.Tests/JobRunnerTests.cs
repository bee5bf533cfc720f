/*
 * Runs whole jobs through TestJobs over folders of drawn pages and checks the result code, the
 * files written and what an action receives. Actions come from a test plugin that is active inside
 * a using block of InstallPlugin. Its recording action leaves what it was given in AppDomain data,
 * which the asserts read back. Further tests load the plugin through its .adi file, run a stored
 * action directly and raise the job channel's start event.
 */
using System;
using System.IO;
using System.Linq;
using DocumentCapture;
using Mivolix.Action;
using Xunit;

namespace DocumentCaptureCore.Tests
{
	public class JobRunnerTests
	{
		/// <summary>
		/// Three text pages, "Page 1" to "Page 3", in a new folder.
		/// </summary>
		static string ThreePages()
		{
			string pages = TestPages.NewFolder();
			for (int i = 1; i <= 3; i++) {
				TestPages.Text(pages, "page" + i, "Page " + i);
			}
			return pages;
		}

		/// <summary>
		/// A JPEG job saves one file per page, and its callback sees save progress end at 100. With
		/// the plugin action on a PDF job, the action gets the full paths of the files in the save
		/// folder, here one PDF holding all three pages, and gets the save folder as its base
		/// folder.
		/// </summary>
		[Fact]
		public void ThreePagesAreSavedAndHandedToTheJobsAction()
		{
			string pages = ThreePages();
			string saved = TestPages.NewFolder();
			ProjectInfo job = TestJobs.NewJob(saved, SaveFormat.JPEG);
			TestCallback callback = new TestCallback();

			Assert.Equal(ProjectResultCode.Success, TestJobs.Run(job, pages, callback));
			Assert.Equal(3, TestJobs.Files(saved).Length);
			Assert.True(TestJobs.Files(saved).All(file => file.EndsWith(".jpg", StringComparison.Ordinal)));
			Assert.Equal(100, callback.SaveProgress);

			using (TestJobs.InstallPlugin()) {
				string pluginSaved = TestPages.NewFolder();
				ProjectInfo pluginJob = TestJobs.NewJob(pluginSaved, SaveFormat.PDF);
				pluginJob.Action = new ActionProject() { TypeId = TestJobs.PluginTypeId, Uid = Guid.NewGuid() };

				Assert.Equal(ProjectResultCode.Success, TestJobs.Run(pluginJob, pages));
				string[] files = (string[]) AppDomain.CurrentDomain.GetData("RecordingAction.Files");
				Assert.Equal(Directory.GetFiles(pluginSaved), files);
				Assert.Equal(3, TestJobs.PdfPageCount(files[0]));
				Assert.Equal(pluginSaved, AppDomain.CurrentDomain.GetData("RecordingAction.BaseFolder"));
			}
		}

		/// <summary>
		/// Each block pins one result. An empty page folder gives ErrorNoDocument. A confirming
		/// profile run with the helper's last argument set to true gives ErrorIgnoreConfirmation,
		/// yet all three pages are still saved. DeleteFileAfterSent succeeds and leaves the save
		/// folder empty. An action type that no plugin provides throws ActionException.
		/// </summary>
		[Fact]
		public void RunProjectErrorResults()
		{
			string saved = TestPages.NewFolder();
			Assert.Equal(ProjectResultCode.ErrorNoDocument, TestJobs.Run(TestJobs.NewJob(saved, SaveFormat.JPEG), TestPages.NewFolder()));

			ProjectInfo confirming = TestJobs.NewJob(saved, SaveFormat.JPEG);
			confirming.ScanProfile.ShowConfirmation = true;
			Assert.Equal(ProjectResultCode.ErrorIgnoreConfirmation, TestJobs.Run(confirming, ThreePages(), null, true));
			Assert.Equal(3, TestJobs.Files(saved).Length);

			string sent = TestPages.NewFolder();
			ProjectInfo deleting = TestJobs.NewJob(sent, SaveFormat.PDF);
			deleting.DeleteFileAfterSent = true;
			Assert.Equal(ProjectResultCode.Success, TestJobs.Run(deleting, ThreePages()));
			Assert.Empty(TestJobs.Files(sent));

			// A PNG that cannot be written, as a folder holds its name, is no result.
			string blocked = TestPages.NewFolder();
			// The scheme is one fixed text, so every page aims at the one name that the folder
			// already occupies.
			Directory.CreateDirectory(Path.Combine(blocked, "page.png"));
			ProjectInfo png = TestJobs.NewJob(blocked, SaveFormat.PNG);
			png.ScanProfile.SaveSettings.FileNamingScheme = new FileNamingScheme();
			png.ScanProfile.SaveSettings.FileNamingScheme.Add(new FixedStringCharacterNamingItem("page", false));
			Assert.Equal(ProjectResultCode.ErrorNoDocument, TestJobs.Run(png, ThreePages()));

			ProjectInfo unknownAction = TestJobs.NewJob(sent, SaveFormat.PDF);
			unknownAction.Action = new ActionProject() { TypeId = Guid.NewGuid() };
			Assert.Throws<ActionException>(() => TestJobs.Run(unknownAction, ThreePages()));
		}

		/// <summary>
		/// With barcode naming on, the blank page 2 is dropped. The barcode page is named INV-7,
		/// and the text page, which has no barcode, is named "[Barcode].jpg". The PDF job below has
		/// no naming item, and the asserted single file of two pages shows that the blank page is
		/// skipped there too.
		/// </summary>
		[Fact]
		public void BlankPageSkipDropsTheBlankPage()
		{
			string pages = TestPages.NewFolder();
			TestPages.Barcode(pages, "page1", "INV-7");
			TestPages.Blank(pages, "page2");
			TestPages.Text(pages, "page3", "Notes");
			string saved = TestPages.NewFolder();
			ProjectInfo job = TestJobs.NewJob(saved, SaveFormat.JPEG);
			job.ScanProfile.BlankPageSkip = true;
			job.ScanProfile.SaveSettings.FileNamingScheme = new FileNamingScheme();
			job.ScanProfile.SaveSettings.FileNamingScheme.Add(new BarcodeCharacterNamingItem());

			Assert.Equal(ProjectResultCode.Success, TestJobs.Run(job, pages));
			Assert.Equal(new[] { "INV-7.jpg", "[Barcode].jpg" }, TestJobs.Files(saved));

			// Without recognition the scanner itself skips the blank page.
			string scannerSaved = TestPages.NewFolder();
			ProjectInfo scannerJob = TestJobs.NewJob(scannerSaved, SaveFormat.PDF);
			scannerJob.ScanProfile.BlankPageSkip = true;
			Assert.Equal(ProjectResultCode.Success, TestJobs.Run(scannerJob, pages));
			Assert.Equal(2, TestJobs.PdfPageCount(Path.Combine(scannerSaved, TestJobs.Files(scannerSaved).Single())));
		}

		/// <summary>
		/// With DualImageOutput=1 in the driver data and a SaveSettings2 of its own, each page is
		/// saved twice: as a JPEG in the first folder and as a TIFF in the second.
		/// </summary>
		[Fact]
		public void DualStreamProfileSavesBothStreams()
		{
			string first = TestPages.NewFolder();
			string second = TestPages.NewFolder();
			ProjectInfo job = TestJobs.NewJob(first, SaveFormat.JPEG);
			job.ScanProfile.CustomDSData = "[ScanSettings]\r\nDualImageOutput=1\r\n";
			job.ScanProfile.SaveSettings2 = new SaveSetting() { Format = SaveFormat.TIFF, TargetFolderIndex = TargetFolderIndex.Custom, TargetFolder = second };
			job.Action = new ActionProject() { TypeId = TestJobs.PluginTypeId, Uid = Guid.NewGuid() };

			using (TestJobs.InstallPlugin()) {
				Assert.Equal(ProjectResultCode.Success, TestJobs.Run(job, ThreePages()));
			}
			Assert.Equal(3, TestJobs.Files(first).Count(file => file.EndsWith(".jpg", StringComparison.Ordinal)));
			Assert.Equal(3, TestJobs.Files(second).Count(file => file.EndsWith(".tif", StringComparison.Ordinal)));
			// The action gets the files of both streams.
			Assert.Equal(6, ((string[]) AppDomain.CurrentDomain.GetData("RecordingAction.Files")).Length);
		}

		/// <summary>
		/// Loads the action manager from the installed .adi, checks the plugin's forms and creates
		/// an action from a path that holds no file. Update writes the action as its Id plus .xml
		/// into Location, and a new store over that folder reads the action back after Load.
		/// </summary>
		[Fact]
		public void ActionPluginIsLoadedFromItsAdi()
		{
			using (TestJobs.InstallPlugin()) {
				ActionStore store = new ActionStore(Directory.GetFiles(SpecialPath.ActionExtensionsDir, "*.adi"));
				store.Location = TestPages.NewFolder();
				ActionManager manager = store.GetAcionManager(TestJobs.PluginTypeId);

				Assert.True(manager.HasSettingUI);
				Assert.NotNull(manager.CreateSettingForm());
				Assert.NotNull(manager.CreateSettingControl());
				Assert.NotNull(manager.CreateRunnerForm());
				IAction action = manager.CreateAction(Path.Combine(store.Location, "none.xml"));
				Assert.Equal(TestJobs.PluginTypeId, action.TypeId);

				store.Update(TestJobs.PluginTypeId, new[] { action });
				Assert.True(File.Exists(Path.Combine(store.Location, action.Id + ".xml")));
				ActionStore reloaded = new ActionStore(Directory.GetFiles(SpecialPath.ActionExtensionsDir, "*.adi")) { Location = store.Location };
				reloaded.Load();
				Assert.Equal(action.Id, reloaded.GetAcionManager(TestJobs.PluginTypeId).Actions.Single().Uid);
			}
		}

		/// <summary>
		/// The stored file, named by the action's uid with .xml added, holds the action's data. The
		/// recording action reports that data as its name, along with the target paths in the order
		/// given. A type with no plugin throws ActionException.
		/// </summary>
		[Fact]
		public void RunActionRunsTheStoredAction()
		{
			using (TestJobs.InstallPlugin()) {
				string actionDir = TestPages.NewFolder();
				Guid uid = Guid.NewGuid();
				File.WriteAllText(Path.Combine(actionDir, uid + ".xml"), "Archive");
				IFileInfo[] targets = { new TargetFileInfo("/scans/a.pdf"), new TargetFileInfo("/scans/b.pdf") };

				JobRunnerImpl.RunAction(actionDir, new ActionProject() { TypeId = TestJobs.PluginTypeId, Uid = uid }, targets, null);

				Assert.Equal("Archive", AppDomain.CurrentDomain.GetData("RecordingAction.Name"));
				Assert.Equal(new[] { "/scans/a.pdf", "/scans/b.pdf" }, (string[]) AppDomain.CurrentDomain.GetData("RecordingAction.Files"));
				Assert.Throws<ActionException>(() => JobRunnerImpl.RunAction(actionDir, new ActionProject() { TypeId = Guid.NewGuid() }, targets, null));
			}
		}

		/// <summary>
		/// StartHandler is a static event, so the handler is removed in finally and cannot count
		/// starts from other tests. A new channel reports IsRunning before Start is called, and
		/// Start raises the event exactly once.
		/// </summary>
		[Fact]
		public void JobChannelStartRaisesTheServersStartHandler()
		{
			int started = 0;
			EventHandler handler = (sender, e) => started++;
			ServerMethods.StartHandler += handler;
			try {
				JobChannel channel = new JobChannel();
				Assert.True(channel.IsRunning);
				channel.Start();
				Assert.Equal(1, started);
			} finally {
				ServerMethods.StartHandler -= handler;
			}
		}
	}
}
