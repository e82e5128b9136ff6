/*
 * Pal grid button that reads its unlocked state from the save event named by the pal's id. It
 * forwards clicks to a callback, but only while unlocked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PalsButtonUI : MonoBehaviour, IPointerClickHandler
{
    public Image icon;
    public Text text;
    public bool unlocked { get; private set; }
    
    private System.Action<PalsButtonUI> onClick;
    
    private PalSpec spec;

    public PalSpec Spec { get { return spec; } }
    
    public void Init(PalSpec initSpec, System.Action<PalsButtonUI> clickCallback)
    {
        spec = initSpec;
        UpdateUnlocked();
        // The callback is stored after the unlocked state is read. A click can't happen during
        // Init, so the order doesn't matter.
        onClick = clickCallback;
    }
    
    public void UpdateUnlocked()
    {
        // A locked pal hides its icon and leaves the text as it is. Only an unlock replaces the
        // sprite and clears the text.
        unlocked = GM.SG.GetEvent(spec.id, false);
        icon.enabled = unlocked;
        if (unlocked)
        {
            icon.sprite = spec.icon;
            text.text = string.Empty;
        }
    }

    /// <summary>
    /// Clicks on a locked button are ignored.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (unlocked)
        {
            onClick(this);
        }
    }
}
