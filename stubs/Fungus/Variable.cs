// Stand-in for Fungus's flowchart variables: components on the flowchart's object, each with a key and a value.
using UnityEngine;

namespace Fungus
{
    public abstract class Variable : MonoBehaviour
    {
        public string key;

        public string Key { get { return key; } set { key = value; } }

        internal abstract void OnReset();
    }

    public abstract class VariableBase<T> : Variable
    {
        public T value;

        public T Value { get { return value; } set { this.value = value; } }

        internal override void OnReset() { value = default(T); }
    }

    public class BooleanVariable : VariableBase<bool> { }

    public class IntegerVariable : VariableBase<int> { }
}
