/*
 * Test scene that plays every dialog flowchart found under Resources/Dialogs, one conversation at
 * a time. Test and page prefabs are skipped. BackToTitle leaves for the title scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fungus;

public class DialogTestUI : MonoBehaviour
{
    private bool quitting;

    public void Start()
    {
        var prefabList = Resources.LoadAll<Flowchart>("Dialogs");
        StartCoroutine(ShowAll(prefabList));
    }

    IEnumerator ShowAll(Flowchart[] flowchartPrefabs)
    {
        var conversationManager = new ConversationManager();
        foreach (var flowchartPrefab in flowchartPrefabs)
        {
            // Skips TestDialog, names ending in _Page and names starting with DEBUG.
            if (flowchartPrefab.name == "TestDialog" || flowchartPrefab.name.EndsWith("_Page") || flowchartPrefab.name.StartsWith("DEBUG"))
                continue;
            var flowchart = Instantiate(flowchartPrefab);
            Debug.Log(flowchart.name);
            foreach (var con in flowchart.GetComponentsInChildren<Conversation>())
            {
                // Waits for each conversation to finish before starting the next one.
                yield return StartCoroutine(conversationManager.DoConversation(con.ConversationText));
            }
        }
    }

    public void BackToTitle()
    {
        if (quitting)
            return;
        // The flag makes repeated clicks load the title scene only once.
        quitting = true;
        ZoneManager.LoadScene("Title");
    }
}
