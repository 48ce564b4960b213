// Stand-in for the Unity engine: Transform (the hierarchy and its position/rotation/scale maths) and
// RectTransform (a data holder for the UI sizes).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_pos, m_scale = Vector3.one;
		internal Quaternion m_rot = Quaternion.identity;
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform> ();

		protected internal Transform () { }

		public Vector3 localPosition { get => m_pos; set => m_pos = value; }
		public Vector3 localScale { get => m_scale; set => m_scale = value; }
		public Vector3 localEulerAngles { get => m_rot.eulerAngles; set => m_rot = Quaternion.Euler (value); }

		public Vector3 position {
			get => m_parent == null ? m_pos : m_parent.TransformPoint (m_pos);
			set => m_pos = m_parent == null ? value : m_parent.InverseTransformPoint (value);
		}

		public Quaternion rotation {
			get => m_parent == null ? m_rot : m_parent.rotation * m_rot;
			set => m_rot = m_parent == null ? value : Quaternion.Inverse (m_parent.rotation) * value;
		}

		public Vector3 lossyScale => m_parent == null ? m_scale : Vector3.Scale (m_parent.lossyScale, m_scale);

		public Vector3 TransformPoint (Vector3 p)
		{
			Vector3 local = m_pos + m_rot * Vector3.Scale (m_scale, p);
			return m_parent == null ? local : m_parent.TransformPoint (local);
		}

		public Vector3 InverseTransformPoint (Vector3 p)
		{
			Vector3 local = (m_parent == null ? p : m_parent.InverseTransformPoint (p)) - m_pos;
			local = Quaternion.Inverse (m_rot) * local;
			return new Vector3 (Div (local.x, m_scale.x), Div (local.y, m_scale.y), Div (local.z, m_scale.z));
		}

		static float Div (float a, float b) => b == 0f ? 0f : a / b;

		public void Rotate (Vector3 eulers) => m_rot = m_rot * Quaternion.Euler (eulers);
		public void Rotate (Vector3 axis, float angle) => m_rot = m_rot * Quaternion.AngleAxis (angle, axis);

		public Transform parent { get => m_parent; set => SetParent (value, true); }

		public Transform root {
			get {
				Transform t = this;
				while (t.m_parent != null)
					t = t.m_parent;
				return t;
			}
		}

		public void SetParent (Transform parent) => SetParent (parent, true);

		/// <summary>With worldPositionStays the world position, rotation and scale are kept.
		/// Moving under an inactive (or active) parent sends OnDisable (or OnEnable) as Unity does.</summary>
		public void SetParent (Transform parent, bool worldPositionStays)
		{
			if (parent == m_parent || parent == this)
				return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool was = m_go.activeInHierarchy;
			m_parent?.m_children.Remove (this);
			m_parent = parent;
			parent?.m_children.Add (this);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
				m_scale = new Vector3 (Div (scale.x, ps.x), Div (scale.y, ps.y), Div (scale.z, ps.z));
			}
			if (was != m_go.activeInHierarchy)
				Lifecycle.Propagate (m_go, !was);
		}

		public int childCount => m_children.Count;
		public Transform GetChild (int index) => m_children [index];

		public Transform FindChild (string name) => Find (name);

		/// <summary>A child by name or by path "a/b", inactive children included.</summary>
		public Transform Find (string name)
		{
			Transform t = this;
			foreach (string part in name.Split ('/')) {
				Transform next = null;
				foreach (Transform c in t.m_children)
					if (c.name == part) {
						next = c;
						break;
					}
				if (next == null)
					return null;
				t = next;
			}
			return t;
		}

		// Over a copy, so the loop body may re-parent or destroy children.
		public IEnumerator GetEnumerator () => m_children.ToArray ().GetEnumerator ();

		// Takes the place of another transform on the same object (AddComponent<RectTransform>).
		internal void TakeOver (Transform old)
		{
			m_pos = old.m_pos;
			m_rot = old.m_rot;
			m_scale = old.m_scale;
			m_parent = old.m_parent;
			m_children = old.m_children;
			foreach (Transform c in m_children)
				c.m_parent = this;
			if (m_parent != null)
				m_parent.m_children [m_parent.m_children.IndexOf (old)] = this;
		}

		internal override void ResetCopy ()
		{
			base.ResetCopy ();
			m_parent = null;
			m_children = new List<Transform> ();
		}
	}

	public sealed class RectTransform : Transform
	{
		/// <summary>
		/// These three are separate stored values in this stub, unlike Unity's RectTransform, where
		/// setting offsetMin or offsetMax also changes sizeDelta and the anchored position.
		/// </summary>
		public Vector2 sizeDelta { get; set; }
		public Vector2 offsetMin { get; set; }
		public Vector2 offsetMax { get; set; }
	}
}
