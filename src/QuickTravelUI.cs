using UnityEngine;
using System.Collections;

public class QuickTravelUI : MonoBehaviour {

    public static QuickTravelUI I;

    public void Awake () {
        I = this;
	}

	public void Start () {
        gameObject.SetActive(false);
	}

    public void Show() {
        if (GM.tutorial && ZoneManager.nextZone == "Zone_Beach_City") {
            // Remove tutorial help arrows
            DialogGestureAnimation[] arrows = GameObject.FindObjectsOfType<DialogGestureAnimation>();
            foreach (DialogGestureAnimation da in arrows) {
                Destroy(da.gameObject);
            }
        }
        
        GM.state = GM.GameState.QuickTravel;
        GM.S.PlayEffectOnce(GM.S.Lib.bookSolved);
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);

        GM.state = GM.GameState.Book;
        ZoneUI.I.Book();
        GestureDetect.inputDelay = 1; // Reset any accumulated glyphs
    }

    public void Travel(string zone, string entrance) {
        GM.Z.StartCoroutine(TravelRoutine(zone, entrance));
    }

    IEnumerator TravelRoutine(string zone, string entrance) {
        Hide();
        GM.C.TeleportAll(false);
        // The wait uses scaled time, so it lasts longer if Time.timeScale is below 1.
        yield return new WaitForSeconds(1.2f);
        GM.SG.SetItem(GM.ITEM_STEVEN_HEALTH, 100); // Extra health for fighting monsters
        ZoneManager.LoadZone(zone, entrance);
    }

    public void OnDestroy() {
        I = null;
    }
}
