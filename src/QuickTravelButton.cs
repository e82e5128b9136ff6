/*
 * Quick-travel button for one zone. Its state is set once in Start from the zone's save event. A
 * visited zone shows its localised name and becomes clickable, and the current zone pulses. An
 * unvisited zone shows the unknown label in the inactive colour. Clicks are ignored during the
 * tutorial.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class QuickTravelButton : MonoBehaviour
{
    public string zone;
    public string entrance;
    public Color inactiveColor;

    private void Start()
    {
        var visited = GM.SG.GetEvent(zone, false);
        var button = GetComponent<Button>();
        var image = GetComponent<Image>();
        var text = GetComponentInChildren<TextMeshProUGUI>();
        if (visited)
        {
            text.text = GM.L._(GM.ZONE_MAP_NAMES[zone]);
            button.onClick.AddListener(Click);
            // The current zone pulses toward inactiveColor and back forever, one second per leg,
            // with updates that ignore Time.timeScale.
            if (ZoneManager.nextZone == zone)
            {
                image.DOColor(inactiveColor, 1).SetEase(Ease.InExpo).SetLoops(-1, LoopType.Yoyo).SetUpdate(true);
            }
        }
        else
        {
            // Unvisited zones get no click listener and no button transition, so they stay inert.
            text.text = GM.L._("Zone.Unknown");
            button.transition = Selectable.Transition.None;
            image.color = inactiveColor;
        }
    }

    private void Click()
    {
        if (!GM.tutorial)
        {
            QuickTravelUI.I.Travel(zone, entrance);
        }
    }
}
