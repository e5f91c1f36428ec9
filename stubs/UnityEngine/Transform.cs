// Stand-in for UnityEngine.Transform: the hierarchy (parent, children, Find) and local/world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;

        private List<Transform> children = new List<Transform>();

        public Vector3 localPosition;

        public Quaternion localRotation = Quaternion.identity;

        public Vector3 localScale = new Vector3(1f, 1f, 1f);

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
            get { return children.Count; }
        }

        /// <summary>
        /// An index outside 0 to childCount - 1 throws the list's ArgumentOutOfRangeException here,
        /// while Unity throws a UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            List<GameObject> wasActive = SelfAndDescendants().Select(t => t.gameObject).Where(g => g.activeInHierarchy).ToList();
            LinkToParent(parent);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = parent == null ? new Vector3(1f, 1f, 1f) : parent.lossyScale;
                localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            Engine.Deactivate(wasActive);
            if (gameObject.activeInHierarchy && wasActive.Count == 0)
            {
                Engine.Activate(gameObject);
            }
        }

        internal void LinkToParent(Transform parent)
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
        }

        internal virtual void CopyLocalTo(Transform other)
        {
            other.localPosition = localPosition;
            other.localRotation = localRotation;
            other.localScale = localScale;
        }

        internal void ReplaceWith(Transform replacement)
        {
            CopyLocalTo(replacement);
            replacement.LinkToParent(parentTransform);
            LinkToParent(null);
            foreach (Transform child in children.ToList())
            {
                child.LinkToParent(replacement);
            }
            destroyed = true;
        }

        internal IEnumerable<Transform> Children()
        {
            return children;
        }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in children.ToList())
            {
                foreach (Transform t in child.SelfAndDescendants())
                {
                    yield return t;
                }
            }
        }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.gameObject.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Inverse(parentTransform.rotation) * value; }
        }

        /// <summary>
        /// Scales multiply per axis and ignore rotation. Unity's lossyScale also folds in rotated
        /// parents, so the two differ when a rotated parent has a non-uniform scale.
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                Vector3 parentScale = parentTransform == null ? new Vector3(1f, 1f, 1f) : parentTransform.lossyScale;
                return new Vector3(parentScale.x * localScale.x, parentScale.y * localScale.y, parentScale.z * localScale.z);
            }
        }

        public Vector3 forward
        {
            get { return rotation * new Vector3(0f, 0f, 1f); }
        }

        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        // Turns the forward axis toward the point, with the world's up above it (no roll).
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            double length = Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
            if (length < 1e-5)
            {
                return;
            }
            double pitch = -Math.Asin(d.y / length) * 180.0 / Math.PI;
            double yaw = Math.Atan2(d.x, d.z) * 180.0 / Math.PI;
            // Roll is always zero, which matches Unity's LookAt with the default up vector. Unity
            // also has an overload that takes another up vector, and this stub lacks it.
            rotation = Quaternion.Euler((float)pitch, (float)yaw, 0f);
        }

        /// <summary>
        /// This is private, while Unity exposes TransformPoint and InverseTransformPoint publicly.
        /// Both apply this transform's own scale, rotation and position, then each parent's in
        /// turn.
        /// </summary>
        private Vector3 TransformPoint(Vector3 point)
        {
            Vector3 scaled = new Vector3(point.x * localScale.x, point.y * localScale.y, point.z * localScale.z);
            Vector3 local = localPosition + localRotation * scaled;
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }

        private Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
            Vector3 unrotated = Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(Divide(unrotated.x, localScale.x), Divide(unrotated.y, localScale.y), Divide(unrotated.z, localScale.z));
        }

        private static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        private static float Divide(float value, float scale)
        {
            return scale == 0f ? 0f : value / scale;
        }
    }
}
