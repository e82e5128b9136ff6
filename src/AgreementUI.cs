/*
 * Shows this panel at start until the stored acceptance flag is set. AgreeClick sets the flag,
 * writes PlayerPrefs to disk and hides the panel.
 */
using UnityEngine;

public class AgreementUI : MonoBehaviour {
	public TitleUI titleUI;

	public void Start() {
		if (PlayerPrefs.GetInt("PP_TOU_Accepted", 0) == 0) {
			this.gameObject.SetActive(true);
		} else {
			this.gameObject.SetActive(false);
		} 
	}
		
	public void AgreeClick() {
		GM.S.PlayClick();
		PlayerPrefs.SetInt("PP_TOU_Accepted", 1);
		PlayerPrefs.Save();
		this.gameObject.SetActive(false);
	}
}
