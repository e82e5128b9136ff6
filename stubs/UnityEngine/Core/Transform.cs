// Stand-in for the game engine's (UnityEngine) Transform and RectTransform: position/rotation/scale and the hierarchy; no rendering or layout.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp = new Vector3(0f, 0f, 0f);
        internal Quaternion lr = new Quaternion(0f, 0f, 0f, 1f);
        internal Vector3 ls = new Vector3(1f, 1f, 1f);
        internal Transform par;
        internal readonly List<Transform> kids = new List<Transform>();

        internal Transform() { }

        static Quaternion Inv(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
        static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
        static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z)); }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 position
        {
            get { return par == null ? lp : par.TransformPoint(lp); }
            set { lp = par == null ? value : par.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return par == null ? lr : par.rotation * lr; }
            set { lr = par == null ? value : Inv(par.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// Scale is multiplied axis by axis with no account of parent rotation, unlike Unity's
        /// lossyScale, which includes the skew from rotated, scaled parents.
        /// </summary>
        public Vector3 lossyScale { get { return par == null ? ls : Mul(par.lossyScale, ls); } }

        internal Vector3 TransformPoint(Vector3 p)
        {
            var q = lp + lr * Mul(ls, p);
            return par == null ? q : par.TransformPoint(q);
        }
        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = par == null ? p : par.InverseTransformPoint(p);
            return Div(Inv(lr) * (q - lp), ls);
        }

        public void Rotate(Vector3 eulers) { lr = lr * Quaternion.Euler(eulers); }
        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }

        public Transform parent { get { return par; } set { SetParent(value, true); } }
        internal Transform root { get { return par == null ? this : par.root; } }
        public int childCount { get { return kids.Count; } }
        public Transform GetChild(int index) { return kids[index]; }
        public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform found = null;
                foreach (var k in t.kids) if (k.go.name == part) { found = k; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }

        public void DetachChildren() { foreach (var k in kids.ToArray()) k.SetParent(null, true); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == par) return;
            for (var t = p; t != null; t = t.par)
                if (t == this) { Debug.LogError("SetParent: a transform can't be its own ancestor"); return; }
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            bool was = go.activeInHierarchy;
            var oldRoot = root.go;
            if (par != null) par.kids.Remove(this);
            par = p;
            if (p != null) p.kids.Add(this);
            else { go.sceneData = oldRoot.sceneData; go.isAsset = false; }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                ls = p == null ? ws : Div(ws, p.lossyScale);
            }
            if (go.activeInHierarchy != was) Engine.ActivationChanged(go, !was);
        }
    }

    public class RectTransform : Transform
    {
        internal RectTransform() { }
        public Vector2 anchoredPosition
        {
            // Anchored position is just the local x and y here, as anchors and pivot are not
            // modelled, while in Unity it is measured from the anchor reference point.
            get { return new Vector2(lp.x, lp.y); }
            set { lp = new Vector3(value.x, value.y, lp.z); }
        }
        public Vector2 sizeDelta { get; set; }
    }
}
