// The host's scene files: each scene of the game built in code, as the Unity editor's scenes and
// prefabs would hold it. Objects are built under inactive roots and woken together at the end,
// as a scene load wakes its objects after every field is set.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	public const string DISTRICT = "game_garfield_district_";

	static List<GameObject> roots = new List<GameObject> ();
	static Transform prefabs;

	public static void Register ()
	{
		EngineHost.RegisterScene (0, "boot", () => Build (BuildBoot));
		EngineHost.RegisterScene (1, "menu", () => Build (BuildMenu));
		EngineHost.RegisterScene (2, "loading", () => Build (BuildLoading));
		for (int d = 1; d <= 5; d++) {
			int district = d;
			EngineHost.RegisterScene (2 + d, DISTRICT + d, () => Build (() => BuildDistrict (district)));
		}
	}

	static void Build (Action build)
	{
		roots.Clear ();
		prefabs = null;
		build ();
		foreach (GameObject root in roots)
			root.SetActive (true);
	}

	/// <summary>A scene root, woken when the whole scene is built.</summary>
	public static GameObject Root (string name)
	{
		GameObject go = new GameObject (name);
		go.SetActive (false);
		roots.Add (go);
		return go;
	}

	/// <summary>A prefab: kept under an inactive holder, so only its copies run.</summary>
	public static GameObject Prefab (string name)
	{
		if (prefabs == null) {
			GameObject holder = new GameObject ("prefabs");
			holder.SetActive (false);
			prefabs = holder.transform;
		}
		return Obj (name, prefabs);
	}

	public static GameObject Obj (string name, Transform parent, bool active = true)
	{
		GameObject go = new GameObject (name);
		go.transform.SetParent (parent, false);
		go.SetActive (active);
		return go;
	}

	public static T Obj<T> (string name, Transform parent, bool active = true) where T : Component
	{
		return Obj (name, parent, active).AddComponent<T> ();
	}

	public static TextMesh Text (string name, Transform parent, string text = "")
	{
		TextMesh t = Obj<TextMesh> (name, parent);
		t.text = text;
		return t;
	}

	/// <summary>A MenuButton with a collider that `tap` can hit; it sends function to target.</summary>
	public static MenuButton Button (string name, Transform parent, GameObject target, string function, string parameter = "")
	{
		GameObject go = Obj (name, parent);
		go.AddComponent<BoxCollider> ();
		MenuButton b = go.AddComponent<MenuButton> ();
		b.targetObject = target;
		b.targetFunction = function;
		b.targetParameter = parameter;
		return b;
	}
}
