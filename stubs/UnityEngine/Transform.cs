// Stand-in for the engine's Transform and RectTransform: the object tree with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTf;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos = new Vector3(0, 0, 0), localScl = new Vector3(1, 1, 1);
        internal Quaternion localRot = Quaternion.identity;

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return ReferenceEquals(parentTf, null) ? localPos : parentTf.TransformPoint(localPos); }
            set { localPos = ReferenceEquals(parentTf, null) ? value : parentTf.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return ReferenceEquals(parentTf, null) ? localRot : parentTf.rotation * localRot; }
            set { localRot = ReferenceEquals(parentTf, null) ? value : Quaternion.Inverse(parentTf.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale
        {
            get { return ReferenceEquals(parentTf, null) ? localScl : Mul(parentTf.lossyScale, localScl); }
        }
        public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } }
        public Vector3 up { get { return rotation * new Vector3(0, 1, 0); } }
        public Vector3 right { get { return rotation * new Vector3(1, 0, 0); } }

        static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPos + localRot * Mul(localScl, p);
            return ReferenceEquals(parentTf, null) ? v : parentTf.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = ReferenceEquals(parentTf, null) ? p : parentTf.InverseTransformPoint(p);
            v = Quaternion.Inverse(localRot) * (v - localPos);
            return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public void Rotate(Vector3 eulers) { localRot = localRot * Quaternion.Euler(eulers); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        /// <summary>
        /// The local rotation turns the offset, and then the parent's rotation and scale apply to
        /// it, so under a scaled parent the move is scaled too. Unity moves the world position
        /// along the transform's own axes with no scale.
        /// </summary>
        public void Translate(Vector3 t) { localPos = localPos + localRot * t; }

        public Transform parent { get { return parentTf; } set { SetParent(value, true); } }
        public Transform root { get { return ReferenceEquals(parentTf, null) ? this : parentTf.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (IsNull(p)) p = null;
            Vector3 pos = position, scl = lossyScale;
            Quaternion rot = rotation;
            Attach(p, -1);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? new Vector3(1, 1, 1) : p.lossyScale;
                localScl = new Vector3(Div(scl.x, ps.x), Div(scl.y, ps.y), Div(scl.z, ps.z));
            }
            EngineHost.SyncTree(gameObject);
        }

        internal void Attach(Transform p, int index)
        {
            if (!ReferenceEquals(parentTf, null)) parentTf.children.Remove(this);
            parentTf = p;
            if (p != null)
            {
                if (index < 0 || index > p.children.Count) p.children.Add(this); else p.children.Insert(index, this);
            }
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children) if (!c.destroyed && c.gameObject.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public void SetSiblingIndex(int index)
        {
            // In this stub a root transform stays where it is and reports index 0, whereas Unity
            // orders root objects among the scene's roots.
            if (ReferenceEquals(parentTf, null)) return;
            parentTf.children.Remove(this);
            parentTf.children.Insert(System.Math.Max(0, System.Math.Min(index, parentTf.children.Count)), this);
        }
        public int GetSiblingIndex() { return ReferenceEquals(parentTf, null) ? 0 : parentTf.children.IndexOf(this); }

        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPos.x, localPos.y); }
            set { localPos = new Vector3(value.x, value.y, localPos.z); }
        }
        /// <summary>
        /// The size comes from sizeDelta alone and the anchors are ignored, unlike Unity, where
        /// stretched anchors add a share of the parent's size.
        /// </summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
    }
}
