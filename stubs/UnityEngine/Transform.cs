// Stand-in for Unity's Transform (UnityEngine): the hierarchy (parent, children, Find, root) and position, rotation and
// scale. World values go through the parents' rotation and scale (System.Numerics matrices), so a parent turned 180
// degrees about Y mirrors its children in x.
using System.Collections.Generic;
using N = System.Numerics;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		protected internal Transform()
		{
		}

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 position
		{
			get { return m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set
			{
				if (m_Parent is null) m_LocalRotation = value;
				else m_LocalRotation = Quaternion.FromNumerics(N.Quaternion.Inverse(m_Parent.rotation.ToNumerics())) * value;
			}
		}

		// The product of the scales down the hierarchy (as Unity's, approximate under rotated, scaled parents).
		public Vector3 lossyScale
		{
			get { return m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent is not null) t = t.m_Parent;
				return t;
			}
		}

		public int childCount { get { return m_Children.Count; } }
		public Transform GetChild(int index) { return m_Children[index]; }

		public void SetParent(Transform p) { SetParent(p, true); }

		// worldPositionStays keeps the world position, rotation and scale; otherwise the local values are kept.
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_Parent) return;
			for (Transform t = p; t is not null; t = t.m_Parent)
			{
				if (t == this)
				{
					Debug.LogError("SetParent: " + name + " cannot be its own descendant's child");
					return;
				}
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			if (m_Parent is not null) m_Parent.m_Children.Remove(this);
			m_Parent = p;
			if (p != null) p.m_Children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			EngineHost.RefreshHierarchy(m_GameObject);
		}

		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		// A direct child by name, or a path "A/B" below this transform.
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.m_Children)
				{
					if (child.m_GameObject.m_Name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public void Rotate(Vector3 eulers)
		{
			m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle));
		}

		// Moves along the object's own axes (rotation only, not scale), as Unity's Space.Self.
		public void Translate(Vector3 translation)
		{
			position = position + rotation * translation;
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			return Vector3.FromNumerics(N.Vector3.Transform(p.ToNumerics(), LocalToWorld()));
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			N.Matrix4x4 inverse;
			if (!N.Matrix4x4.Invert(LocalToWorld(), out inverse)) return p;
			return Vector3.FromNumerics(N.Vector3.Transform(p.ToNumerics(), inverse));
		}

		internal N.Matrix4x4 LocalToWorld()
		{
			N.Matrix4x4 m = N.Matrix4x4.CreateScale(m_LocalScale.ToNumerics())
				* N.Matrix4x4.CreateFromQuaternion(m_LocalRotation.ToNumerics())
				* N.Matrix4x4.CreateTranslation(m_LocalPosition.ToNumerics());
			return m_Parent is null ? m : m * m_Parent.LocalToWorld();
		}
	}
}
