// Stands in for Unity's UnityEngine.Object, GameObject, Component, MonoBehaviour and Transform:
// objects live in the scene that StandIn.Engine runs frame by frame.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }

		internal bool destroyed;

		public static implicit operator bool(Object obj)
		{
			return !ReferenceEquals(obj, null) && !obj.destroyed;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject source = original as GameObject;
			if (source == null)
			{
				throw new NotSupportedException("the stand-in instantiates GameObjects only");
			}
			GameObject clone = new GameObject(source.name + "(Clone)");
			clone.transform.position = source.transform.position;
			clone.transform.rotation = source.transform.rotation;
			clone.transform.localScale = source.transform.localScale;
			// Only the source's components are copied, not its child objects, unlike Unity, which
			// clones the whole hierarchy.
			foreach (Component component in source.components)
			{
				clone.Attach(component.Clone());
			}
			return clone as T;
		}

		public static void Destroy(Object obj)
		{
			Engine.Destroy(obj);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return Engine.Components.OfType<T>().FirstOrDefault(component => (component as Component).gameObject.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		internal GameObject owner;

		// As in the engine, a destroyed component no longer reaches its GameObject.
		public GameObject gameObject => destroyed ? throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.") : owner;

		public Transform transform => gameObject.transform;

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return gameObject.GetComponentsInChildren<T>();
		}

		internal virtual Component Clone()
		{
			return (Component)MemberwiseClone();
		}
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message) : base(message)
		{
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool started;
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();

		public Transform transform { get; }

		public bool activeSelf { get; private set; } = true;

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject(string name)
		{
			this.name = name;
			// The Transform is not put into components, so GetComponent<Transform>() gives null in
			// this stub, unlike Unity, which returns the object's Transform.
			transform = new Transform { owner = this, name = name };
			Engine.Add(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component component = (Component)Activator.CreateInstance(componentType);
			Attach(component);
			return component;
		}

		internal void Attach(Component component)
		{
			component.owner = this;
			component.name = name;
			components.Add(component);
			Engine.Add(component);
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			Collect(this, found);
			return found.ToArray();
		}

		private static void Collect<T>(GameObject gameObject, List<T> found)
		{
			if (!gameObject.activeSelf)
			{
				return;
			}
			found.AddRange(gameObject.components.OfType<T>());
			foreach (Transform child in gameObject.transform.children)
			{
				Collect(child.gameObject, found);
			}
		}

		public void SetActive(bool value)
		{
			// Sends no OnEnable or OnDisable, unlike Unity.
			activeSelf = value;
		}
	}

	public class Transform : Component
	{
		private Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		/// <summary>
		/// position is stored per object and does not follow the parent, unlike Unity, where moving
		/// a parent moves its children.
		/// </summary>
		public Vector3 position { get; set; }
		public Quaternion rotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Vector3 eulerAngles
		{
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler(value);
		}

		public Vector3 forward => rotation * new Vector3(0, 0, 1);

		public Vector3 up => rotation * new Vector3(0, 1, 0);

		public Transform parent
		{
			get => parentTransform;
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				parentTransform?.children.Add(this);
			}
		}

		public void LookAt(Transform target)
		{
			Vector3 direction = target.position - position;
			float yaw = (float)(Math.Atan2(direction.x, direction.z) * 180 / Math.PI);
			float pitch = (float)(-Math.Atan2(direction.y, Math.Sqrt(direction.x * direction.x + direction.z * direction.z)) * 180 / Math.PI);
			rotation = Quaternion.Euler(new Vector3(pitch, yaw, 0));
		}
	}
}
