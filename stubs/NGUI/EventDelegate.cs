// Stand-in for NGUI's EventDelegate: a callback or a (target, method name) pair, run on demand.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Methods are found only when they take no parameters, and no delegate is ever one-shot here,
/// unlike NGUI's EventDelegate, which can also call methods with parameters filled from its
/// parameter list and drops one-shot delegates from a list once they have run.
/// </summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;

	Callback callback;

	public EventDelegate(Callback call)
	{
		callback = call;
		target = call.Target as MonoBehaviour;
		methodName = call.Method.Name;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	public bool isEnabled
	{
		get
		{
			if (callback != null && target == null && !(callback.Target is MonoBehaviour))
			{
				return true;
			}
			if (target == null)
			{
				return false;
			}
			return target.enabled;
		}
	}

	public bool Execute()
	{
		// A copied delegate (cloned prefab) has no callback, or one bound to another object: go by name.
		if (callback != null && (target == null ? !(callback.Target is MonoBehaviour) : ReferenceEquals(callback.Target, target)))
		{
			callback();
			return true;
		}
		if (target == null || string.IsNullOrEmpty(methodName))
		{
			return false;
		}
		MethodInfo method = FindMethod(target.GetType(), methodName);
		if (method == null)
		{
			Debug.LogWarning("EventDelegate: no method " + methodName + " on " + target.GetType().Name);
			return false;
		}
		method.Invoke(target, null);
		return true;
	}

	static MethodInfo FindMethod(Type type, string name)
	{
		for (Type t = type; t != null; t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name == name && m.GetParameters().Length == 0)
				{
					return m;
				}
			}
		}
		return null;
	}

	bool Matches(Callback call)
	{
		if (callback != null)
		{
			return callback == call;
		}
		return target != null && ReferenceEquals(call.Target, target) && call.Method.Name == methodName;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		// A copy, so delegates that change the list while running do not upset the loop.
		EventDelegate[] running = list.ToArray();
		for (int i = 0; i < running.Length; i++)
		{
			if (running[i] != null)
			{
				running[i].Execute();
			}
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] != null && list[i].Matches(callback))
			{
				return list[i];
			}
		}
		EventDelegate made = new EventDelegate(callback);
		list.Add(made);
		return made;
	}
}
