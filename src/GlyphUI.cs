/*
 * Hover popup for a gesture glyph. On pointer enter it shows the shared popout 25 units below the
 * glyph's own y and fills the popout texts from GM.L._ using the title and desc keys. It then
 * forwards the event to the Button as a press. Pointer exit hides the popout and forwards a
 * release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GlyphUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
	public RectTransform popout;
	public TMPro.TextMeshProUGUI titleText;
	public TMPro.TextMeshProUGUI descText;

	[HideInInspector]
	public RectTransform tr;
	[HideInInspector]
	public Image img;
	[HideInInspector]
	public Button b;

	public GestureShape shape;
	public string title;
	public string desc;

	/// <summary>
	/// The pointer handlers use all three cached components, so each must sit on this object.
	/// </summary>
	private void Awake() {
		this.tr = this.GetComponent<RectTransform>();
		this.img = this.GetComponent<Image>();
		this.b = this.GetComponent<Button>();
	}

	private void OnEnable() {

	}

	public void OnPointerEnter(PointerEventData eventData) {
		this.popout.gameObject.SetActive(true);
		this.popout.anchoredPosition = new Vector2(this.popout.anchoredPosition.x, this.tr.anchoredPosition.y - 25);

		this.titleText.text = GM.L._(title);
		this.descText.text = GM.L._(desc);

		this.b.OnPointerDown(eventData);
	}

	public void OnPointerExit(PointerEventData eventData) {
		this.popout.gameObject.SetActive(false);

		this.b.OnPointerUp(eventData);
	}
}
