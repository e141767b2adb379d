// The start: does what Unity would do before the first frame. Sets where progress is kept, builds the managers' prefabs as a designer would, registers the scenes, and loads the first scene with its spawners.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using ValroVio;

namespace Host
{
	public static class Boot
	{
		public const string FirstScene = "IntroMenu";

		/// <summary>A fresh start of the program with its progress kept under dataPath.</summary>
		public static void Start(string dataPath)
		{
			Engine.Reset();
			ResetStatics();
			Application.persistentDataPath = dataPath;
			Scenes.Register();
			Engine.LoadScene(FirstScene);
		}

		/// <summary>Runs frames until the condition holds; false if it did not within maxFrames.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition())
				{
					return true;
				}
				Engine.Step();
			}
			return condition();
		}

		static Dictionary<FieldInfo, object> firstStatics;

		/// <summary>The game's statics as a new process has them, so each start in one process is a new run.</summary>
		static void ResetStatics()
		{
			if (firstStatics == null)
			{
				firstStatics = new Dictionary<FieldInfo, object>();
				foreach (Type type in typeof(GameManager).Assembly.GetTypes())
				{
					if (type.Namespace != "UnityEngine" && !type.Name.Contains("<") && !type.ContainsGenericParameters)
					{
						foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsLiteral))
						{
							firstStatics[f] = Copy(f.GetValue(null));
						}
					}
				}
				return;
			}
			foreach (KeyValuePair<FieldInfo, object> first in firstStatics)
			{
				if (!first.Key.IsInitOnly)
				{
					first.Key.SetValue(null, Copy(first.Value));
				}
				else if (first.Key.GetValue(null) is IList list)
				{
					list.Clear();
					foreach (object item in (IList)first.Value)
					{
						list.Add(item);
					}
				}
				else if (first.Key.GetValue(null) is IDictionary table)
				{
					table.Clear();
					foreach (DictionaryEntry entry in (IDictionary)first.Value)
					{
						table.Add(entry.Key, entry.Value);
					}
				}
			}
		}

		static object Copy(object value)
		{
			if (value is Array array)
			{
				return array.Clone();
			}
			if (value is IEnumerable && value.GetType().IsGenericType)
			{
				return Activator.CreateInstance(value.GetType(), value);
			}
			return value;
		}
	}
}
