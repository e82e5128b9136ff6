// Stand-in for the game engine's (UnityEngine) Object and ScriptableObject: names, "destroyed compares equal to null", Destroy/Instantiate/Find entry points.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool destroyed;
        int id;
        static int lastId;

        public string name
        {
            get { return this is Component c && c.go != null ? c.go.name : _name; }
            set { if (this is Component c && c.go != null) c.go.name = value; else _name = value; }
        }

        public int GetInstanceID() { if (id == 0) id = ++lastId; return id; }

        internal static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool da = Dead(a), db = Dead(b);
            return da && db;
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Dead(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj, float t = 0f) { Engine.QueueDestroy(obj, t); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            // A child target moves its whole root to the persistent scene here, unlike Unity,
            // which only accepts root GameObjects.
            if (!Dead(g)) g.transform.root.gameObject.sceneData = Engine.ddolScene;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, false, false, default, default); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object { return (T)Engine.Clone(original, parent, true, true, position, rotation); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays = false) where T : Object { return (T)Engine.Clone(original, parent, worldPositionStays, false, default, default); }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var c in Engine.comps) if (c is T t && !c.destroyed && c.go.activeInHierarchy) return t;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new System.Collections.Generic.List<T>();
            foreach (var c in Engine.comps) if (c is T t && !c.destroyed && c.go.activeInHierarchy) list.Add(t);
            return list.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        /// <summary>
        /// Only the constructor runs in this stub; Unity also calls the new instance's Awake and
        /// OnEnable.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }
}
