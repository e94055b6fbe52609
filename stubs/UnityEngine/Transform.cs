// Stand-in for Unity's Transform and RectTransform: a hierarchy of local position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] private Transform parentTransform;
        [NonSerialized] internal List<Transform> Children = new List<Transform>();
        public Vector3 localPosition;
        private Quaternion localRot = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Quaternion localRotation { get { return localRot; } set { localRot = Quaternion.Normalize(value); } }

        public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
        public int childCount { get { return Children.Count; } }
        public Transform GetChild(int index) { return Children[index]; }

        public IEnumerator GetEnumerator() { return new List<Transform>(Children).GetEnumerator(); }

        public Vector3 position
        {
            get { return parentTransform != null ? parentTransform.TransformPoint(localPosition) : localPosition; }
            set { localPosition = parentTransform != null ? parentTransform.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return parentTransform != null ? parentTransform.rotation * localRot : localRot; }
            set { localRotation = parentTransform != null ? Quaternion.Inverse(parentTransform.rotation) * Quaternion.Normalize(value) : value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale
        {
            get { return parentTransform != null ? Vector3.Scale(parentTransform.lossyScale, localScale) : localScale; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x != 0 ? local.x / s.x : 0, s.y != 0 ? local.y / s.y : 0, s.z != 0 ? local.z / s.z : 0);
        }

        /// <summary>Turns about its own axes.</summary>
        public void Rotate(Vector3 eulers) { localRotation = localRot * Quaternion.Euler(eulers); }


        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (parentTransform != null) parentTransform.Children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.Children.Add(this);
            Engine.Version++;
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = newParent != null ? newParent.lossyScale : Vector3.one;
                localScale = new Vector3(ps.x != 0 ? scale.x / ps.x : scale.x, ps.y != 0 ? scale.y / ps.y : scale.y, ps.z != 0 ? scale.z / ps.z : scale.z);
            }
        }

        public void SetAsLastSibling()
        {
            if (parentTransform != null)
            {
                parentTransform.Children.Remove(this);
                parentTransform.Children.Add(this);
            }
            else Engine.MoveToEnd(gameObject);
        }

        public bool IsChildOf(Transform other)
        {
            for (Transform t = this; t != null; t = t.parent) if (t == other) return true;
            return false;
        }

        /// <summary>
        /// This stub matches only direct children by their exact name. Unity's Transform.Find also
        /// accepts a path of names separated by slashes.
        /// </summary>
        public Transform Find(string n)
        {
            foreach (Transform c in Children) if (c.name == n) return c;
            return null;
        }

        internal override void OnRemoved()
        {
            if (parentTransform != null) parentTransform.Children.Remove(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);

        /// <summary>
        /// This stub reads and writes localPosition directly. In Unity the anchored position is
        /// measured from the anchor reference point, so the two values agree only for some anchor
        /// settings.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>
        /// This stub always centres the rect on the pivot and takes its size from sizeDelta. Unity
        /// derives the rect from the anchors and the pivot as well, and its size equals sizeDelta
        /// only when the anchors meet at one point.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }
}
