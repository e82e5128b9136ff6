/*
 * Fills the backpack panel from save data. It shows an icon for each unlocked character, four rows
 * of sigil pips, and the owned items packed into the item slots.
 */
using UnityEngine;

public class ItemsUI : MonoBehaviour
{
    public GameObject stevonnieIcon;
    public GameObject garnetIcon;
    public GameObject pearlIcon;
    public GameObject amethystIcon;

    public RectTransform whiteSigils;
    public RectTransform yellowSigils;
    public RectTransform blueSigils;
    public RectTransform pinkSigils;
    public ItemsSpec itemData;
    public ItemSlotUI[] itemSlots;

    public void Show()
    {
        stevonnieIcon.SetActive(true);
        garnetIcon.SetActive(GM.SG.CharacterUnlocked(CharacterManager.Characters.Garnet));
        pearlIcon.SetActive(GM.SG.CharacterUnlocked(CharacterManager.Characters.Pearl));
        amethystIcon.SetActive(GM.SG.CharacterUnlocked(CharacterManager.Characters.Amethyst));

        // Each sigil row has five children, and the index is clamped at 3. With 4 sigils all five
        // show; with 3, children 0 to 2 show and children 3 and 4 stay hidden, since 3 > 3 fails.
        for (int i = 0; i < 5; i++)
        {
            var index = Mathf.Min(i, 3);
            whiteSigils.GetChild(i).gameObject.SetActive(GM.SG.GetItem(GM.ITEM_WHITE_SIGILS) > index);
            yellowSigils.GetChild(i).gameObject.SetActive(GM.SG.GetItem(GM.ITEM_YELLOW_SIGILS) > index);
            blueSigils.GetChild(i).gameObject.SetActive(GM.SG.GetItem(GM.ITEM_BLUE_SIGILS) > index);
            pinkSigils.GetChild(i).gameObject.SetActive(GM.SG.GetItem(GM.ITEM_PINK_SIGILS) > index);
        }

        // Every slot is cleared first, so slots left over from an earlier Show don't keep stale
        // items.
        foreach (var slot in itemSlots)
        {
            slot.Clear();
        }

        // Items with a count of zero are skipped. Owned items fill the slots from the first one,
        // in itemData order.
        int counter = 0;
        foreach (var spec in itemData.items)
        {
            var count = GM.SG.GetItem(spec.id);
            if (count > 0)
            {
                itemSlots[counter].Show(spec, count);
                counter++;
            }
        }
    }
}
