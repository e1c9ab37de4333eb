// Stand-in for Unity's Transform: a hierarchy of local positions, rotations and scales.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        public Transform parent { get; private set; }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Matches a direct child's name only; Unity also accepts a slash-separated path.
        /// </summary>
        public Transform Find(string n) => children.Find(c => c.name == n);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        /// <summary>
        /// World scale is not kept when worldPositionStays is true, unlike Unity, which adjusts
        /// localScale as well.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            var pos = position;
            var rot = rotation;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
        }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
        }

        public void LookAt(Transform target) => LookAt(target.position);

        public void LookAt(Vector3 target)
        {
            if (target != position)
            {
                rotation = Quaternion.LookRotation(target - position);
            }
        }

        public void Rotate(float x, float y, float z)
        {
            localRotation = localRotation * Quaternion.Euler(x, y, z);
        }
    }
}
