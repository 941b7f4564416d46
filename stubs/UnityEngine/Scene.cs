// Stand-in for the Unity engine, a host that can't be had here: scene objects, components and the frame loop (Player.Run).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>
		/// Casts to GameObject, so any other Object throws here, unlike Unity. Components are
		/// copied with MemberwiseClone, so their reference fields are shared.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			GameObject source = (GameObject)original;
			GameObject copy = new GameObject(source.name + "(Clone)");
			foreach (Component component in source.components.Skip(1))
			{
				copy.Attach((Component)component.MemberwiseClone());
			}
			foreach (Transform child in source.transform.children)
			{
				Object childCopy = Instantiate(child.gameObject);
				childCopy.name = child.gameObject.name;
				((GameObject)childCopy).transform.SetParent(copy.transform, false);
			}
			return copy;
		}

		/// <summary>
		/// Removes the object at once, unlike Unity, which destroys it after the current frame's
		/// update.
		/// </summary>
		public static void Destroy(Object obj)
		{
			GameObject go = (GameObject)obj;
			go.transform.SetParent(null, false);
			go.Remove();
		}

		public static void DestroyImmediate(Object obj)
		{
			Destroy(obj);
		}

		/// <summary>
		/// Does nothing here; in Unity it keeps the object through scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		public Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<RectTransform>();
			all.Add(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return Attach((Component)Activator.CreateInstance(componentType));
		}

		internal Component Attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			return components.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// A method that no behaviour has is skipped silently, unlike Unity's default, which logs
		/// an error when nothing receives the message.
		/// </summary>
		public void SendMessage(string methodName, object value)
		{
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
			{
				behaviour.Call(methodName, value);
			}
		}

		public static GameObject Find(string name)
		{
			return all.FirstOrDefault(go => go.name == name);
		}

		internal void Remove()
		{
			all.Remove(this);
			foreach (Transform child in transform.children)
			{
				child.gameObject.Remove();
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();
		public Transform parent;

		public Transform Find(string childName)
		{
			return children.FirstOrDefault(child => child.gameObject.name == childName);
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (parent != null)
			{
				parent.children.Remove(this);
			}
			parent = newParent;
			if (parent != null)
			{
				parent.children.Add(this);
			}
		}

		public void SetAsFirstSibling()
		{
			parent.children.Remove(this);
			parent.children.Insert(0, this);
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}

	public class Camera : Component
	{
		public static Camera main
		{
			get { return GameObject.all.Select(go => go.GetComponent<Camera>()).FirstOrDefault(camera => camera != null); }
		}
	}

	public class MonoBehaviour : Component
	{
		private bool _isStarted;
		private List<Coroutine> _coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine(routine);
			_coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		internal void Call(string methodName, params object[] args)
		{
			MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null)
			{
				method.Invoke(this, args);
			}
		}

		internal void Frame()
		{
			// Awake runs here on the first frame together with Start, unlike Unity, which calls
			// Awake when the component is added.
			if (!_isStarted)
			{
				_isStarted = true;
				Call("Awake");
				Call("Start");
			}
			Call("Update");
			foreach (Coroutine coroutine in _coroutines.ToArray())
			{
				if (GameObject.all.Contains(gameObject))
				{
					coroutine.Step();
				}
			}
			_coroutines.RemoveAll(coroutine => coroutine.isDone);
		}
	}

	public sealed class Coroutine
	{
		private Stack<IEnumerator> _routines = new Stack<IEnumerator>();
		private object _waitFor;
		internal bool isDone;

		internal Coroutine(IEnumerator routine)
		{
			_routines.Push(routine);
		}

		// 一直执行到下一次需要等待的 yield
		internal void Step()
		{
			while (_routines.Count > 0)
			{
				Coroutine coroutine = _waitFor as Coroutine;
				AsyncOperation operation = _waitFor as AsyncOperation;
				if ((coroutine != null && !coroutine.isDone) || (operation != null && !operation.isDone))
				{
					return;
				}
				IEnumerator routine = _routines.Peek();
				if (!routine.MoveNext())
				{
					_routines.Pop();
					continue;
				}
				_waitFor = routine.Current;
				if (_waitFor is IEnumerator)
				{
					_routines.Push((IEnumerator)_waitFor);
				}
				else if (!(_waitFor is Coroutine) && !(_waitFor is AsyncOperation))
				{
					return;
				}
			}
			isDone = true;
		}
	}

	public static class Player
	{
		// 逐帧运行，直到 Application.Quit() 或 until() 为真
		public static void Run(Func<bool> until = null)
		{
			Application.isQuitting = false;
			while (!Application.isQuitting && (until == null || !until()))
			{
				Stopwatch frameWatch = Stopwatch.StartNew();
				foreach (MonoBehaviour behaviour in GameObject.all.ToArray().SelectMany(go => go.components.OfType<MonoBehaviour>().ToArray()))
				{
					if (GameObject.all.Contains(behaviour.gameObject))
					{
						behaviour.Frame();
					}
				}
				if (Application.targetFrameRate > 0)
				{
					Thread.Sleep(Math.Max(0, 1000 / Application.targetFrameRate - (int)frameWatch.ElapsedMilliseconds));
				}
			}
		}
	}
}
