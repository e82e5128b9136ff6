/*
 * Builds a credits list from numbered text keys and scrolls it on its own while the mouse button
 * is not held. It returns to the Title scene when Escape is pressed, or once the list has stayed
 * past its end threshold for a second of scrolling. The quitting flag makes sure that scene load
 * is requested only once.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CreditsUI : MonoBehaviour {
	private const int NUM_LINES = 94;

	public RectTransform creditsContainer;
	public TextMeshProUGUI textPrefab;
	public Color boldColor;

	private bool quitting;

	private float reachedBottomTimer = 0f;
	private float lastInputTimer = 0.5f;

	public void Awake() {
		for (var i = 1; i <= NUM_LINES; i++) {
			var t = Instantiate(this.textPrefab);
			var isBold = false;
			// A key with a trailing b takes precedence over the plain key and marks the line for
			// boldColor.
			if (GM.L.HasString("Credits.Line" + i + "b")) {
				t.text = GM.L._("Credits.Line" + i + "b");
				isBold = true;
			} else {
				t.text = GM.L._("Credits.Line" + i);
			}

			t.rectTransform.SetParent(this.creditsContainer, false);

			if (i == 1) {
				t.text = $"-- {t.text} --";
			}
			if (isBold) {
				t.color = this.boldColor;
			}

			// The last two lines, 93 and 94, get double minimum height and rich-text parsing.
			if (i >= 93) {
				var ui = t.GetComponent<LayoutElement>();
				ui.minHeight *= 2;
				t.richText = true;
			}
		}

		this.gameObject.AddComponent<LocalizeTextFont>();
	}

	public IEnumerator Start() {
		GM.state = GM.GameState.Game;

		LoadingUI.FadeIn(0.3f);
		yield return null;

		// This runs one frame after fading in, before reading the layout group's minHeight. The
		// container is then sized to that height plus 800 units of slack.
		var vert = this.creditsContainer.GetComponent<VerticalLayoutGroup>();

		this.creditsContainer.sizeDelta = new Vector2(this.creditsContainer.sizeDelta.x, vert.minHeight + 800);
	}

	public void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			this.BackToTitle();
		}

		// Holding the button pauses scrolling and re-arms a one-second delay; the first scroll
		// waits 0.5 s. At 200 units/s, a container height of 3800 puts the end threshold at 3800 -
		// 1556 = 2244, which is reached after about 11.2 s of scrolling.
		if (Input.GetMouseButton(0)) {
			this.lastInputTimer = 1f;
		} else {
			this.lastInputTimer -= Time.deltaTime;
		}

		if (this.lastInputTimer <= 0.0f) {
			this.creditsContainer.anchoredPosition += Vector2.up * Time.deltaTime * 200;

			var anchoredPosition = this.creditsContainer.anchoredPosition;
			if (anchoredPosition.y > this.creditsContainer.sizeDelta.y - 1556) {
				this.reachedBottomTimer -= Time.deltaTime;
				if (this.reachedBottomTimer <= 0)
					this.BackToTitle();
			} else {
				this.reachedBottomTimer = 1;
			}
		} else {
			this.reachedBottomTimer = 1;
		}
	}

	public void BackToTitle() {
		if (quitting) return;
		quitting = true;
		ZoneManager.LoadScene("Title");
	}
}
