// Stand-in for the Unity engine (Transform, RectTransform): Unity is not on this machine, so this
// plain version lets the project's scripts run. Not a rebuild of Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component
    {
        Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        /// <summary>Setting the parent keeps the world pose.</summary>
        public Transform parent { get => m_Parent; set => SetParent(value, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Adopt(newParent);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var p = m_Parent == null ? Vector3.one : m_Parent.lossyScale;
                localScale = new Vector3(scale.x / p.x, scale.y / p.y, scale.z / p.z);
            }
            gameObject.Refresh();
        }

        internal void Adopt(Transform newParent)
        {
            m_Parent?.children.Remove(this);
            m_Parent = newParent;
            newParent?.children.Add(this);
        }

        internal virtual void CopyPose(Transform source)
        {
            localPosition = source.localPosition;
            localRotation = source.localRotation;
            localScale = source.localScale;
        }

        public Vector3 position
        {
            get => m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition);
            set => localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent == null ? localRotation : m_Parent.rotation * localRotation;
            set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Scales multiply axis by axis without regard to rotation, whereas Unity derives
        /// lossyScale from the full world matrix, so results differ under rotated, non-uniformly
        /// scaled parents.
        /// </summary>
        public Vector3 lossyScale => m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            var turn = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self) localRotation = localRotation * turn;
            else rotation = turn * rotation;
        }

        internal Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = Quaternion.Inverse(rotation) * (point - position);
            var s = lossyScale;
            return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
        }
    }

    /// <summary>The pivot is the centre of the rect; a size change reaches the object and its children.</summary>
    public class RectTransform : Transform
    {
        Vector2 m_SizeDelta;

        /// <summary>
        /// Treated as the full rect size whatever the anchors, whereas in Unity sizeDelta is the
        /// size minus the span between the anchors.
        /// </summary>
        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set
            {
                m_SizeDelta = value;
                foreach (var go in gameObject.Tree())
                    go.Send("OnRectTransformDimensionsChange");
            }
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            float x = m_SizeDelta.x / 2, y = m_SizeDelta.y / 2;
            fourCornersArray[0] = TransformPoint(new Vector3(-x, -y));
            fourCornersArray[1] = TransformPoint(new Vector3(-x, y));
            fourCornersArray[2] = TransformPoint(new Vector3(x, y));
            fourCornersArray[3] = TransformPoint(new Vector3(x, -y));
        }

        internal override void CopyPose(Transform source)
        {
            base.CopyPose(source);
            m_SizeDelta = ((RectTransform)source).m_SizeDelta;
        }

        internal bool Contains(Vector2 point)
        {
            var c = new Vector3[4];
            GetWorldCorners(c);
            return point.x >= Mathf.Min(c[0].x, c[2].x) && point.x <= Mathf.Max(c[0].x, c[2].x)
                && point.y >= Mathf.Min(c[0].y, c[2].y) && point.y <= Mathf.Max(c[0].y, c[2].y);
        }
    }
}
