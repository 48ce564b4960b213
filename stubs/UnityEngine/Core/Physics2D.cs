// Stand-in for the Unity engine: the 2D physics, kept plain. Each fixed step a Rigidbody2D's velocity
// moves its transform; overlapping collider boxes (one at least with a body) get the trigger or
// collision messages; a solid body is pushed out of a solid collider that has no body.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }

		// The collider's box in its own transform's space.
		internal virtual Rect LocalBox => new Rect (-0.5f, -0.5f, 1f, 1f);

		/// <summary>The world box around the transformed local box.</summary>
		public Bounds bounds {
			get {
				Rect r = LocalBox;
				Transform t = transform;
				Vector3 a = t.TransformPoint (new Vector3 (r.xMin, r.yMin)), b = t.TransformPoint (new Vector3 (r.xMax, r.yMax));
				Vector3 c = t.TransformPoint (new Vector3 (r.xMin, r.yMax)), d = t.TransformPoint (new Vector3 (r.xMax, r.yMin));
				Vector3 min = new Vector3 (Math.Min (Math.Min (a.x, b.x), Math.Min (c.x, d.x)), Math.Min (Math.Min (a.y, b.y), Math.Min (c.y, d.y)), a.z);
				Vector3 max = new Vector3 (Math.Max (Math.Max (a.x, b.x), Math.Max (c.x, d.x)), Math.Max (Math.Max (a.y, b.y), Math.Max (c.y, d.y)), a.z);
				Bounds bo = new Bounds ();
				bo.SetMinMax (min, max);
				return bo;
			}
		}

		internal Rigidbody2D Body => gameObject.GetComponentInParent<Rigidbody2D> ();
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = new Vector2 (1f, 1f);
		internal override Rect LocalBox => new Rect (-size.x / 2f, -size.y / 2f, size.x, size.y);
	}

	/// <summary>Treated as a unit box.</summary>
	public sealed class PolygonCollider2D : Collider2D { }

	public sealed class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
	}

	public struct ContactPoint2D
	{
		public Vector2 normal { get; internal set; }
	}

	/// <summary>What a receiver learns about the other side of a 2D collision.</summary>
	public class Collision2D
	{
		public GameObject gameObject => collider.gameObject;
		public Collider2D collider { get; internal set; }
		public ContactPoint2D[] contacts { get; internal set; }
		public Vector2 relativeVelocity { get; internal set; }
	}

	internal static class Physics2DSim
	{
		const float Skin = 1e-3f;
		// Touching pairs of the last step, with whether the touch was a trigger one.
		static Dictionary<(Collider2D, Collider2D), bool> touching = new Dictionary<(Collider2D, Collider2D), bool> ();

		internal static void Clear () => touching.Clear ();

		struct Item
		{
			public Collider2D col;
			public Rigidbody2D body;
			public Bounds box;
		}

		internal static void Step (float dt)
		{
			foreach (Rigidbody2D rb in Lifecycle.bodies2D.ToArray ())
				if (!rb.destroyed && rb.gameObject.activeInHierarchy)
					rb.transform.position += (Vector3)(rb.velocity * dt);

			List<Item> items = new List<Item> ();
			foreach (Collider2D c in Lifecycle.colliders2D)
				if (!c.destroyed && c.enabled && c.gameObject.activeInHierarchy)
					items.Add (new Item { col = c, body = c.Body, box = c.bounds });

			var now = new Dictionary<(Collider2D, Collider2D), bool> ();
			var events = new List<(Item a, Item b, bool trigger, Vector2 normal, Vector2 rel)> ();
			for (int i = 0; i < items.Count; i++)
				for (int j = i + 1; j < items.Count; j++) {
					Item a = items [i], b = items [j];
					if (a.body == null && b.body == null || a.body == b.body)
						continue;
					if (b.body != null && a.body == null)
						(a, b) = (b, a);
					bool trigger = a.col.isTrigger || b.col.isTrigger, push = b.body == null && !trigger;
					// A body pushed earlier in this step has moved: its box is taken afresh.
					Bounds ba = push ? a.col.bounds : a.box;
					if (!Overlap (ba, b.box))
						continue;
					Vector2 va = a.body != null ? a.body.velocity : Vector2.zero, vb = b.body != null ? b.body.velocity : Vector2.zero;
					Vector2 normal = Separate (a, ba, b.box, push);
					now [(a.col, b.col)] = trigger;
					events.Add ((a, b, trigger, normal, va - vb));
				}

			foreach (var e in events) {
				bool had = touching.TryGetValue ((e.a.col, e.b.col), out bool wasTrigger);
				if (had && wasTrigger != e.trigger)
					Send (e.a, e.b, wasTrigger, "Exit", e.normal, e.rel);
				Send (e.a, e.b, e.trigger, had && wasTrigger == e.trigger ? "Stay" : "Enter", e.normal, e.rel);
			}
			foreach (var pair in touching)
				if (!now.ContainsKey (pair.Key)) {
					Item a = new Item { col = pair.Key.Item1, body = pair.Key.Item1.Body };
					Item b = new Item { col = pair.Key.Item2, body = pair.Key.Item2.Body };
					Send (a, b, pair.Value, "Exit", Vector2.zero, Vector2.zero);
				}
			touching = now;
		}

		static bool Overlap (Bounds a, Bounds b)
		{
			return a.min.x <= b.max.x + Skin && b.min.x <= a.max.x + Skin && a.min.y <= b.max.y + Skin && b.min.y <= a.max.y + Skin;
		}

		// The contact normal (pointing from b to a) along the axis of least overlap; a solid body
		// is moved out of a solid static collider and loses its speed into it.
		static Vector2 Separate (Item a, Bounds ba, Bounds bb, bool push)
		{
			float px = Math.Min (ba.max.x - bb.min.x, bb.max.x - ba.min.x);
			float py = Math.Min (ba.max.y - bb.min.y, bb.max.y - ba.min.y);
			Vector2 n = py <= px
				? new Vector2 (0f, ba.center.y >= bb.center.y ? 1f : -1f)
				: new Vector2 (ba.center.x >= bb.center.x ? 1f : -1f, 0f);
			float depth = Math.Min (px, py);
			if (push && depth > Skin) {
				a.body.transform.position += (Vector3)(n * depth);
				Vector2 v = a.body.velocity;
				if (n.y != 0f && v.y * n.y < 0f) v.y = 0f;
				if (n.x != 0f && v.x * n.x < 0f) v.x = 0f;
				a.body.velocity = v;
			}
			return n;
		}

		// Both sides hear of it: the collider's object, and the body's object when that differs.
		static void Send (Item a, Item b, bool trigger, string phase, Vector2 normal, Vector2 rel)
		{
			if (trigger) {
				Tell (a, "OnTrigger" + phase + "2D", b.col);
				Tell (b, "OnTrigger" + phase + "2D", a.col);
			} else {
				Tell (a, "OnCollision" + phase + "2D", Hit (b, normal, rel));
				Tell (b, "OnCollision" + phase + "2D", Hit (a, -normal, -rel));
			}
		}

		static Collision2D Hit (Item other, Vector2 normal, Vector2 rel)
		{
			return new Collision2D { collider = other.col, contacts = new[] { new ContactPoint2D { normal = normal } }, relativeVelocity = rel };
		}

		static void Tell (Item to, string message, object arg)
		{
			if (to.col.destroyed || to.col.gameObject.destroyed || !to.col.gameObject.activeInHierarchy)
				return;
			foreach (Component c in to.col.gameObject.comps.ToArray ())
				Lifecycle.Call (c, message, arg, true);
			if (to.body != null && to.body.gameObject != to.col.gameObject)
				foreach (Component c in to.body.gameObject.comps.ToArray ())
					Lifecycle.Call (c, message, arg, true);
		}
	}
}
