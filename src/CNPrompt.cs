/*
 * Holds the image black for 0.5 s, then fades it to clear over half a second. It keeps the image
 * clear for three seconds, fades it back to black and loads the scene named in nextScene. Start
 * hands over to the second coroutine once its fade-in loop ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class CNPrompt : MonoBehaviour
{
	public Image backgroundImage;
	public string nextScene;

	IEnumerator Start()
	{
		backgroundImage.color = Color.black;
		yield return new WaitForSeconds (0.5f);

		float elapsedTime = 0f;
		while (elapsedTime < 0.5f) {
			elapsedTime += Time.deltaTime;
			backgroundImage.color = Color.Lerp (Color.black, Color.clear, elapsedTime / 0.5f);
			yield return null;
		}

		StartCoroutine (WaitThreeSecsForPrompt());
	}

	IEnumerator WaitThreeSecsForPrompt()
	{
		yield return new WaitForSeconds (3);
		float elapsedTime = 0f;
		while (elapsedTime < 0.5f) {
			elapsedTime += Time.deltaTime;
			backgroundImage.color = Color.Lerp (Color.clear, Color.black, elapsedTime / 0.5f);
			yield return null;
		}
		SceneManager.LoadScene (nextScene);
		Debug.Log ("Banner done");
	}
}
