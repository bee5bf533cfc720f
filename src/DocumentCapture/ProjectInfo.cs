/*
 * Describes a scan-and-action project profile: its scan settings, the external application to
 * launch, an icon and display strings, read from an INI project file with "Launch" and
 * "Event_Launch_Win" sections. The file constructor reads keys in an order that matters, since Uid
 * must be known before the scan-setting fallback and the caption lookup use it. Saving goes
 * through the base Save, which calls the SaveProperties override here to add its keys and to write
 * the scan profile beside the project file as <Uid>.scp. Other members delete a project's files,
 * check through the registry that an external action is installed, and keep a per-project set of
 * attached properties in memory only.
 */
using System;
using System.IO;
using System.Collections.Generic;

using System.Runtime.InteropServices;

namespace DocumentCapture
{
	/// <summary>
	/// 	<para>Provides interfaces for access action application's profile.</para>
	/// </summary>
	public class ProjectInfo : ProjectInfoBase
	{
		/// <summary>
		/// Created on the first SetAttchedActionProperties call; until then the getters report no
		/// keys and null values.
		/// </summary>
		Dictionary<string, object> attachedActionProperties = null;
		// Properties
		public ScanSetting ScanProfile { get; set; }

		public string ScanSettingFile { get; protected set;}

		public string IconFile { get; set; }

		public bool Predefined { get; protected set; }

		public bool DeleteFileAfterSent { get; set; }

		public string AppRegKey { get; protected set; }

        public string AppExeName { get; protected set; }

		public string CmdOption { get; set; }

		public int ShowFlag { get; set; }

		public int OrderHint { get; set; }

		public bool IsActionValid
		{
			// Only actions with Id 900 are checked against the registry, and any other Id counts
			// as valid.
			get { return Action.Id != 900 || ValidateActionIsInstalled (); }
		}

		public ProjectInfo ()
		{
			Predefined = false;
			ScanSettingFile = string.Empty;
			ScanProfile = new ScanSetting ();
			ScanProfile.ResolutionIndex = ResolutionIndex.Low;
			ScanProfile.DocumentSource = DocumentSource.Auto;
			ScanProfile.PaperSize = PaperSize.AutoDetect;
			ScanProfile.ImageType = ImageType.Auto;
            ProjectTypeMask = (int) ProjectType.ScanAndAction;
		}

		/// <summary>
		/// The base copy gets a new Uid and ScanSettingFile is left empty, so the copy writes its
		/// own .scp file when saved. Attached action properties are not copied.
		/// </summary>
		public ProjectInfo (ProjectInfo pi)
			: base (pi)
		{
			ScanSettingFile = string.Empty;
			Predefined = pi.Predefined;
			CmdOption = pi.CmdOption;
			IconFile = pi.IconFile;
			ShowFlag = pi.ShowFlag;
			DeleteFileAfterSent = pi.DeleteFileAfterSent;
			AppRegKey = pi.AppRegKey;
			AppExeName = pi.AppExeName;
			ScanProfile = new ScanSetting (pi.ScanProfile);
			OrderHint = pi.OrderHint;
		}

		/// <summary>
		/// <para>Constructs instance from specified project file.</para>
		/// </summary>
		/// <param name="fileName">
		/// 	<para>the name of project file</para>
		/// </param>
		/// <param name="predfined"></param>
		public ProjectInfo (string fileName, bool predfined)
		{
			Predefined = predfined;
			this.ProjectFile = fileName;
			IniDocument doc = new IniDocument ();
			doc.Load (fileName);

			// Launch action
			Id = doc.GetValueAsInt (LaunchKey, "ProjectID", NullId);
			// Without a ProjectUid key a new random Guid is used, so such a file gets a different
			// Uid each time it is loaded.
			Uid = new Guid (doc.GetValueAsString (LaunchKey, "ProjectUid", Guid.NewGuid ().ToString ()));
			Action = new ActionProject ();
			Action.Id = doc.GetValueAsInt (LaunchKey, "ActionID", 0);
			Action.Uid = new Guid (doc.GetValueAsString (EventLaunchKey, "ExtActionUid", Guid.Empty.ToString ()));
			Action.TypeId = new Guid (doc.GetValueAsString (EventLaunchKey, "ExtActionTypeId", Guid.Empty.ToString ()));
            // Show and ProjectType are hex strings, and Convert.ToInt32 with base 16 accepts the
            // 0x prefix, so "0x10" gives 16. A non-hex value throws FormatException.
            ShowFlag = Convert.ToInt32(doc.GetValueAsString(LaunchKey, "Show", "0x0").Trim(), 16);
            ProjectTypeMask = Convert.ToInt32(doc.GetValueAsString(LaunchKey, "ProjectType", "0x0").Trim(), 16);

			// Scan Setting
			ScanSettingFile = doc.GetValueAsString (LaunchKey, "ScanSetting", "");
			if (string.IsNullOrEmpty (ScanSettingFile)) {
				ScanSettingFile = Path.Combine (Path.GetDirectoryName (fileName),
												Path.GetFileNameWithoutExtension (fileName) + ".scp");
				//if specified setting file does not exit, try to use uuid.scp.
				if (!File.Exists (ScanSettingFile)) {
					// The Uid-named file is used without checking that it exists.
					ScanSettingFile = Path.Combine (Path.GetDirectoryName (fileName), Uid.ToString () + ".scp");
				}
			}
			ScanProfile = new ScanSetting (ScanSettingFile);

			OrderHint = doc.GetValueAsInt (LaunchKey, "OrderHint", 0);

			// Win launch
			AppRegKey = doc.GetValueAsString (EventLaunchKey, "Reg", "");
			AppExeName = doc.GetValueAsString (EventLaunchKey, "Path", "");
			CmdOption = doc.GetValueAsString (EventLaunchKey, "Option", "");
			DeleteFileAfterSent = doc.GetValueAsInt (LaunchKey, "DeleteFileAfterSent", 0) != 0;

			//laod name and description
			LoadCaptionString (fileName);

			//icon
			string dir = Path.GetDirectoryName (fileName);
			LoadIcon (fileName, doc, dir);
		}

