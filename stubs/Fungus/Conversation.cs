// Stand-in for Fungus's Character, Conversation command and ConversationManager: lines are written to the log, one at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fungus
{
    public class Character : MonoBehaviour
    {
        public static List<Character> ActiveCharacters = new List<Character>();

        void OnEnable() { if (!ActiveCharacters.Contains(this)) ActiveCharacters.Add(this); }

        void OnDisable() { ActiveCharacters.Remove(this); }
    }

    public class Conversation : Command
    {
        public string conversationText;

        // The setter is the stand-in's own (for the host).
        public string ConversationText { get { return conversationText; } set { conversationText = value; } }

        public override void OnEnter() { StartCoroutine(Run()); }

        IEnumerator Run()
        {
            yield return StartCoroutine(new ConversationManager().DoConversation(conversationText));
            Continue();
        }
    }

    public class ConversationManager
    {
        const float LineSeconds = 1f;

        // Lines read "Speaker [portrait position ...]: words"; a line without a colon is said by the previous speaker.
        // Each line is logged as "Speaker: words" and holds for LineSeconds of game time.
        public IEnumerator DoConversation(string conv)
        {
            string speaker = "";
            foreach (var raw in (conv ?? "").Split('\n')) {
                var line = raw.Trim();
                if (line.Length == 0) continue;
                int colon = line.IndexOf(':');
                if (colon >= 0) {
                    var head = line.Substring(0, colon).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    speaker = head.Length > 0 ? head[0] : "";
                    line = line.Substring(colon + 1).Trim();
                }
                Debug.Log(speaker + ": " + line);
                yield return new WaitForSeconds(LineSeconds);
            }
        }
    }
}
