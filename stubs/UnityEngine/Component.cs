// Stand-in for the Unity engine (UnityEngine.Component): a part attached to a GameObject, with Unity's shortcut properties; written from the game's callers.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		// Engine bookkeeping: never copied by Instantiate (the field copy stops above Component).
		internal GameObject attachedTo;
		internal bool awoken, started;

		public GameObject gameObject { get { return attachedTo; } }
		public Transform transform { get { return attachedTo == null ? null : attachedTo.transform; } }
		public override string name { get { return attachedTo == null ? base.name : attachedTo.name; } set { if (attachedTo != null) attachedTo.name = value; else base.name = value; } }
		public string tag { get { return attachedTo.tag; } set { attachedTo.tag = value; } }

		public Renderer renderer { get { return attachedTo.renderer; } }
		public AudioSource audio { get { return attachedTo.audio; } }
		public Collider collider { get { return attachedTo.collider; } }
		public Camera camera { get { return attachedTo.camera; } }
		public ParticleEmitter particleEmitter { get { return attachedTo.particleEmitter; } }
		public GUIText guiText { get { return attachedTo.guiText; } }
		public GUITexture guiTexture { get { return attachedTo.guiTexture; } }

		public Component GetComponent(Type type) { return attachedTo.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return attachedTo.GetComponent<T>(); }
		public Component[] GetComponentsInChildren(Type type) { return attachedTo.GetComponentsInChildren(type); }

		public void SendMessage(string methodName) { attachedTo.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { attachedTo.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { attachedTo.SendMessage(methodName, value, options); }

		// Called by Instantiate after the reflection field copy; engine types may fix up instance copies here.
		internal virtual void CopyFrom(Component src) { }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (awoken && this is MonoBehaviour mb && attachedTo != null && attachedTo.activeSelf && !attachedTo.isAsset)
					Player.Invoke(mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(System.Collections.IEnumerator routine) { return Player.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			object r;
			Player.TryCall(this, methodName, value, value != null, out r);
			return r is System.Collections.IEnumerator e ? StartCoroutine(e) : null;
		}
	}
}