		/// <summary>
		/// When the Icon key is blank, a predefined project falls back to icon.png in a folder
		/// named after the project file, and any other project to the shared Custom Project icon.
		/// </summary>
		private void LoadIcon (string fileName, IniDocument doc, string dir)
		{
			string path = doc.GetValueAsString (LaunchKey, "Icon", "");
			if (string.IsNullOrEmpty (path)) {
				if (Predefined) {
					path = Path.Combine (dir, Path.GetFileNameWithoutExtension (fileName)) + "\\icon.png";
				} else {
					path = SpecialPath.AppInfoFolder + "\\Custom Project\\icon.png";
				}
			}
			IconFile = path;
		}

		/// <summary>
		/// delete dproject file
		/// </summary>
		/// <exception cref="T:System.InvalidOperationException">predefined project</exception>
		// throw exception if the project is predfined
		public void DeleteProjectFile ()
		{
			if (Predefined) {
				throw new InvalidOperationException ();
			}

			// Nothing is deleted when either path is unknown, as for a copied project that has
			// never been saved or loaded.
			if (string.IsNullOrEmpty (ScanSettingFile) || string.IsNullOrEmpty (this.ProjectFile)) {
				return;
			}
			try {
				File.Delete (ProjectFile);
				File.Delete (ScanSettingFile);
                ScanProfile.DeleteSetting(Path.GetDirectoryName(ProjectFile));
				if (File.Exists (CaptionFileName)) {
					File.Delete (CaptionFileName);
				}

				// remove support data directory.
				string strSupportDir = Path.GetDirectoryName (CaptionFileName);
				if (Directory.Exists (strSupportDir)) {
					// Without the recursive flag, Directory.Delete only removes an empty directory
					// and otherwise throws IOException, which the catch below swallows. An
					// IOException at any earlier step also skips the remaining deletions.
					Directory.Delete (strSupportDir);
				}
			} catch (IOException) {
				//file deletion faliure is ignored
			}
		}

		/// <summary>
		/// save specified proeprties to specified document.
		/// </summary>
		/// <param name="document">project file settings</param>
		protected override void SaveProperties (IniDocument document)
		{
			base.SaveProperties (document);
			document.SetValueAsInt (LaunchKey, "OrderHint", OrderHint);
			document.SetValueAsInt (LaunchKey, "DeleteFileAfterSent", DeleteFileAfterSent ? 1 : 0);

			document.SetValueAsString (EventLaunchKey, "Reg", AppRegKey);
			document.SetValueAsString (EventLaunchKey, "Path", AppExeName);
			document.SetValueAsString (EventLaunchKey, "Option", CmdOption);
			document.SetValueAsString (EventLaunchKey, "ProjectAppName", string.Empty);

			// The scan setting path is reset to <project dir>/<Uid>.scp, replacing any path read
			// at load, and the profile is written there.
			ScanSettingFile = Path.Combine (Path.GetDirectoryName (ProjectFile), Uid.ToString () + ".scp");
			document.SetValueAsString (LaunchKey, "ScanSetting", ScanSettingFile);
			ScanProfile.Save (ScanSettingFile);
		}

		private bool ValidateActionIsInstalled ()
		{
			try {
				string subKeyName = AppRegKey;
				string valueName = string.Empty;
				// AppRegKey is either a full key name, or a key and a value name separated by one
				// comma. Any other split keeps the whole string as the key and reads its default
				// value.
				string[] keyParts = AppRegKey.Split(',');
				if( keyParts.Length==2 )
				{
					subKeyName = keyParts[0];
					valueName = keyParts[1];
				}
				// GetValue returns null when the key does not exist, and File.Exists(null) is
				// false, so a missing key means the action is not installed.
				string pathName = (string) Microsoft.Win32.Registry.GetValue (subKeyName, valueName, string.Empty);
				return File.Exists (pathName);
			} catch (System.Security.SecurityException) {
			} catch (ArgumentException) {
				// The key is empty or does not start with a registry root.
			}
			return false;
		}

		public static ProjectInfo CreateNullProject ()
		{
			// The initializer runs after the default constructor, so its empty Uid, NullId and
			// ScanOnly mask replace the random Uid and the ScanAndAction mask set there.
			return new ProjectInfo () {
				Name = DocumentCaptureCore.Properties.Resources.Label_TakeNoAction,
				Predefined = true,
				Id = NullId,
				Uid = Guid.Empty,
                ProjectTypeMask = (int) ProjectType.ScanOnly
			};
		}

		public void SetAttchedActionProperties(string key, object value)
		{
			if (attachedActionProperties == null) attachedActionProperties = new Dictionary<string, object>();

			// A repeated key overwrites the earlier value.
			attachedActionProperties[key] = value;
		}

		public IEnumerable<string> AttachedActionPropertyKeys
		{
			get
			{
				// The iterator reads the dictionary lazily, so changing the properties during
				// enumeration throws InvalidOperationException.
				if (attachedActionProperties==null) yield break;
				foreach(var key in attachedActionProperties.Keys)
				{
					yield return key;
				}
			}
		}

		/// <summary>
		/// Returns null both for an unknown key and for a key stored with a null value.
		/// </summary>
		public object GetAttachedActionProperty(string key)
		{
			if (attachedActionProperties == null) return null;

			if (attachedActionProperties.ContainsKey(key))
				return attachedActionProperties[key];
			else
				return null;
		}
	}
}
