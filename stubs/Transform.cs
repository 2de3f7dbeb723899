// Stand-in for the Unity engine: the transform hierarchy, with only the members the game's
// scripts call.
using System.Collections.Generic;
using System.Linq;
using Matrix = System.Numerics.Matrix4x4;

namespace UnityEngine
{
    public sealed class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Transform parent;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

        /// <summary>
        /// Scale, then rotation, then position, then the parent's, in System.Numerics' row-vector
        /// order.
        /// </summary>
        internal Matrix LocalToWorld => Matrix.CreateScale(localScale)
                                        * Matrix.CreateFromQuaternion(localRotation.value)
                                        * Matrix.CreateTranslation(localPosition)
                                        * (parent != null ? parent.LocalToWorld : Matrix.Identity);

        public Vector3 position
        {
            get => LocalToWorld.Translation;
            set
            {
                Matrix.Invert(parent != null ? parent.LocalToWorld : Matrix.Identity, out Matrix worldToParent);
                localPosition = System.Numerics.Vector3.Transform(value, worldToParent);
            }
        }

        public Quaternion rotation
        {
            get => parent != null ? parent.rotation * localRotation : localRotation;
            set => localRotation = parent != null ? new Quaternion(System.Numerics.Quaternion.Inverse(parent.rotation.value)) * value : value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            // Only position and rotation are kept here; Unity also changes localScale so the world
            // scale stays the same, while this stub leaves localScale as it was.
            if (worldPositionStays)
            {
                SetPositionAndRotation(worldPosition, worldRotation);
            }
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public void LookAt(Vector3 worldPosition)
        {
            rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);
        }

        /// <summary>
        /// A direct child by name.
        /// </summary>
        public Transform Find(string childName)
        {
            // A name holding a slash finds nothing here, unlike Unity, which reads it as a path
            // down the hierarchy.
            return children.FirstOrDefault(child => child.gameObject.name == childName);
        }

        /// <summary>
        /// True for the transform itself too, as in Unity.
        /// </summary>
        public bool IsChildOf(Transform ancestor)
        {
            return this == ancestor || (parent != null && parent.IsChildOf(ancestor));
        }
    }
}
