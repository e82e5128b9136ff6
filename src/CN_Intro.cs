using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CN_Intro : MonoBehaviour
{
	public string movFilename = string.Empty;
	
	void Awake()
	{
		GM.state = GM.GameState.Loading;
	}

	// Start, load the SN_Intro scene
	
	void Start()
	{
		StartCoroutine(PlayStreamAndLoad());
	}

	//play movie from within StreamingAssets instead of Resources folder and load new scene afterwards.
	
	IEnumerator PlayStreamAndLoad()
	{
		// The movie blocks while it plays. The scene load comes two end-of-frames later.
		Handheld.PlayFullScreenMovie(movFilename, Color.black, FullScreenMovieControlMode.CancelOnInput);
		yield return new WaitForEndOfFrame();											// Wait until movie is ready
		yield return new WaitForEndOfFrame();											// Give 2 more frames to avoid image being captured
		SceneManager.LoadScene("SN_Intro");
	}

	void Update()
	{
		// A click or tap release skips ahead and loads the same scene.
		if (Input.GetMouseButtonUp(0)) {
			SceneManager.LoadScene("SN_Intro");
		}
	}
}
