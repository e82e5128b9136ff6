using UnityEngine;
using TMPro;

/// <summary>
/// Gives the texts on this object and below it the current language's font, if it has one.
/// </summary>
public class LocalizeTextFont : MonoBehaviour {

	public void Start() {
		Localize(this, GM.L.localizedFont, true);
	}

	/// <summary>
	/// A null font keeps the texts' own fonts; includeInactive also covers hidden texts.
	/// </summary>
	public static void Localize(Component target, TMP_FontAsset font, bool includeInactive) {
		if (font == null) {
			return;
		}
		TextMeshProUGUI[] texts = target.GetComponentsInChildren<TextMeshProUGUI>(includeInactive);
		foreach (TextMeshProUGUI text in texts) {
			text.font = font;
		}
	}
}
