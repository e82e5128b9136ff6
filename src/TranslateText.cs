/*
 * Replaces the attached TextMeshProUGUI's text once, at Start, with GM.L._ applied to that text.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TranslateText : MonoBehaviour {

	// Use this for initialization
	public void Start () {
        Translate();
	}

    public void Translate() {
        TextMeshProUGUI c = GetComponent<TextMeshProUGUI>();
        c.text = GM.L._(c.text);
    }
}
