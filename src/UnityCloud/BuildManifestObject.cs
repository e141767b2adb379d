/*
 * Holds string key/value pairs in a ScriptableObject, using a dictionary for lookups and mirroring
 * it into two serialized parallel lists, since Unity serializes lists but not dictionaries. Awake
 * rebuilds the dictionary from the lists, and each mutating method rewrites the lists from the
 * dictionary. The static loaders fetch the asset from Resources or fall back to an empty instance.
 * Values can be read by key, written as a JSON-style object string, or listed one pair per line.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

namespace UnityCloud
{
	public class BuildManifestObject : ScriptableObject
	{
		private const string MANIFEST_PATH = "UnityCloudBuildManifest.scriptable";

		/// <summary>
		/// keys[i] pairs with values[i], so both lists must stay the same length.
		/// </summary>
		[SerializeField]
		private List<string> keys = new List<string>();
		[SerializeField]
		private List<string> values = new List<string>();

		private Dictionary<string, string> manifestDict = new Dictionary<string, string>();

		/// <summary>
		/// Rewrites both lists in the dictionary's enumeration order so index i of each still
		/// refers to the same pair.
		/// </summary>
		void RefreshLists()
		{
			keys.Clear();
			values.Clear();
			foreach (var pair in manifestDict)
			{
				keys.Add(pair.Key);
				values.Add(pair.Value);
			}
		}

		void Awake()
		{
			manifestDict.Clear();
			// Mismatched lengths throw here, and a key repeated in the list makes Dictionary.Add
			// throw below.
			if (keys.Count != values.Count)
			{
				throw new Exception("Key/Value pair size mismatch.");
			}
			for (int i = 0; i < keys.Count; i++)
			{
				manifestDict.Add(keys[i], values[i]);
			}
		}

		public static BuildManifestObject LoadCloudBuildManifest()
		{
			return LoadFromResourcesOrCreateNew(MANIFEST_PATH);
		}

		/// <summary>
		/// A missing asset is logged and replaced by a new empty instance instead of returning
		/// null.
		/// </summary>
		public static BuildManifestObject LoadFromResourcesOrCreateNew(string resourcesPath)
		{
			var manifest = (BuildManifestObject)Resources.Load(resourcesPath, typeof(BuildManifestObject));
			if (manifest == null)
			{
				Debug.Log(string.Format("WARNING: Manifest not found at {0}, returning empty manifest object", resourcesPath));
				manifest = ScriptableObject.CreateInstance<BuildManifestObject>();
			}
			return manifest;
		}

		public void SetValue(string key, string value)
		{
			this.manifestDict[key] = value;
			RefreshLists();
		}

		/// <summary>
		/// Null values are stored as empty strings and existing keys are overwritten; the lists are
		/// refreshed once, after the whole loop.
		/// </summary>
		public void SetValues(Dictionary<string, object> sourceDict)
		{
			foreach (var pair in sourceDict)
			{
				var stringValue = pair.Value != null ? pair.Value.ToString() : string.Empty;
				this.manifestDict[pair.Key] = stringValue;
			}
			RefreshLists();
		}

		public string GetValue(string key, string defaultValue)
		{
			var toReturn = defaultValue;
			if (this.manifestDict.ContainsKey(key))
			{
				toReturn = this.manifestDict[key];
			}
			return toReturn;
		}

		/// <summary>
		/// Throws KeyNotFoundException when the key is absent or its stored value is null, because
		/// null is the fallback passed to the two-argument overload.
		/// </summary>
		public string GetValue(string key)
		{
			var toReturn = GetValue(key, null);
			if (toReturn == null)
			{
				throw new KeyNotFoundException(string.Format("'{0}' not found.", key));
			}
			return toReturn;
		}

		public void ClearValues()
		{
			manifestDict.Clear();
			RefreshLists();
		}

		/// <summary>
		/// Returns the live dictionary: edits made through it reach the serialized lists only when
		/// a later SetValue, SetValues or ClearValues refreshes them.
		/// </summary>
		public Dictionary<string, string> ToDictionary()
		{
			return this.manifestDict;
		}

		/// <summary>
		/// Quotes each key and value as is, so a→1 and b→x give {"a":"1","b":"x"}; the doubled
		/// braces in the format string make the literal outer braces.
		/// </summary>
		public string ToJson()
		{
			var valueList = new List<string>(manifestDict.Keys.Count);

			foreach (var pair in manifestDict)
			{
				valueList.Add(string.Format("\"{0}\":\"{1}\"", pair.Key, pair.Value));
			}

			return string.Format("{{{0}}}", string.Join(",", valueList.ToArray()));
		}

		public override string ToString()
		{
			var retStr = new StringBuilder("[BuildManifestObject]\n");
			foreach (var pair in manifestDict)
			{
				retStr.AppendFormat("{0}={1}\n", pair.Key, pair.Value);
			}
			return retStr.ToString();
		}

	}
}
