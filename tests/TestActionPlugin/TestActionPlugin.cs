// Action plug-in module for the tests: the factories ActionManager loads by name. It is loaded with
// Assembly.LoadFile, so it reports a run through AppDomain data, which both load contexts share.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace Mivolix.Action
{
	public class ActionFactory : IActionFactory
	{
		public IAction Create(Guid typeId, string file)
		{
			string name = File.Exists(file) ? File.ReadAllText(file) : string.Empty;
			return new RecordingAction(typeId, Guid.NewGuid(), name);
		}
	}

	public class SettingUIFactory : IActionSettingUIFactory
	{
		public IActionSettingUI Create(Guid typeId)
		{
			return new SettingUI();
		}

		public IActionRunnerUI CreateRunnerUI(Guid typeId)
		{
			return new SettingUI();
		}
	}

	public class SettingUIFactory2 : IActionSettingUIFactory2
	{
		public IActionSettingUI2 Create(Guid typeId)
		{
			return new SettingUI();
		}
	}

	public class SettingUI : IActionSettingUI, IActionSettingUI2, IActionRunnerUI
	{
	}

	/// <summary>
	/// Records the files and the BaseFolder of its run as AppDomain data "RecordingAction.Files",
	/// "RecordingAction.BaseFolder" and "RecordingAction.Name"; its settings file holds its name.
	/// </summary>
	public class RecordingAction : IAction
	{
		private readonly List<string> files = new List<string>();
		private string baseFolder;

		public RecordingAction(Guid typeId, Guid id, string name)
		{
			this.TypeId = typeId;
			this.Id = id;
			this.Name = name;
		}

		public Guid Id { get; private set; }

		public string Name { get; private set; }

		public Guid TypeId { get; private set; }

		public event ProgressChangedEventHandler ProgressChanged;

		public void AddFile(IFileInfo fileInfo)
		{
			this.files.Add(fileInfo.FileName);
		}

		public void SetParameter(string name, object value)
		{
			if (name == "BaseFolder") {
				this.baseFolder = (string) value;
			}
		}

		public void DoAction()
		{
			AppDomain.CurrentDomain.SetData("RecordingAction.Files", this.files.ToArray());
			AppDomain.CurrentDomain.SetData("RecordingAction.BaseFolder", this.baseFolder);
			AppDomain.CurrentDomain.SetData("RecordingAction.Name", this.Name);
			if (this.ProgressChanged != null) {
				this.ProgressChanged(this, new ProgressChangedEventArgs(100, null));
			}
		}

		public void Save(string fileName)
		{
			File.WriteAllText(fileName, this.Name);
		}
	}
}
