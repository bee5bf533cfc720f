/*
 * Base for project profiles: it holds the name, description, ids, type mask and action, and writes
 * them to an INI project file. It also writes a String.def caption file in a support directory
 * named after the Uid, next to the project file. Save sets ProjectFile first, because
 * SupportDataDirectory and CaptionFileName derive their paths from it. It then collects keys
 * through the virtual SaveProperties, so subclasses can add theirs before the file is written.
 */
using System;
using System.IO;

namespace DocumentCapture
{
	/// <summary>
	/// <para>Defines interfaces for handling interactive project before/after scanning</para>
	/// </summary>
	public abstract class ProjectInfoBase
	{
		/// <summary>
		/// Written as ActionID whenever an Action object is present; see SaveProperties.
		/// </summary>
		protected const int NoActionId = -1;
		protected const string EventLaunchKey = "Event_Launch_Win";
		protected const string LaunchKey = "Launch";
		protected const int NullId = 0;

		// Properties
		public string Name { get; set; }

		public string Description { get; set; }

		public int Id { get; set; }

		public Guid Uid { get; protected set; }

		/// <summary>
		/// <para>Provides project types.</para>
		/// </summary>
		public int ProjectTypeMask { get; protected set; }

        public ActionProject Action { get; set; }    // Launched action

		public string ProjectFile { get; protected set; }

		protected string CaptionFileName
		{
			get { return Path.Combine (SupportDataDirectory, "String.def"); }
		}

		/// <summary>
		/// current project's supporting data directory path
		/// </summary>
		/// <exception cref="T:System.InvalidOperationException"><see cref="ProjectFile"/> is not set.</exception >
		protected string SupportDataDirectory
		{
			get
			{
				if (string.IsNullOrEmpty (ProjectFile)) {
					throw new InvalidOperationException ();
				}
				// For project file C:\p\a.ini and Uid g this gives C:\p\g.
				return Path.Combine (Path.GetDirectoryName (ProjectFile), Uid.ToString ());
			}
		}

		public ProjectInfoBase ()
		{
			Uid = Guid.NewGuid ();
			Id = NullId;
			Action = new ActionProject ();
			Name = "Job";
		}

		/// <summary>
		/// A copy gets a new Uid, so it saves into its own support directory. ProjectFile is not
		/// copied, and Action refers to the same object as in the source.
		/// </summary>
		public ProjectInfoBase (ProjectInfoBase info)
		{
			Uid = Guid.NewGuid ();
			Id = info.Id;
			Action = info.Action;
			Name = info.Name;
			Description = info.Description;
            ProjectTypeMask = info.ProjectTypeMask;
		}

		
		/// <summary>
		/// <para>Saves the profile in current state to specified file.</para>
		/// </summary>
		/// <param name="fileName">
		/// 	<para>a path which profile is be writtwn.</para>
		/// </param>
		public void Save (string fileName)
		{
			IniDocument doc = new IniDocument ();
			ProjectFile = fileName;
			// ProjectFile must be set before this line, since SupportDataDirectory reads it and
			// throws when it is empty.
			Directory.CreateDirectory (SupportDataDirectory);
			SaveProperties (doc);
			SaveCaptionString ();
			doc.Save (fileName);
		}

		private void SaveCaptionString ()
		{
			if (!string.IsNullOrEmpty (SupportDataDirectory)) {
				Directory.CreateDirectory (SupportDataDirectory);
			}
			string def = CaptionFileName;
			IniDocument doc = new IniDocument ();
			doc.SetValueAsString ("String", "Caption", Name);
			doc.SetValueAsString ("String", "Description", Description);
			doc.Save (def);
		}

		/// <summary>
		/// save specified proeprties to specified document.
		/// </summary>
		/// <param name="document">project file settings</param>
		protected virtual void SaveProperties (IniDocument document)
		{
			document.SetValueAsInt (LaunchKey, "ProjectID", Id);
			document.SetValueAsString (LaunchKey, "ProjectUid", Uid.ToString ());
			document.SetValueAsInt (LaunchKey, "ActionID", Action != null ? Action.Id : NullId);
			document.SetValueAsString (LaunchKey, "ProjectType", ProjectUtility.CreateHexString (ProjectTypeMask));
			document.SetValueAsString (LaunchKey, "ProjectVersion", "3.0");
			document.SetValueAsString (EventLaunchKey, "ProjectAppName", string.Empty);
			if (Action != null) {
				document.SetValueAsString (EventLaunchKey, "ExtActionUid",
											Action.Uid.ToString ());
				document.SetValueAsString (EventLaunchKey, "ExtActionTypeId",
											Action.TypeId.ToString ());
				// This overwrites the ActionID written above, so a project with an Action stores
				// -1 and identifies the action by ExtActionUid and ExtActionTypeId.
				document.SetValueAsInt (LaunchKey, "ActionID", NoActionId);
			}
		}

		protected void LoadCaptionString (string fileName)
		{
			string dir = Path.GetDirectoryName (fileName);
			string name = Path.GetFileNameWithoutExtension (fileName);
			// Strings are looked up under the Uid name when a support directory for this Uid
			// exists, and under the project file's base name otherwise, so Uid must already be
			// set.
			if (Directory.Exists (Path.Combine (dir, Uid.ToString ()))) {
				name = Uid.ToString ();
			}
			Name = ProjectUtility.LoadString (dir, name, "Caption");
			Description = ProjectUtility.LoadString (dir, name, "Description");
		}
	}
}
