// Stand-in for the game engine's (UnityEngine) GameObject: components, activation, tags/layers, Find and SendMessage; no rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool activeFlag = true;
        internal SceneData sceneData;   // meaningful on roots
        internal bool isAsset, assetActive; // prefab template kept out of the scene (stand-in's own)
        string _tag = "Untagged";
        /// <summary>
        /// Any int is kept as the layer here, while Unity rejects values outside 0 to 31 and leaves
        /// the layer unchanged.
        /// </summary>
        public int layer;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.NewObject(this);
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            Engine.AttachNew(this, rect ? new RectTransform() : new Transform(), true);
            foreach (var t in components) if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }
        internal GameObject(string name, bool bare) { this.name = name; }

        public Transform transform { get { return tr; } }
        public bool activeSelf { get { return activeFlag; } }
        public bool activeInHierarchy { get { return activeFlag && (tr == null || tr.par == null || tr.par.go.activeInHierarchy); } }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get { return _tag; } set { _tag = value; } }
        public bool CompareTag(string tag) { return _tag == tag; }

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            bool was = activeInHierarchy;
            activeFlag = value;
            if (activeInHierarchy != was) Engine.ActivationChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform)) { UseRectTransform(); return tr; }
            if (componentType == typeof(Transform)) return null;
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: cannot add " + componentType.Name);
                return null;
            }
            // required components first (cycles allowed), all attached before any of them wakes
            var order = new List<Type>();
            Require(componentType, order);
            var added = new List<Component>();
            foreach (var t in order)
            {
                if (t == typeof(RectTransform)) { UseRectTransform(); continue; }
                var c = (Component)Activator.CreateInstance(t, true);
                Engine.AttachNew(this, c, false);
                added.Add(c);
            }
            foreach (var c in added) Engine.AttachDone(c);
            return added[added.Count - 1];
        }
        void Require(Type t, List<Type> order)
        {
            order.Add(t);
            int at = order.Count - 1;
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
            {
                var r = rc.m_Type0;
                if (r != null && !r.IsAbstract && !r.IsInterface && r != typeof(Transform) && GetComponent(r) == null && !order.Exists(o => r.IsAssignableFrom(o)))
                    Require(r, order);
            }
            order.RemoveAt(at);
            order.Add(t);
        }

        // Turns the plain Transform into a RectTransform (as the engine does for UI objects).
        internal void UseRectTransform()
        {
            if (tr is RectTransform) return;
            var old = tr;
            var rt = new RectTransform { lp = old.lp, lr = old.lr, ls = old.ls, par = old.par };
            if (old.par != null) old.par.kids[old.par.kids.IndexOf(old)] = rt;
            foreach (var k in old.kids) { k.par = rt; rt.kids.Add(k); }
            old.kids.Clear();
            comps.Remove(old);
            old.destroyed = true;
            tr = null;
            Engine.AttachNew(this, rt, true);
        }

        public T GetComponent<T>()
        {
            foreach (var c in comps) if (c is T t) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in comps) if (c is T t) list.Add(t);
            return list.ToArray();
        }
        // As in the engine, the *InChildren/*InParent lookups only see active objects.
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            foreach (var c in comps) if (c is T t) return t;
            foreach (var k in tr.kids)
            {
                var r = k.go.GetComponentInChildren<T>();
                if (r != null) return r;
            }
            return default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }
        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in comps) if (c is T t) list.Add(t);
            foreach (var k in tr.kids) k.go.CollectInChildren(list, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = tr; t != null; t = t.par)
            {
                if (!t.go.activeInHierarchy) continue;
                foreach (var c in t.go.comps) if (c is T r) return r;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            foreach (var g in Engine.objects)
                if (!g.destroyed && g.activeInHierarchy && g.Matches(name)) return g;
            return null;
        }
        bool Matches(string path)
        {
            if (path.IndexOf('/') < 0) return name == path;
            bool absolute = path.StartsWith("/");
            var parts = path.Trim('/').Split('/');
            var t = tr;
            for (int i = parts.Length - 1; i >= 0; i--, t = t.par)
                if (t == null || t.go.name != parts[i]) return false;
            return !absolute || t == null;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (!destroyed && activeInHierarchy)
                foreach (var c in comps.ToArray())
                    if (!c.destroyed && Engine.SendTo(c, methodName, value)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
