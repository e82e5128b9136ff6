/*
 * One inventory slot that either shows an item's icon and count or is cleared to blank. It keeps
 * the item id so that callers can find the slot again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemSlotUI : MonoBehaviour
{
    [HideInInspector]
    public string id;

    public Image icon;

    public TextMeshProUGUI text;

    public void Show(ItemSpec spec, int count)
    {
        id = spec.id;
        icon.enabled = true;
        icon.sprite = spec.icon;
        icon.SetNativeSize();
        // With a cap, 2 of max 5 reads "2/5". A max of 0 or less shows "x2".
        if (spec.max > 0)
        {
            text.text = count + "/" + spec.max;
        }
        else
        {
            text.text = "x" + count;   
        }
    }

    public void Clear()
    {
        id = string.Empty;
        icon.enabled = false;
        icon.sprite = null;
        text.text = string.Empty;
    }
}
