// Stand-in for MonsterLove's StateMachine<T>: calls <State>_Enter/_Update/_FixedUpdate/_LateUpdate/_Exit on the component by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace MonsterLove.StateMachine
{
    interface IStateMachineTick { void Tick(int which); }

    // A coroutine Exit keeps the old state (without updates) until it ends, then the latest requested state is entered;
    // while a coroutine Enter runs, the new state gets no updates; changing to the current state does nothing, as in MonsterLove.
    public class StateMachine<T> : IStateMachineTick where T : struct, Enum
    {
        const int ENTER = 0, EXIT = 1, UPDATE = 2;
        static readonly string[] suffixes = { "_Enter", "_Exit", "_Update", "_FixedUpdate", "_LateUpdate" };
        static readonly Dictionary<Type, Dictionary<T, MethodInfo[]>> cache = new Dictionary<Type, Dictionary<T, MethodInfo[]>>();

        readonly MonoBehaviour component;
        readonly Dictionary<T, Delegate[]> methods = new Dictionary<T, Delegate[]>();
        T state, pending;
        bool hasState, exiting, entering;
        Coroutine enterRoutine;
        int version;

        public T State { get { return state; } }

        StateMachine(MonoBehaviour component)
        {
            this.component = component;
            var type = component.GetType();
            if (!cache.TryGetValue(type, out var found)) cache[type] = found = Find(type);
            foreach (var kv in found) {
                var d = new Delegate[suffixes.Length];
                for (int i = 0; i < d.Length; i++) {
                    var mi = kv.Value[i];
                    if (mi != null) d[i] = Delegate.CreateDelegate(mi.ReturnType == typeof(IEnumerator) ? typeof(Func<IEnumerator>) : typeof(Action), component, mi);
                }
                methods[kv.Key] = d;
            }
        }

        public static StateMachine<T> Initialize(MonoBehaviour component)
        {
            var machine = new StateMachine<T>(component);
            // Each call adds a new runner that drives only this machine. MonsterLove's Initialize
            // instead reuses a StateMachineRunner already on the object and has it drive every
            // machine initialized there.
            component.gameObject.AddComponent<StateMachineRunner>().machine = machine;
            return machine;
        }

        public void ChangeState(T newState)
        {
            if (hasState && state.Equals(newState)) return;
            if (exiting) { pending = newState; return; }
            version++;
            if (entering) {
                if (enterRoutine != null) component.StopCoroutine(enterRoutine);
                entering = false; enterRoutine = null;
            }
            if (hasState) {
                var it = Call(methods[state][EXIT]);
                if (it != null && it.MoveNext()) {
                    exiting = true; pending = newState;
                    component.StartCoroutine(FinishExit(it));
                    return;
                }
            }
            Enter(newState);
        }

        void Enter(T newState)
        {
            state = newState; hasState = true;
            int v = ++version;
            entering = true; enterRoutine = null;
            var it = Call(methods[newState][ENTER]);
            bool running = it != null && it.MoveNext();
            if (v != version) return; // the Enter itself changed the state
            if (running) enterRoutine = component.StartCoroutine(FinishEnter(it, v));
            else entering = false;
        }

        IEnumerator FinishExit(IEnumerator it)
        {
            yield return it.Current;
            while (it.MoveNext()) yield return it.Current;
            exiting = false;
            Enter(pending);
        }

        IEnumerator FinishEnter(IEnumerator it, int v)
        {
            yield return it.Current;
            while (it.MoveNext()) yield return it.Current;
            if (v == version) { entering = false; enterRoutine = null; }
        }

        void IStateMachineTick.Tick(int which)
        {
            if (!hasState || exiting || entering || !component.enabled) return;
            ((Action)methods[state][which])?.Invoke();
        }

        static IEnumerator Call(Delegate d)
        {
            if (d is Func<IEnumerator> f) return f();
            ((Action)d)?.Invoke();
            return null;
        }

        static Dictionary<T, MethodInfo[]> Find(Type type)
        {
            var result = new Dictionary<T, MethodInfo[]>();
            foreach (T s in Enum.GetValues(typeof(T))) {
                var m = new MethodInfo[suffixes.Length];
                for (int i = 0; i < m.Length; i++) {
                    m[i] = Lookup(type, s + suffixes[i]);
                    if (m[i] != null && m[i].ReturnType != typeof(void) && (i >= UPDATE || m[i].ReturnType != typeof(IEnumerator))) m[i] = null;
                }
                result[s] = m;
            }
            return result;
        }

        // The most derived declaration wins; public or not.
        static MethodInfo Lookup(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                var mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (mi != null) return mi;
            }
            return null;
        }
    }

    // Added by Initialize: calls the current state's _Update, _FixedUpdate and _LateUpdate each frame.
    public class StateMachineRunner : MonoBehaviour
    {
        internal IStateMachineTick machine;
        void Update() { machine?.Tick(2); } // 2, 3, 4: the index of _Update, _FixedUpdate, _LateUpdate
        void FixedUpdate() { machine?.Tick(3); }
        void LateUpdate() { machine?.Tick(4); }
    }
}
