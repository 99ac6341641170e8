// Stand-in for the Unity engine: a plain scene of GameObjects and components with the engine's
// frame loop, coroutines and Invoke, so that the game's scripts run outside the engine. Nothing
// is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public static implicit operator bool(Object o)
		{
			return o != null && !o.destroyed;
		}

		// The object goes at once, whatever the delay.
		public static void Destroy(Object obj, float t = 0.0f)
		{
			obj.Destroyed();
		}

		internal virtual void Destroyed()
		{
			this.destroyed = true;
		}

		public static T[] FindObjectsOfType<T>() where T : Component
		{
			return GameObject.all.SelectMany(g => g.components).OfType<T>().ToArray();
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();

		internal List<Component> components = new List<Component>();

		public Transform transform;

		public GameObject(string name)
		{
			GameObject.all.Add(this);
			this.transform = this.AddComponent<Transform>();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			this.components.Add(component);
			if (component is Behaviour)
			{
				(component as Behaviour).enabled = true;
			}
			return component;
		}

		public T GetComponent<T>()
		{
			return this.components.OfType<T>().FirstOrDefault();
		}

		internal override void Destroyed()
		{
			GameObject.all.Remove(this);
			foreach (Component c in this.components)
			{
				c.Destroyed();
			}
			base.Destroyed();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform
		{
			get
			{
				return this.gameObject.transform;
			}
		}

		public T GetComponent<T>()
		{
			return this.gameObject.GetComponent<T>();
		}

		public void SendMessage(string methodName)
		{
			foreach (Component c in this.gameObject.components.ToArray())
			{
				c.Call(methodName);
			}
		}

		internal object Call(string methodName)
		{
			MethodInfo method = this.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return method == null ? null : method.Invoke(this, null);
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
	}

	public class Behaviour : Component
	{
		private bool isEnabled;

		public bool enabled
		{
			get
			{
				return this.isEnabled;
			}
			set
			{
				if (value != this.isEnabled)
				{
					this.isEnabled = value;
					this.Call(value ? "OnEnable" : "OnDisable");
				}
			}
		}

		internal override void Destroyed()
		{
			this.enabled = false;
			base.Destroyed();
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return new Coroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return new Coroutine(this, (IEnumerator)this.Call(methodName), methodName);
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Coroutine.running.Where(c => c.owner == this && c.name == methodName))
			{
				c.done = true;
			}
		}

		public void Invoke(string methodName, float time)
		{
			this.StartCoroutine(this.InvokeLater(methodName, time));
		}

		private IEnumerator InvokeLater(string methodName, float time)
		{
			yield return new WaitForSeconds(time);
			this.Call(methodName);
		}
	}

	public class Coroutine
	{
		internal static List<Coroutine> running = new List<Coroutine>();

		internal MonoBehaviour owner;

		internal string name;

		internal bool done;

		private IEnumerator routine;

		private int frame;

		private float wakeTime;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			this.owner = owner;
			this.routine = routine;
			this.name = name;
			Coroutine.running.Add(this);
			this.Resume();
		}

		internal void Resume()
		{
			this.done = !this.routine.MoveNext();
			this.frame = Time.frameCount;
			WaitForSeconds wait = this.routine.Current as WaitForSeconds;
			this.wakeTime = wait == null ? 0.0f : Time.time + wait.seconds;
		}

		// What the routine yielded is over: another coroutine has ended, the seconds have passed, or
		// else the frame it yielded in has.
		internal bool Ready()
		{
			Coroutine other = this.routine.Current as Coroutine;
			// A WaitForEndOfFrame resumes only on the next frame here, unlike Unity, which resumes
			// it at the end of the same frame.
			return other != null ? other.done : Time.frameCount > this.frame && Time.time >= this.wakeTime;
		}
	}

	public static class PlayerLoop
	{
		// Runs one frame of the given length as the engine does.
		public static void Run(float deltaTime)
		{
			Time.time += deltaTime;
			Time.frameCount++;
			foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled))
			{
				if (!b.started)
				{
					b.started = true;
					b.Call("Start");
				}
				b.Call("Update");
			}
			Coroutine.running.RemoveAll(c => c.done || !c.owner);
			foreach (Coroutine c in Coroutine.running.ToArray())
			{
				if (!c.done && c.owner && c.Ready())
				{
					c.Resume();
				}
			}
			Input.pressed.Clear();
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }

		public static int frameCount { get; internal set; }
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class WaitForEndOfFrame
	{
	}

	public enum KeyCode
	{
		RightShift,
		Z
	}

	public static class Input
	{
		internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>();

		private static HashSet<KeyCode> held = new HashSet<KeyCode>();

		// Holds a key down from now on.
		public static void Hold(KeyCode key)
		{
			Input.held.Add(key);
		}

		// Presses a key: it is down, and held, until the frame ends.
		public static void Press(KeyCode key)
		{
			Input.pressed.Add(key);
		}

		public static bool GetKey(KeyCode key)
		{
			return Input.held.Contains(key) || Input.pressed.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return Input.pressed.Contains(key);
		}
	}

	public static class Application
	{
		/// <summary>
		/// Here this is the program's own folder, not the player's data folder that Unity gives.
		/// </summary>
		public static string dataPath = AppContext.BaseDirectory.TrimEnd('/');
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine(message);
		}
	}

	public struct Vector3
	{
		public float x;

		public float y;

		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *(Vector3 a, float d)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}
	}

	public static class Mathf
	{
		public static int RoundToInt(float f)
		{
			return (int)Math.Round(f);
		}

		public static int FloorToInt(float f)
		{
			return (int)Math.Floor(f);
		}

		public static int Max(int a, int b)
		{
			return Math.Max(a, b);
		}

		public static float Clamp01(float value)
		{
			return Math.Clamp(value, 0.0f, 1.0f);
		}
	}

	public class ContextMenuAttribute : Attribute
	{
		public ContextMenuAttribute(string itemName)
		{
		}
	}

	public class Camera : Behaviour
	{
	}

	public class Mesh : Object
	{
		/// <summary>
		/// These fields hand out the same arrays, unlike Unity, whose vertices and triangles
		/// getters return copies.
		/// </summary>
		public Vector3[] vertices = new Vector3[0];

		public int[] triangles = new int[0];
	}

	public class Material : Object
	{
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class MeshRenderer : Component
	{
		public Material sharedMaterial;

		public bool receiveShadows;

		public bool castShadows;
	}
}
