// Stand-in for UnityEngine.Transform and RectTransform (Unity is not here): the hierarchy (parent, children, sibling
// order, Find), and layout values that are held and read back (a world position is the sum of the local ones).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// This stub only adds local positions along the parent chain for a world position. Unity also
    /// applies each parent's rotation and scale.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 local = new Vector3(0f, 0f, 0f);
        Vector3 scale = new Vector3(1f, 1f, 1f);
        Vector3 euler = new Vector3(0f, 0f, 0f);

        public bool hasChanged { get; set; } = true;

        public Transform parent { get => parentTransform; set => SetParent(value); }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentTransform) || go.destroyed)
                return;
            Vector3 world = position;
            bool wasActive = go.activeInHierarchy;
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            else
                Engine.roots.Remove(go);
            parentTransform = p;
            if (p != null)
                p.children.Add(this);
            else
                Engine.roots.Add(go);
            if (worldPositionStays)
                position = world;
            if (go.activeInHierarchy != wasActive)
                Engine.ActiveChanged(go, !wasActive);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null)
                    t = t.parentTransform;
                return t;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>A direct child by name, or a path "a/b"; on a scene object the missing ones are created.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = t.children.FirstOrDefault(c => c.go.name == part);
                if (next == null)
                {
                    // On a scene object this stub creates each missing part of the path as a new
                    // child. Unity returns null when a part is missing.
                    if (!go.isSceneObject)
                        return null;
                    next = Engine.NewSceneObject(part, t).transform;
                }
                t = next;
            }
            return t;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null)
                return;
            List<Transform> list = parentTransform.children;
            list.Remove(this);
            list.Insert(System.Math.Clamp(index, 0, list.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public Vector3 localPosition
        {
            get => local;
            set { local = value; hasChanged = true; }
        }

        /// <summary>A local point of this transform in world space (no scale or rotation held here).</summary>
        public Vector3 TransformPoint(Vector3 point)
        {
            // Unity also applies this transform's rotation and scale here.
            Vector3 p = position;
            return new Vector3(p.x + point.x, p.y + point.y, p.z + point.z);
        }

        public Vector3 position
        {
            get
            {
                if (parentTransform == null)
                    return local;
                Vector3 p = parentTransform.position;
                return new Vector3(p.x + local.x, p.y + local.y, p.z + local.z);
            }
            set
            {
                Vector3 p = parentTransform != null ? parentTransform.position : new Vector3(0f, 0f, 0f);
                localPosition = new Vector3(value.x - p.x, value.y - p.y, value.z - p.z);
            }
        }

        public Vector3 localScale
        {
            get => scale;
            set { scale = value; hasChanged = true; }
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = parentTransform != null ? parentTransform.lossyScale : new Vector3(1f, 1f, 1f);
                return new Vector3(s.x * scale.x, s.y * scale.y, s.z * scale.z);
            }
        }

        /// <summary>Angles in [0, 360), held as they are set (no composition with the parent).</summary>
        public Vector3 eulerAngles
        {
            get => euler;
            set { euler = new Vector3(Angle(value.x), Angle(value.y), Angle(value.z)); hasChanged = true; }
        }

        public Quaternion rotation
        {
            get
            {
                Quaternion q = Quaternion.identity;
                q.eulerAngles = euler;
                return q;
            }
            set => eulerAngles = value.eulerAngles;
        }

        /// <summary>
        /// This is fixed whatever the rotation, unlike Unity, which turns it by the rotation.
        /// </summary>
        public Vector3 up => Vector3.up;

        /// <summary>Turns the angles by angle along the axis (the position is kept).</summary>
        public void RotateAround(Vector3 point, Vector3 axis, float angle) => Rotate(axis.x * angle, axis.y * angle, axis.z * angle);

        public void Rotate(float xAngle, float yAngle, float zAngle) => eulerAngles = new Vector3(euler.x + xAngle, euler.y + yAngle, euler.z + zAngle);

        public void Translate(Vector3 translation) => localPosition = new Vector3(local.x + translation.x, local.y + translation.y, local.z + translation.z);

        static float Angle(float a)
        {
            a %= 360f;
            return a < 0f ? a + 360f : a;
        }

        internal virtual void CopyFrom(Transform t)
        {
            local = t.local;
            scale = t.scale;
            euler = t.euler;
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 offsetMax { get; set; } = new Vector2(0f, 0f);

        /// <summary>The x and y of localPosition.</summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        public void SetSizeWithCurrentAnchors(Axis axis, float size) =>
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);

        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            if (t is RectTransform r)
            {
                sizeDelta = r.sizeDelta;
                pivot = r.pivot;
                anchorMin = r.anchorMin;
                anchorMax = r.anchorMax;
                offsetMax = r.offsetMax;
            }
        }
    }
}
