/*
 * Pause menu that switches between the backpack tab (items and map) and the pals tab. It plays the
 * item-collected effect on a sigil row or item slot, toggles music and effect volume, and asks for
 * confirmation before returning to the title scene. Closing and quitting go through
 * ZoneUI.I.Pause. Escape closes the menu, or just the confirm panel when that is open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseUI : MonoBehaviour
{
    public static PauseUI I;
    
    public Sprite mapBGsprite;
    public Sprite palsBGsprite;

    public Image pauseFrame;
    public RectTransform backpackButton;
    public RectTransform palsButton;
    public GameObject backpackPanel;
    public GameObject palsPanel;

    public PalsUI palsUI;
    public ItemsUI itemsUI;
    public MapUI mapUI;

    public GameObject confirmPanel;
    public Animator itemEffect;

    public Image musicButtonIcon;
    public Image soundButtonIcon;
    public Sprite musicOnSprite;
    public Sprite musicOffSprite;
    public Sprite soundOnSprite;
    public Sprite soundOffSprite;

    public void Awake()
    {
        I = this;
    }
    
    public void Start()
    {
        musicButtonIcon.sprite = SoundManager.MusicVolume > 0 ? musicOnSprite : musicOffSprite;
        soundButtonIcon.sprite = SoundManager.EffectVolume > 0 ? soundOnSprite : soundOffSprite;
        confirmPanel.SetActive(false);
    }

    public void Update()
    {
        // Escape is handled only while the game is paused and the backpack tab button is active in
        // the hierarchy.
        if (Input.GetKeyDown(KeyCode.Escape) && backpackButton.gameObject.activeInHierarchy && GM.state == GM.GameState.Paused)
        {
            if (confirmPanel.activeSelf)
            {
                CancelClick();
            }
            else
            {
                CloseClick();
            }
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // firstOpen suppresses the tab-change sound when the menu first appears.
        ShowBackpack(true);
    }

    public void ShowBackpack(bool firstOpen = false)
    {
        // The active tab button is drawn at full scale and the inactive one at 0.8.
        backpackButton.localScale = Vector2.one;
        backpackPanel.SetActive(true);
        palsButton.localScale = Vector2.one * 0.8f;
        palsPanel.SetActive(false);
        pauseFrame.sprite = mapBGsprite;

        if (!firstOpen)
        {
            GM.S.PlayEffectOnce(GM.S.Lib.changeTabs);
        }

        itemsUI.Show();
        mapUI.Show();
    }

    public void ShowPals(string selectPal)
    {
        backpackButton.localScale = Vector2.one * 0.8f;
        backpackPanel.SetActive(false);
        palsButton.localScale = Vector2.one;
        palsPanel.SetActive(true);
        pauseFrame.sprite = palsBGsprite;
        GM.S.PlayEffectOnce(GM.S.Lib.changeTabs);

        palsUI.Show(selectPal);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Sigil ids map to their sigil rows. Any other id goes to the first item slot showing that id,
    /// which requires ItemsUI.Show to have filled the slots. With no match, nothing plays.
    /// </summary>
    public void ItemEffect(string item)
    {
        if (item == GM.ITEM_WHITE_SIGILS)
        {
            ItemEffect(itemsUI.whiteSigils);
        }
        else if (item == GM.ITEM_YELLOW_SIGILS)
        {
            ItemEffect(itemsUI.yellowSigils);
        }
        else if (item == GM.ITEM_PINK_SIGILS)
        {
            ItemEffect(itemsUI.pinkSigils);
        }
        else if (item == GM.ITEM_BLUE_SIGILS)
        {
            ItemEffect(itemsUI.blueSigils);
        }
        else
        {
            foreach (var slot in itemsUI.itemSlots)
            {
                if (slot.id == item)
                {
                    ItemEffect(slot.transform);
                    break;
                }
            }
        }
    }

    public void ItemEffect(Transform parent)
    {
        StartCoroutine(ItemEffectRoutine(parent));
    }

    private IEnumerator ItemEffectRoutine(Transform parent)
    {
        // Realtime waiting is not affected by Time.timeScale, so the 0.4 s delay still passes
        // while the game is scaled to a stop.
        yield return new WaitForSecondsRealtime(0.4f);
        // Skips the effect if the menu was hidden during the wait.
        if (gameObject.activeSelf)
        {
            GM.S.PlayEffectOnce(GM.S.Lib.itemCollected);
            // There is one effect animator. It is reparented onto each new target, so a later call
            // moves it off the earlier one.
            itemEffect.transform.SetParent(parent, false);
            itemEffect.gameObject.SetActive(true);
            itemEffect.Play("Item_Effect");   
        }        
    }

    public void CloseClick()
    {
        GM.S.PlayClick();
        ZoneUI.I.Pause();
    }

    public void SoundClick()
    {
        // The click sounds before muting and after unmuting, so it is audible in both cases. Any
        // volume above 0 counts as on and toggles to 0.
        if (SoundManager.EffectVolume > 0)
        {
            GM.S.PlayClick();
            SoundManager.EffectVolume = 0;
            soundButtonIcon.sprite = soundOffSprite;
        }
        else
        {
            SoundManager.EffectVolume = 1;
            soundButtonIcon.sprite = soundOnSprite;
            GM.S.PlayClick();
        }
    }

    /// <summary>
    /// Unlike effects, the music toggle doesn't affect the click, so the click plays first.
    /// </summary>
    public void MusicClick()
    {
        GM.S.PlayClick();
        if (SoundManager.MusicVolume > 0)
        {
            SoundManager.MusicVolume = 0;
            musicButtonIcon.sprite = musicOffSprite;
        }
        else
        {
            SoundManager.MusicVolume = 1;
            musicButtonIcon.sprite = musicOnSprite;
        }
    }

    public void TitleClick()
    {
        GM.S.PlayClick();
        confirmPanel.SetActive(true);
    }

    public void CancelClick()
    {
        GM.S.PlayClick();
        confirmPanel.SetActive(false);
    }

    public void ConfirmClick()
    {
        GM.S.PlayClick();
        ZoneUI.I.Pause();
        ZoneManager.LoadScene("Title");
    }

    public void OnDestroy()
    {
        I = null;
    }
}
