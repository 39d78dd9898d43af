// Helpers that build scene objects the way an authored scene would hold them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Build
{
	const BindingFlags Fields = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

	// A new object, child of parent when given.
	public static GameObject Go (string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	// A new child object holding a new component.
	public static T Child<T> (GameObject parent, string name) where T : Component
	{
		return Go(name, parent).AddComponent<T>();
	}

	// A button: a click sends callback (with value) to the object named target, as GUIButton does.
	// Its "label" child shows text (the callback's name when none is given).
	public static GUIButton Button (GameObject parent, string name, string target, string callback, int value = 0, string text = null)
	{
		GUIButton b = Child<GUIButton>(parent, name);
		b.target = target;
		b.callback = callback;
		b.value = value;
		Child<UILabel>(b.gameObject, "label").text = text ?? callback;
		return b;
	}

	// A button that opens (activates) a panel, as NGUI's UIButtonActivate does.
	public static GameObject Opener (GameObject parent, string name, GameObject panel)
	{
		GameObject go = Child<UIButtonActivate>(parent, name).gameObject;
		go.GetComponent<UIButtonActivate>().target = panel;
		Child<UILabel>(go, "label").text = panel.name;
		return go;
	}

	// A panel under the screen helper: a UIPanel and the screen's component, inactive until opened.
	public static T Panel<T> (GameObject ui, string name, bool active = false) where T : Component
	{
		GameObject go = Go(name, ui);
		go.AddComponent<UIPanel>();
		T c = typeof(T) == typeof(UIPanel) ? go.GetComponent<T>() : go.AddComponent<T>();
		if (!active) go.SetActive(false);
		return c;
	}

	// Gives each empty widget, object or transform field of the component a child named after the
	// field (a field whose name ends in "Prefab", or is skipped, is left to the builder), and each
	// empty list field an empty list.
	public static T Fill<T> (T c, params string[] skip) where T : Component
	{
		Lists(c);
		foreach (FieldInfo f in c.GetType().GetFields(Fields)) {
			if (f.IsStatic || f.Name.EndsWith("Prefab") || f.Name.Contains("<") || Array.IndexOf(skip, f.Name) >= 0) continue;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
			object v = f.GetValue(c);
			if (v is UnityEngine.Object && (UnityEngine.Object)v != null) continue;
			Type t = f.FieldType;
			if (t == typeof(GameObject)) f.SetValue(c, Go(f.Name, c.gameObject));
			else if (t == typeof(Transform)) f.SetValue(c, Go(f.Name, c.gameObject).transform);
			else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && (t.Assembly == typeof(UILabel).Assembly || t == typeof(GUIButton)))
				f.SetValue(c, Go(f.Name, c.gameObject).AddComponent(t));
		}
		return c;
	}

	// Empty lists for the null list fields (public or serialized) of a component or a data object.
	public static T Lists<T> (T o)
	{
		for (Type t = o.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
				if (!f.IsStatic && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) && f.GetValue(o) == null)
					f.SetValue(o, Activator.CreateInstance(f.FieldType));
		return o;
	}

	// Sets a field or property by name, private ones too (serialized fields of the game's classes).
	public static void Set (object o, string member, object value)
	{
		for (Type t = o.GetType(); t != null; t = t.BaseType) {
			FieldInfo f = t.GetField(member, Fields | BindingFlags.DeclaredOnly);
			if (f != null) { f.SetValue(o, value); return; }
			PropertyInfo p = t.GetProperty(member, Fields | BindingFlags.DeclaredOnly);
			if (p != null && p.CanWrite) { p.SetValue(o, value); return; }
		}
		throw new MissingMemberException(o.GetType().Name, member);
	}

	public static List<T> List<T> (params T[] items)
	{
		return new List<T>(items);
	}

	// n children named prefix0..prefix(n-1), each with a T.
	public static List<T> Many<T> (GameObject parent, string prefix, int n) where T : Component
	{
		List<T> list = new List<T>();
		for (int i = 0; i < n; i++) list.Add(Child<T>(parent, prefix + i));
		return list;
	}
}
