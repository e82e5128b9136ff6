// Stand-in for Fungus's Command (a step of a flowchart block) and the attributes its subclasses carry.
using System;
using UnityEngine;

namespace Fungus
{
    public class Command : MonoBehaviour
    {
        public Block ParentBlock { get; set; }

        public virtual void OnEnter() { }

        // Moves the block on to its next command.
        public virtual void Continue()
        {
            if (ParentBlock != null) ParentBlock.Continue(this);
        }

        public virtual Flowchart GetFlowchart() { return GetComponent<Flowchart>(); }

        public virtual string GetSummary() { return ""; }

        public virtual Color GetButtonColor() { return Color.white; }

        public virtual bool HasReference(Variable variable) { return false; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CommandInfoAttribute : Attribute
    {
        public CommandInfoAttribute(string category, string commandName, string helpText) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class VariablePropertyAttribute : Attribute
    {
        public VariablePropertyAttribute(params Type[] variableTypes) { }
    }
}
