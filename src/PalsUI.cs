/*
 * Pals page of the pause menu. Awake builds one button per pal spec. UpdatePals re-reads unlock
 * events and stores the unlocked count as an item. Show and button clicks move a shared selection
 * frame onto a button and fill in the localised name and description.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PalsUI : MonoBehaviour
{
    public static PalsUI I;

    public Animator itemEffect;
    
    public TextMeshProUGUI palName;
    public TextMeshProUGUI palDesc;

    public PalsSpec palData;
    public PalsButtonUI palButtonPrefab;
    public RectTransform palGrid;
    public RectTransform palSelection;

    private PalsButtonUI[] palButtons;

    private void Awake()
    {
        I = this;

        // The buttons are created once, in palData order. Later unlocks only refresh these same
        // buttons.
        palButtons = new PalsButtonUI[palData.pals.Length];
        for (int i = 0; i < palButtons.Length; i++)
        {
            var spec = palData.pals[i];
            var btn = Instantiate(palButtonPrefab);
            btn.transform.SetParent(palGrid, false);
            btn.Init(spec, PalClick);
            palButtons[i] = btn;
        }
    }

    public void UpdatePals()
    {
        // The number of unlocked pals is saved as ITEM_PALS_COUNT, so other code can read the
        // total like any other item count.
        int unlock = 0;
        foreach (var btn in palButtons)
        {
            btn.UpdateUnlocked();
            if (btn.unlocked)
                unlock++;
        }

        GM.SG.SetItem(GM.ITEM_PALS_COUNT, unlock);
    }
    
    /// <summary>
    /// With a pal id, selects that button whether or not it is unlocked, and plays the item effect
    /// on it. With no id, selects the first unlocked pal. If nothing matches, the selection is
    /// hidden and the texts cleared.
    /// </summary>
    public void Show(string selectPal)
    {
        foreach (var btn in palButtons)
        {
            if (!string.IsNullOrEmpty(selectPal))
            {
                if (btn.Spec.id == selectPal)
                {
                    PauseUI.I.ItemEffect(btn.transform);
                    PalClick(btn);
                    return;
                }
            }
            else
            {
                if (btn.unlocked)
                {
                    PalClick(btn);
                    return;
                }
            }
        }
        
        palSelection.gameObject.SetActive(false);
        palSelection.SetParent(palGrid, false);
        palName.text = string.Empty;
        palDesc.text = string.Empty;
    }

    private void PalClick(PalsButtonUI button)
    {
        palSelection.gameObject.SetActive(true);
        // Parenting the selection frame under the button keeps it drawn on that button.
        palSelection.SetParent(button.transform, false);
        palName.text = GM.L._(button.Spec.name);
        palDesc.text = GM.L._(button.Spec.desc);

        GM.S.PlayEffectOnce(GM.S.Lib.palSelected);
    }

    public void OnDestroy()
    {
        I = null;
    }
}
