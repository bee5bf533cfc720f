// Stand-in for the maker's action plug-in library (Mivolix.Action): the interfaces that the
// core and the action plug-ins share, with only the members that the core calls.
using System;
using System.ComponentModel;

namespace Mivolix.Action
{
	/// <summary>
	/// A file handed to an action, with the properties the job runner attached to it.
	/// </summary>
	public interface IFileInfo
	{
		/// <summary>
		/// Full path of the file.
		/// </summary>
		string FileName { get; }

		/// <summary>
		/// Returns the named property, or null when the file has none.
		/// </summary>
		object GetProperty(string name);
	}

	/// <summary>
	/// An action run on the saved files of a job.
	/// </summary>
	public interface IAction
	{
		/// <summary>
		/// Registration id of the action; its settings are saved as "&lt;Id&gt;.xml".
		/// </summary>
		Guid Id { get; }

		/// <summary>
		/// Registration name of the action.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Type id of the action manager that creates the action.
		/// </summary>
		Guid TypeId { get; }

		/// <summary>
		/// Reports the progress of DoAction.
		/// </summary>
		event ProgressChangedEventHandler ProgressChanged;

		/// <summary>
		/// Adds a file to process.
		/// </summary>
		void AddFile(IFileInfo fileInfo);

		/// <summary>
		/// Sets a parameter of the run, such as "BaseFolder".
		/// </summary>
		void SetParameter(string name, object value);

		/// <summary>
		/// Processes the added files.
		/// </summary>
		void DoAction();

		/// <summary>
		/// Saves the action's settings to the file.
		/// </summary>
		void Save(string fileName);
	}

	/// <summary>
	/// Creates the actions of a plug-in module; the module names its class Mivolix.Action.ActionFactory.
	/// </summary>
	public interface IActionFactory
	{
		/// <summary>
		/// Creates an action of the type from its settings file.
		/// </summary>
		IAction Create(Guid typeId, string file);
	}

	/// <summary>
	/// The setting form of an action.
	/// </summary>
	public interface IActionSettingUI
	{
	}

	/// <summary>
	/// The setting control of an action.
	/// </summary>
	public interface IActionSettingUI2
	{
	}

	/// <summary>
	/// The runner form of an action, used by the destination selection tool.
	/// </summary>
	public interface IActionRunnerUI
	{
	}

	/// <summary>
	/// Creates setting and runner forms; the module names its class Mivolix.Action.SettingUIFactory.
	/// </summary>
	public interface IActionSettingUIFactory
	{
		/// <summary>
		/// Creates the setting form of the action type.
		/// </summary>
		IActionSettingUI Create(Guid typeId);

		/// <summary>
		/// Creates the runner form of the action type.
		/// </summary>
		IActionRunnerUI CreateRunnerUI(Guid typeId);
	}

	/// <summary>
	/// Creates setting controls; the module names its class Mivolix.Action.SettingUIFactory2.
	/// </summary>
	public interface IActionSettingUIFactory2
	{
		/// <summary>
		/// Creates the setting control of the action type.
		/// </summary>
		IActionSettingUI2 Create(Guid typeId);
	}

	/// <summary>
	/// Error raised when an action cannot be created or run.
	/// </summary>
	[Serializable]
	public class ActionException : Exception
	{
		/// <summary>
		/// Initializes a new instance with the message.
		/// </summary>
		public ActionException(string message)
			: base(message)
		{
		}
	}
}
