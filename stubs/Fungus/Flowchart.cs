// Stand-in for Fungus's Flowchart and Block: named blocks of commands on the flowchart's object, run one after another.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fungus
{
    public class Flowchart : MonoBehaviour
    {
        public List<Variable> Variables { get { return new List<Variable>(GetComponents<Variable>()); } }

        public bool ExecuteBlock(string blockName)
        {
            var block = GetComponents<Block>().FirstOrDefault(b => b.BlockName == blockName);
            if (block == null) {
                Debug.LogError("Block " + blockName + " not found in " + name);
                return false;
            }
            if (block.IsExecuting()) return false;
            block.Execute();
            return true;
        }

        public bool HasExecutingBlocks() { return GetComponents<Block>().Any(b => b.IsExecuting()); }

        // resetVariables sets every variable back to its type's default; commands keep no state to reset here.
        public void Reset(bool resetCommands, bool resetVariables)
        {
            if (resetVariables) foreach (var v in GetComponents<Variable>()) v.OnReset();
        }

        // Stand-in's own (for the host building dialogs in code): adds a command at the end of the named block, creating the block.
        public T AddCommand<T>(string blockName) where T : Command
        {
            var block = GetComponents<Block>().FirstOrDefault(b => b.BlockName == blockName);
            if (block == null) {
                block = gameObject.AddComponent<Block>();
                block.BlockName = blockName;
            }
            var command = gameObject.AddComponent<T>();
            block.CommandList.Add(command);
            return command;
        }

        // Stand-in's own: adds a variable with the given key.
        public T AddVariable<T>(string key) where T : Variable
        {
            var v = gameObject.AddComponent<T>();
            v.Key = key;
            return v;
        }
    }

    public class Block : MonoBehaviour
    {
        public string BlockName;
        public List<Command> CommandList = new List<Command>();

        bool executing, running, again;
        int index;

        public bool IsExecuting() { return executing; }

        internal void Execute()
        {
            executing = true;
            index = -1;
            Next();
        }

        // Only the running command moves the block on; a command that continues synchronously is followed in the same call.
        internal void Continue(Command from)
        {
            if (executing && index >= 0 && index < CommandList.Count && CommandList[index] == from) Next();
        }

        void Next()
        {
            if (running) { again = true; return; }
            running = true;
            do {
                again = false;
                index++;
                if (index >= CommandList.Count) { executing = false; break; }
                CommandList[index].ParentBlock = this;
                CommandList[index].OnEnter();
            } while (again);
            running = false;
        }
    }
}
