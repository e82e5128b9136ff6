using UnityEngine;

public class LoaderRing : MonoBehaviour {

    /// <summary>
    /// Degrees per second; negative turns it clockwise.
    /// </summary>
    private float _rotateSpeed = -270f;
	
	// Update is called once per frame
	void Update () {
		// Unscaled time keeps the ring spinning while Time.timeScale is 0.
		this.transform.Rotate(0f, 0f, _rotateSpeed * Time.unscaledDeltaTime);
	}
}
