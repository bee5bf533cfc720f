/*
 * A file path with a string-keyed property bag created on the first SetProperty. GetProperty
 * returns null for unknown keys, and setting an existing key replaces its value.
 */
using Mivolix.Action;
using System.Collections.Generic;

namespace DocumentCaptureCore {
	public class TargetFileInfo : IFileInfo {
		readonly string fileName;
		Dictionary<string, object> propDict;
		public TargetFileInfo(string file) {
			fileName = file;
		}
		#region IFileInfo Members
		public string FileName {
			get { 
				return fileName; 
			}
		}

		public object GetProperty(string name) {
			if(propDict != null && propDict.ContainsKey(name))
				return propDict[name];
			return null;
		}

		public void SetProperty(string key, string value) {
			if(propDict == null) {
				propDict = new Dictionary<string, object>();
			}
			propDict[key] = value;
		}

		#endregion

	}
}
