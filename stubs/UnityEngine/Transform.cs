// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform, a parent/child hierarchy
// with local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> Children = new List<Transform>();
		private Transform parentTransform;
		private Vector3 localPos = Vector3.zero;
		private Quaternion localRot = Quaternion.identity;
		private Vector3 localScl = Vector3.one;

		public bool hasChanged { get; set; }

		public override Transform transform
		{
			get { return this; }
		}

		internal void CopyFrom(Transform other)
		{
			localPos = other.localPos;
			localRot = other.localRot;
			localScl = other.localScl;
			parentTransform = other.parentTransform;
			if (parentTransform != null)
			{
				parentTransform.Children[parentTransform.Children.IndexOf(other)] = this;
			}
			Children.AddRange(other.Children);
			foreach (Transform child in Children)
			{
				child.parentTransform = this;
			}
		}

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; hasChanged = true; }
		}

		public Quaternion localRotation
		{
			get { return localRot; }
			set { localRot = Quaternion.Normalize(value); hasChanged = true; }
		}

		public Vector3 localScale
		{
			get { return localScl; }
			set { localScl = value; hasChanged = true; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRot.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get { return parentTransform == null ? this : parentTransform.root; }
		}

		public int childCount
		{
			get { return Children.Count; }
		}

		public Transform GetChild(int index)
		{
			// For a placeholder object, a child index past the end makes blank children named
			// "Child" plus their number until the index exists, where Unity throws for any index
			// past childCount.
			while (gameObject.IsPlaceholder && index >= Children.Count && index >= 0)
			{
				Engine.PlaceholderChild(this, "Child" + Children.Count);
			}
			return Children[index];
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(Children).GetEnumerator();
		}

		public void SetParent(Transform newParent)
		{
			SetParent(newParent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == parentTransform)
			{
				return;
			}
			for (Transform t = newParent; t != null; t = t.parentTransform)
			{
				if (t == this)
				{
					throw new InvalidOperationException("A transform cannot be parented to its own child.");
				}
			}
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			if (parentTransform != null)
			{
				parentTransform.Children.Remove(this);
			}
			parentTransform = newParent;
			if (newParent != null)
			{
				newParent.Children.Add(this);
			}
			if (worldPositionStays)
			{
				position = worldPos;
				rotation = worldRot;
				Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
				localScale = new Vector3(Divide(worldScale.x, ps.x), Divide(worldScale.y, ps.y), Divide(worldScale.z, ps.z));
			}
			if (wasActive != gameObject.activeInHierarchy)
			{
				Engine.HierarchyActivationChanged(gameObject, !wasActive);
			}
		}

		private static float Divide(float a, float b)
		{
			return b == 0f ? a : a / b;
		}

		internal void DetachFromParent()
		{
			if (parentTransform != null)
			{
				parentTransform.Children.Remove(this);
				parentTransform = null;
			}
		}

		public bool IsChildOf(Transform other)
		{
			for (Transform t = this; t != null; t = t.parentTransform)
			{
				if (t == other)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Finds a direct child by name, or a descendant by a path such as "a/b".</summary>
		public Transform Find(string path)
		{
			Transform current = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				Transform next = null;
				if (part == "..")
				{
					next = current.parentTransform;
				}
				else
				{
					foreach (Transform child in current.Children)
					{
						if (child.name == part)
						{
							next = child;
							break;
						}
					}
				}
				// When a part is not found under a placeholder object, a blank child with that
				// name is made and the search goes on, where Unity's Find returns null.
				if (next == null && current.gameObject.IsPlaceholder && part != "..")
				{
					next = Engine.PlaceholderChild(current, part);
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = rotation * Vector3.Scale(lossyScale, point);
			return position + p;
		}

		public Vector3 TransformPoint(float x, float y, float z)
		{
			return TransformPoint(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (point - position);
			Vector3 s = lossyScale;
			return new Vector3(Divide(local.x, s.x), Divide(local.y, s.y), Divide(local.z, s.z));
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public void Translate(Vector3 translation)
		{
			Translate(translation, Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}

		public void Translate(float x, float y, float z)
		{
			Translate(new Vector3(x, y, z), Space.Self);
		}

		public void Translate(Vector3 translation, Transform relativeTo)
		{
			position += relativeTo == null ? translation : relativeTo.TransformDirection(translation);
		}

		public void Rotate(Vector3 eulers)
		{
			Rotate(eulers, Space.Self);
		}

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self)
			{
				localRotation = localRot * q;
			}
			else
			{
				rotation = q * rotation;
			}
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
		}

		public void Rotate(Vector3 axis, float angle)
		{
			Rotate(axis, angle, Space.Self);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self)
			{
				localRotation = localRot * Quaternion.AngleAxis(angle, axis);
			}
			else
			{
				rotation = Quaternion.AngleAxis(angle, axis) * rotation;
			}
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 direction = worldPosition - position;
			if (direction.sqrMagnitude > 0f)
			{
				rotation = Quaternion.LookRotation(direction, worldUp);
			}
		}
	}

	public class RectTransform : Transform
	{

		public Vector2 sizeDelta { get; set; }
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

		public Rect rect
		{
			// Only sizeDelta and pivot make up the rect here; Unity also uses the anchors and the
			// parent's rect, so with stretched anchors Unity's size differs from sizeDelta.
			get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); }
		}

	}
}
