// The host's handle on the engine stand-in (used by host/ and tests, never by the game): steps frames with a fixed time step, runs the lifecycle, and keeps the table of scene builders by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Invocation
		{
			public MonoBehaviour owner;
			public string methodName;
			public float due;
			public float repeat;
		}

		class Load
		{
			public string name;
			public bool additive;
			public AsyncOperation operation;
			public int frame;
		}

		static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Load> loads = new List<Load>();
		static readonly List<string> sceneOrder = new List<string>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<Tuple<Type, string, int>, MethodInfo> methods = new Dictionary<Tuple<Type, string, int>, MethodInfo>();
		static float fixedAccumulator;
		static int levelWasLoaded = -1;

		/// <summary>Real seconds one frame lasts.</summary>
		public static float FrameTime = 0.02f;
		/// <summary>While true, new GameObjects are assets (prefabs): no lifecycle, not in the scene.</summary>
		public static bool BuildingAssets;
		/// <summary>Objects Resources.Load finds, by path.</summary>
		public static readonly Dictionary<string, Object> Resources = new Dictionary<string, Object>();
		/// <summary>Everything Debug logged, in order.</summary>
		public static readonly List<string> Log = new List<string>();
		/// <summary>Also write each log line to the console.</summary>
		public static bool Echo;

		public static void RegisterScene(string name, Action build)
		{
			if (!scenes.ContainsKey(name))
			{
				sceneOrder.Add(name);
			}
			scenes[name] = build;
		}

		public static bool HasScene(string name)
		{
			return scenes.ContainsKey(name);
		}

		/// <summary>Loads a scene at once, as the first scene of a start.</summary>
		public static void LoadScene(string name, bool additive = false)
		{
			DoLoad(name, additive);
		}

		/// <summary>Destroys every object and forgets time, invokes and coroutines: a fresh start of the program.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.transform.parent == null)
				{
					DestroyNow(go);
				}
			}
			objects.Clear();
			behaviours.Clear();
			invokes.Clear();
			coroutines.Clear();
			pendingDestroys.Clear();
			loads.Clear();
			Log.Clear();
			Time.Reset();
			Input.Reset();
			RenderSettings.Reset();
			// Seeds with a fixed 0 at every reset, so runs repeat; Unity seeds differently at each
			// start.
			Random.InitState(0);
			Application.loadedLevelName = null;
			fixedAccumulator = 0;
			levelWasLoaded = -1;
			PlayerPrefs.Reload();
		}

		public static IEnumerable<GameObject> SceneObjects()
		{
			return objects.Where(o => !o.destroyed).ToArray();
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
			{
				Frame();
			}
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			return behaviours.ToArray().Where(b => !b.destroyed && b.enabledValue && b.holder.activeInHierarchy);
		}

		static void Frame()
		{
			Time.BeginFrame(FrameTime);
			RunStarts();
			SendLevelWasLoaded();
			fixedAccumulator += Time.deltaTime;
			int steps = 0;
			// At most ten fixed steps run per frame, and any surplus stays in the accumulator;
			// Unity bounds catch-up with Time.maximumDeltaTime instead.
			while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0 && steps < 10)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				steps++;
				Time.inFixedStep = true;
				foreach (MonoBehaviour b in Live())
				{
					Call(b, "FixedUpdate", null, false);
				}
				Physics.Simulate(Time.fixedDeltaTime);
				Time.inFixedStep = false;
			}
			RunStarts();
			foreach (MonoBehaviour b in Live())
			{
				Call(b, "Update", null, false);
			}
			ResumeCoroutines(null);
			RunInvokes();
			foreach (MonoBehaviour b in Live())
			{
				Call(b, "LateUpdate", null, false);
			}
			GL.BeginFrame();
			foreach (MonoBehaviour b in Live())
			{
				if (b.startCalled && Find(b.GetType(), "OnPostRender", 0) != null && b.GetComponent<Camera>()?.enabled == true)
				{
					Call(b, "OnPostRender", null, false);
				}
			}
			ResumeCoroutines(typeof(WaitForEndOfFrame));
			// Pending destroys run after OnPostRender and the end-of-frame coroutines, whereas
			// Unity destroys objects before rendering.
			RunDestroys();
			RunLoads();
			Input.EndFrame();
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour b in Live())
			{
				if (!b.startCalled && b.awoken)
				{
					b.startCalled = true;
					object result = CallResult(b, "Start", null);
					if (result is IEnumerator routine)
					{
						StartCoroutine(b, routine, "Start");
					}
				}
			}
		}

		// Lifecycle

		internal static void Awaken(MonoBehaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake", null, false);
			}
			if (b.enabledValue && !b.destroyed && b.holder.activeInHierarchy)
			{
				Call(b, "OnEnable", null, false);
			}
		}

		internal static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy)
			{
				return;
			}
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour b && !b.destroyed && go.activeInHierarchy)
				{
					Awaken(b);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.gameObject.activeSelf)
				{
					Activate(child.gameObject);
				}
			}
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour b && b.awoken && b.enabledValue && !b.destroyed)
				{
					Call(b, "OnDisable", null, false);
				}
			}
			coroutines.RemoveAll(c => c.owner.holder == go);
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.gameObject.activeSelf)
				{
					Deactivate(child.gameObject);
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (!ReferenceEquals(obj, null) && !obj.destroyed)
			{
				pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			}
		}

		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> pending in pendingDestroys.ToArray())
			{
				if (pending.Value <= Time.time)
				{
					pendingDestroys.Remove(pending);
					DestroyNow(pending.Key);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed)
			{
				return;
			}
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy)
				{
					Deactivate(go);
				}
				DestroyTree(go);
				go.transform.SetParentRaw(null);
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour b)
				{
					if (b.awoken && b.enabledValue && b.holder.activeInHierarchy)
					{
						Call(b, "OnDisable", null, false);
					}
					if (b.awoken)
					{
						Call(b, "OnDestroy", null, false);
					}
					Forget(b);
				}
				c.destroyed = true;
				c.holder.components.Remove(c);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray())
			{
				DestroyTree(child.gameObject);
			}
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour b)
				{
					if (b.awoken)
					{
						Call(b, "OnDestroy", null, false);
					}
					Forget(b);
				}
				c.destroyed = true;
			}
			go.destroyed = true;
			objects.Remove(go);
		}

		static void Forget(MonoBehaviour b)
		{
			behaviours.Remove(b);
			invokes.RemoveAll(i => i.owner == b);
			coroutines.RemoveAll(c => c.owner == b);
		}

		// Messages by name

		static MethodInfo Find(Type type, string name, int args)
		{
			Tuple<Type, string, int> key = Tuple.Create(type, name, args);
			if (methods.TryGetValue(key, out MethodInfo found))
			{
				return found;
			}
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == args && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
				}
			}
			methods[key] = found;
			return found;
		}

		/// <summary>Calls a method by name, private and inherited ones too, preferring the one with no parameters; false if there is none.</summary>
		internal static bool Call(MonoBehaviour b, string name, object value, bool withValue)
		{
			MethodInfo m = Find(b.GetType(), name, 0);
			object[] args = null;
			if (m == null)
			{
				m = Find(b.GetType(), name, 1);
				if (m == null)
				{
					return false;
				}
				args = new[] { value };
			}
			object result = Invoke(b, m, args);
			// Any message that returns an IEnumerator becomes a coroutine here, Update and
			// LateUpdate included; Unity runs only some messages, such as Start, as coroutines.
			if (result is IEnumerator routine && name != "Start")
			{
				StartCoroutine(b, routine, name);
			}
			return true;
		}

		internal static object CallResult(MonoBehaviour b, string name, object value)
		{
			MethodInfo m = value == null ? Find(b.GetType(), name, 0) : null;
			if (m == null)
			{
				m = Find(b.GetType(), name, 1);
				if (m == null)
				{
					m = Find(b.GetType(), name, 0);
					return m == null ? null : Invoke(b, m, null);
				}
				return Invoke(b, m, new[] { value });
			}
			return Invoke(b, m, null);
		}

		static object Invoke(MonoBehaviour b, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(b, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
				return null;
			}
		}

		// Invoke

		internal static void AddInvoke(MonoBehaviour owner, string name, float delay, float repeat)
		{
			invokes.Add(new Invocation { owner = owner, methodName = name, due = Time.time + delay, repeat = repeat });
		}

		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.due > Time.time || !invokes.Contains(i))
				{
					continue;
				}
				if (i.owner.destroyed)
				{
					invokes.Remove(i);
					continue;
				}
				if (i.repeat < 0)
				{
					invokes.Remove(i);
				}
				else
				{
					i.due += Math.Max(i.repeat, 0.0001f);
				}
				Call(i.owner, i.methodName, null, false);
			}
		}

		// Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null)
			{
				return null;
			}
			if (!owner.holder.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = name };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(Predicate<Coroutine> match)
		{
			foreach (Coroutine c in coroutines.FindAll(match))
			{
				c.done = true;
			}
			coroutines.RemoveAll(match);
		}

		static void Advance(Coroutine c)
		{
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more || c.done)
			{
				c.done = true;
				coroutines.Remove(c);
				return;
			}
			c.waitingFor = c.routine.Current;
			if (c.waitingFor is WaitForSeconds wait)
			{
				c.resumeAt = Time.time + wait.seconds;
			}
		}

		static void ResumeCoroutines(Type phase)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done || !coroutines.Contains(c))
				{
					continue;
				}
				object w = c.waitingFor;
				bool ready;
				if (w is WaitForEndOfFrame)
				{
					ready = w.GetType() == phase;
				}
				else if (phase != null)
				{
					ready = false;
				}
				else if (w is WaitForSeconds)
				{
					ready = Time.time >= c.resumeAt;
				}
				else if (w is Coroutine inner)
				{
					ready = inner.done;
				}
				else if (w is AsyncOperation op)
				{
					ready = op.isDone;
				}
				else
				{
					// Any other yielded value, null and WaitForFixedUpdate included, resumes in
					// this after-Update pass; Unity resumes WaitForFixedUpdate after the fixed
					// step.
					ready = true;
				}
				if (ready)
				{
					Advance(c);
				}
			}
		}

		// Scenes

		/// <summary>OnLevelWasLoaded reaches every active script, the loaded scene's too, once they have started.</summary>
		static void SendLevelWasLoaded()
		{
			int level = levelWasLoaded;
			levelWasLoaded = -1;
			if (level < 0)
			{
				return;
			}
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (!b.destroyed && b.holder.activeInHierarchy)
				{
					Call(b, "OnLevelWasLoaded", level, true);
				}
			}
		}

		internal static AsyncOperation QueueLoad(string name, bool additive, bool async)
		{
			AsyncOperation op = new AsyncOperation();
			loads.Add(new Load { name = name, additive = additive, operation = op, frame = Time.frameCount + (async ? 1 : 0) });
			return op;
		}

		static void RunLoads()
		{
			foreach (Load load in loads.ToArray())
			{
				if (load.frame <= Time.frameCount)
				{
					loads.Remove(load);
					DoLoad(load.name, load.additive);
					load.operation.finished = true;
				}
			}
		}

		static void DoLoad(string name, bool additive)
		{
			if (name == null || !scenes.TryGetValue(name, out Action build))
			{
				Debug.Log("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive)
			{
				foreach (GameObject go in objects.ToArray())
				{
					if (go.transform.parent == null && !go.keepOnLoad)
					{
						DestroyNow(go);
					}
				}
				pendingDestroys.RemoveAll(p => p.Key.destroyed);
				Application.loadedLevelName = name;
			}
			build();
			// The level number is the scene's place in RegisterScene order, where Unity passes the
			// scene's build-settings index.
			levelWasLoaded = sceneOrder.IndexOf(name);
		}
	}
}
