/*
 * Hides the exit at start unless the save has the event named bossEventState set.
 */
using UnityEngine;

public class BossRoomExit : MonoBehaviour {
	public string bossEventState;

	public void Start()
	{
		if (!GM.SG.GetEvent(bossEventState))
		{
			this.gameObject.SetActive(false);
		}
	}

}
