// Stand-in for Unity's Transform and RectTransform: a parent chain with position and rotation
// (no scale); a RectTransform's anchoredPosition is its local x and y.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [SerializeField] private Vector3 _localPosition;
        [SerializeField] private Quaternion _localRotation = Quaternion.identity;

        private Transform _parent;

        internal readonly List<Transform> Children = new List<Transform>();

        public Transform parent => _parent;
        public Transform root => _parent is null ? this : _parent.root;

        public Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = value;
        }

        public Vector3 position
        {
            get => _parent is null ? _localPosition : _parent.position + _parent.rotation * _localPosition;
            set => _localPosition = _parent is null
                ? value
                : Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
        }

        public Quaternion rotation
        {
            get => _parent is null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        public void Rotate(Vector3 eulers) => _localRotation = _localRotation * Quaternion.Euler(eulers);

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;

            _parent?.Children.Remove(this);
            _parent = newParent;
            newParent?.Children.Add(this);

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// The anchors are stored, but nothing in this stub reads them, while in Unity they set the
        /// point that anchoredPosition is measured from.
        /// </summary>
        [field: SerializeField] public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        [field: SerializeField] public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }
}
