using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ZoneUI : MonoBehaviour {

    public static ZoneUI I;

    public GameObject pauseButton;
    public GameObject keyContainer;
    public RectTransform bookIcon;
    public Image[] keySprites;
    public GlyphUI[] bookGlyphs;
    public GameObject bookPanel;
    public Sprite[] heartLevelSprites;
    public GameObject[] heartContainers;

    Image[] heartSprites;
    Sequence heartTween;
    Sequence bookShakeTween;

    public void Awake () {
        I = this;

        heartSprites = new Image[heartContainers.Length];
        for (int i = 0; i < heartContainers.Length; i++) {
            // Each heart container's first child must hold the Image that receives the level
            // sprite; every heart stays hidden until SetHealth runs.
            heartSprites[i] = heartContainers[i].transform.GetChild(0).GetComponent<Image>();
            heartContainers[i].SetActive(false);
        }

        // Heart tween
        heartTween = DOTween.Sequence().SetAutoKill(false).SetLoops(2, LoopType.Yoyo);
        // Each heart scales to 1.2 over 0.1s starting at 0.05s, and the two Yoyo loops bring it
        // back; SetAutoKill(false) lets Restart replay the tween on every health change.
        for (int i = 0; i < heartContainers.Length; i++) {
            heartTween.Insert(0.05f, heartContainers[i].transform.DOScale(Vector2.one * 1.2f, 0.1f).SetEase(Ease.OutSine));
        }
        heartTween.Pause();
    }

    public void Start() {
        // Book tween
        bookShakeTween = DOTween.Sequence().SetLoops(-1).SetAutoKill(false);
        bookShakeTween.AppendInterval(3f);
        bookShakeTween.Append(bookIcon.DOLocalRotate(new Vector3(0f, 0f, -10f), 0.05f).SetEase(Ease.OutSine));
        bookShakeTween.Append(bookIcon.DOLocalRotate(new Vector3(0f, 0f, 10f), 0.1f).SetEase(Ease.InOutSine));
        bookShakeTween.Append(bookIcon.DOLocalRotate(new Vector3(0f, 0f, -10f), 0.1f).SetEase(Ease.InOutSine));
        bookShakeTween.Append(bookIcon.DOLocalRotate(new Vector3(0f, 0f, 10f), 0.1f).SetEase(Ease.InOutSine));
        bookShakeTween.Append(bookIcon.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.05f).SetEase(Ease.InSine));
        bookShakeTween.Pause();
        bookIcon.rotation = Quaternion.identity;

        PauseUI.I.Hide();
    }
	
	public void Update () {
	    // Escape can pause but never unpause, since Game state is required; it is also ignored
	    // while the pause button is hidden by the book panel.
	    if (Input.GetKeyDown(KeyCode.Escape) && pauseButton.activeInHierarchy && GM.state == GM.GameState.Game) {
            Pause();
        }
	}

    // Display total health corresponding to heart level sprites
    public void SetHealth (int health, int maxHealth) {
        for (int i = 0; i < heartContainers.Length; i++) {
            // Each heart holds 4 points, so ceil(maxHealth/4) containers show; for example,
            // maxHealth 10 shows 3.
            bool activeHeart = (Mathf.Ceil(maxHealth / 4f) > i);
            heartContainers[i].SetActive(activeHeart);
        }

        int h = health;

        // Even indices fill first and odd ones second, each taking up to 4 points and using
        // heartLevelSprites 0 to 4; for example, health 9 with hearts 0 to 3 active gives 0:4,
        // 2:4, 1:1, 3:0.
        for (int i = 0; i < heartContainers.Length; i+=2) {
            if (heartContainers[i].activeSelf) {
                if (h > 4) {
                    heartSprites[i].sprite = heartLevelSprites[4];
                    h -= 4;
                } else {
                    heartSprites[i].sprite = heartLevelSprites[h];
                    h = 0;
                }
            } else {
                // Active hearts form a prefix of the array, so the first inactive heart ends this
                // pass.
                break;
            }
        }

        for (int i = 1; i < heartContainers.Length; i += 2) {
            if (heartContainers[i].activeSelf) {
                if (h > 4) {
                    heartSprites[i].sprite = heartLevelSprites[4];
                    h -= 4;
                } else {
                    heartSprites[i].sprite = heartLevelSprites[h];
                    h = 0;
                }
            } else {
                break;
            }
        }

        // Play heart tween
        heartTween.Restart(true);
    }

    // Display keys left
    public void SetKeys(int k) {
        for (int i = 0; i < keySprites.Length; i++) {
            // Shows the first k key icons: a k of 0 or less hides them all, and a k beyond the
            // array shows them all.
            keySprites[i].enabled = (i<k);
        }
    }
    
    public void Pause () {
        if (GM.state == GM.GameState.Game) {
            GM.state = GM.GameState.Paused;
            // A timeScale of zero freezes everything driven by scaled time while paused; resuming
            // sets it back to exactly 1.
            Time.timeScale = 0f;
            PauseUI.I.Show();
            GM.S.PlayEffectOnce(GM.S.Lib.menuOpen);
        } else if (GM.state == GM.GameState.Paused) {
            GM.state = GM.GameState.Game;
            Time.timeScale = 1f;
            PauseUI.I.Hide();
            GM.S.PlayEffectOnce(GM.S.Lib.menuClose);
        }
    }

    public void Book () {
        if (GM.state == GM.GameState.Game) {
            GM.state = GM.GameState.Book;
            BookEffect(true);
            GM.T.TimeSlow();

        } else if (GM.state == GM.GameState.Book) {
            GM.state = GM.GameState.Game;
            GM.T.TimeResume();
            BookEffect(false);
            GestureDetect.inputDelay = 1; // Reset any accumulated glyphs

        } else if (GM.state == GM.GameState.QuickTravel) {
            // QuickTravelUI.Hide sets GM.state to Book and calls Book again, which takes the Book
            // branch, so the net result is Game with the book effect off.
            QuickTravelUI.I.Hide();
        }
    }

    public void BookEffect(bool on) {
        if (on) {
            // Show glyph images based on book state
            foreach (GlyphUI g in bookGlyphs) {
                // A glyph image shows only if GM.SG.GetEvent returns true for "Glyph_" plus its
                // shape.
                g.gameObject.SetActive(GM.SG.GetEvent("Glyph_" + g.shape));
            }

            // Show book UI, pause and key buttons
            pauseButton.SetActive(false);
            keyContainer.SetActive(false);
            bookPanel.SetActive(true);
            GM.S.PlayEffectOnce(GM.S.Lib.bookOpen);
            GM.S.LowPassOn();

            // Slight zoom effect
            GM.B.bookEffectTween.PlayForward();
        } else {
            pauseButton.SetActive(true);
            keyContainer.SetActive(true);
            bookPanel.SetActive(false);
            GM.S.PlayEffectOnce(GM.S.Lib.bookClose);
            GM.S.LowPassOff();

            // Reverse zoom effect
            GM.B.bookEffectTween.PlayBackwards();
        }
    }

    public void BookShakeOn() {
        bookShakeTween.Play();
    }

    public void BookShakeOff() {
        // Rewind stops the shake and jumps it to its start, so the icon is left at the starting
        // rotation for the next BookShakeOn.
        bookShakeTween.Rewind();
    }

    public void BookShowHide(bool state) {
        // Just in case modal pops while gathering glyphs
        if (GM.state == GM.GameState.Book && !state) {
            // Closing the book first returns the state to Game and restores the pause and key
            // buttons before the icon disappears.
            Book();
        }

        bookIcon.gameObject.SetActive(state);
    }

    public void OnDestroy () {
        I = null;
    }
}
