/*
 * Holds the job separation options, which are three flags and an ordered list of image filter
 * settings, and moves them to and from an INI profile. The flags and the filter count sit in a
 * "JobSeparation" section, or in "<parent>.JobSeparation" when nested under a parent section. Each
 * filter gets its own "...ItemN" section, holding its TypeId beside the keys the filter writes
 * itself. Loading rebuilds the filters through SeparationFilterFactory from those TypeIds, and
 * SelectFilter with the two GetItem overloads lets callers find a filter and move it to the front
 * of the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;
namespace DocumentCapture
{
	#region JobSeparationSetting

	public class JobSeparationSetting
	{
		/// <summary>
		/// Order matters here: SelectFilter moves the chosen filter to index 0, and Save writes the
		/// items as Item0, Item1 and so on in this order.
		/// </summary>
		private readonly List<IImageFilterSetting> items = new List<IImageFilterSetting> ();

		public bool UseJobSeparation { get; set; }

		public bool DeleteSeparatorPage { get; set; }

		public int FilterCount { get { return items.Count; } }

		public bool DeleteBacksideOfSeparator { get; set;}

		private const string SaveKey = "JobSeparation";

		#region Constructor

		public JobSeparationSetting ()
		{
			UseJobSeparation = false;
			DeleteSeparatorPage = false;
		}

		public JobSeparationSetting (string fileName)
		{
			Load (fileName);
		}

		/// <summary>
		/// Copies the flags and fills the list with each source filter's Clone result, cast back to
		/// IImageFilterSetting, rather than the source's own filter objects.
		/// </summary>
		public JobSeparationSetting (JobSeparationSetting  jobSeparationSetting)
		{
			this.UseJobSeparation = jobSeparationSetting.UseJobSeparation;
			DeleteSeparatorPage = jobSeparationSetting.DeleteSeparatorPage;
			DeleteBacksideOfSeparator = jobSeparationSetting.DeleteBacksideOfSeparator;
			for (int i = 0 ; i < jobSeparationSetting.FilterCount ; i++) {
				items.Add ((IImageFilterSetting) jobSeparationSetting.GetItem (i).Clone ());
			}
		}
		#endregion

		/// <summary>
		/// Null filters are dropped without error, while several filters with the same TypeId are
		/// allowed; GetItem(Guid) and SelectFilter then act on the first of them.
		/// </summary>
		public void AddFilter (IImageFilterSetting filter)
		{
			if (filter != null) {
				items.Add (filter);
			}
		}

		/// <summary>
		/// Out-of-range indexes, negative ones included, give null instead of an exception.
		/// </summary>
		public IImageFilterSetting GetItem (int index)
		{
			if (index < 0 || index >= items.Count)
				return null;

			return items [index];
		}

		#region Load

		/// <summary>
		/// 空Separation設定値の読み込み.
		/// </summary>
		/// <param name="fileName"></param>
		public void Load (string fileName)
		{
			IniDocument doc = new IniDocument ();
			doc.Load (fileName);
			UseJobSeparation = doc.GetValueAsInt (SaveKey, "UseJobSeparation", 0) != 0;
			DeleteSeparatorPage = doc.GetValueAsInt (SaveKey, "DeleteSeparatorPage", 0) != 0;
			DeleteBacksideOfSeparator = doc.GetValueAsInt (SaveKey, "DeleteBacksideOfSeparator", 0) != 0;
			// Only ItemCount item sections are read, so any Item sections past that number left in
			// the file are ignored.
			int itemCount = doc.GetValueAsInt (SaveKey, "ItemCount", 0);
			items.Clear ();
			for (int i = 0 ; i < itemCount ; i++) {
				string section = SaveKey + ".Item" + i.ToString (CultureInfo.InvariantCulture);
				// A missing TypeId defaults to Guid.Empty and the item is skipped, while a
				// malformed one makes the Guid constructor throw FormatException. Skipped items
				// and those the factory cannot create leave no gap, so loaded indexes can differ
				// from the saved ItemN numbers.
				Guid typeId = new Guid (doc.GetValueAsString (section, "TypeId", Guid.Empty.ToString ()));
				if (typeId != Guid.Empty) {
					IImageFilterSetting filter = SeparationFilterFactory.Create (typeId);
					if (filter != null) {
						filter.Load (fileName, section);
						items.Add (filter);
					}
				}
			}
		}

		internal void Load (string fileName, string parentSection)
		{
			IniDocument doc = new IniDocument ();
			doc.Load (fileName);
			// Same layout as the public Load, but every section is prefixed: for parent "Scan",
			// the flags are read from "Scan.JobSeparation" and the items from
			// "Scan.JobSeparation.Item0" onward.
			string parent = parentSection + "." + SaveKey;
			UseJobSeparation = doc.GetValueAsInt (parent, "UseJobSeparation", 0) != 0;
			DeleteSeparatorPage = doc.GetValueAsInt (parent, "DeleteSeparatorPage", 0) != 0;
			DeleteBacksideOfSeparator = doc.GetValueAsInt (parent, "DeleteBacksideOfSeparator", 0) != 0;
			int itemCount = doc.GetValueAsInt (parent, "ItemCount", 0);
			items.Clear ();
			for (int i = 0 ; i < itemCount ; i++) {
				string section = parentSection + "." + SaveKey + ".Item" + i.ToString (CultureInfo.InvariantCulture);
				Guid typeId = new Guid (doc.GetValueAsString (section, "TypeId", Guid.Empty.ToString ()));
				if (typeId != Guid.Empty) {
					IImageFilterSetting filter = SeparationFilterFactory.Create (typeId);
					if (filter != null) {
						filter.Load (fileName, section);
						items.Add (filter);
					}
				}
			}
		}

		#endregion Load

		#region Save

		/// <summary>
		/// 空Separation情報の書き出し.
		/// </summary>
		/// <param name="fileName"></param>
		public void Save (string fileName)
		{
			IniDocument doc = new IniDocument ();
			doc.Load (fileName);
			doc.SetValueAsInt (SaveKey, "UseJobSeparation", UseJobSeparation ? 1 : 0);
			doc.SetValueAsInt (SaveKey, "DeleteSeparatorPage", DeleteSeparatorPage ? 1 : 0);
			doc.SetValueAsInt (SaveKey, "DeleteBacksideOfSeparator", DeleteBacksideOfSeparator ? 1 : 0);
			doc.SetValueAsInt (SaveKey, "ItemCount", items.Count);
			// The header is saved before any filter writes, because the loop below reloads the
			// document from the file and would otherwise lose these values.
			doc.Save (fileName);

			for (int i = 0 ; i < items.Count ; i++) {
				string section = SaveKey + ".Item" + i.ToString (CultureInfo.InvariantCulture);
				IImageFilterSetting filter = items [i];
				filter.Save (fileName, section);
				// The file is read again with the filter's keys in it, and the TypeId is written
				// beside them.
				doc.Load (fileName);
				doc.SetValueAsString (section, "TypeId", filter.TypeId.ToString ());
				doc.Save (fileName);
			}
		}

		/// <summary>
		/// 空Separation情報の書き出し
		/// </summary>
		/// <param name="file">profile file</param>
		/// <param name="parentSection">parent section</param>
		internal void Save (string file, string parentSection)
		{
			IniDocument doc = new IniDocument ();
			doc.Load (file);
			string section = parentSection + "." + SaveKey;
			doc.SetValueAsInt (section, "UseJobSeparation", UseJobSeparation ? 1 : 0);
			doc.SetValueAsInt (section, "DeleteSeparatorPage", DeleteSeparatorPage ? 1 : 0);
			doc.SetValueAsInt (section, "DeleteBacksideOfSeparator", DeleteBacksideOfSeparator ? 1 : 0);
			doc.SetValueAsInt (section, "ItemCount", items.Count);
			doc.Save (file);

			for (int i = 0 ; i < items.Count ; i++) {
				section = parentSection + "." + SaveKey + ".Item" + i.ToString (CultureInfo.InvariantCulture);
				IImageFilterSetting filter = items [i];
				filter.Save (file, section);
				// Reloading after the filter's own write lets this document's save keep the filter
				// keys and only add TypeId.
				doc.Load (file);
				doc.SetValueAsString (section, "TypeId", filter.TypeId.ToString ());
				doc.Save (file);
			}
		}

		#endregion Save

		/// <summary>
		/// Swaps the first filter with a matching TypeId into index 0, and the old first filter
		/// takes its place. For [A, B, C] and C's TypeId the list becomes [C, B, A]. Nothing
		/// changes if the match is already first or if nothing matches.
		/// </summary>
		public void SelectFilter (Guid typeId)
		{
			for (int i = 0 ; i < items.Count ; i++) {
				if (items [i].TypeId == typeId && i != 0 && FilterCount > 1) {
					IImageFilterSetting temp = items [i];
					items [i] = items [0];
					items [0] = temp;
					return;
				} else if (items [i].TypeId == typeId) {
					return;
				}
			}
		}

		/// <summary>
		/// Returns the first filter with this TypeId, or null when none matches.
		/// </summary>
		public IImageFilterSetting GetItem (Guid typeId)
		{
			for (int i = 0 ; i < items.Count ; i++) {
				if (items [i].TypeId == typeId)
					return items [i];
			}
			return null;
		}
	}
	#endregion
}
