// Stand-in for the Unity engine's serializer defaults: what a script's inspector fields hold after Unity loads a scene or prefab; written from the game's callers.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	internal static class SerializedDefaults
	{
		// Null serialized arrays become empty, null strings "", null List<T> empty lists (public or [SerializeField] fields, not [NonSerialized]).
		public static void Apply(Component c)
		{
			if (ReferenceEquals(c, null)) return;
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!f.IsPublic && !Array.Exists(f.GetCustomAttributes(false), a => a.GetType().Name == "SerializeField")) continue;
					if (f.GetValue(c) != null) continue;
					Type ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(c, "");
					else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)) f.SetValue(c, (IList)Activator.CreateInstance(ft));
				}
		}
	}
}
