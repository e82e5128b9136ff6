using UnityEngine;

public class AutoDestroyParticleSystem : MonoBehaviour {

    ParticleSystem ps;

    public void Start () {
        ps = GetComponent<ParticleSystem>();
	}

    public void Update () {
	    // Destroys the object on the first frame the particle system isn't playing.
	    if (!ps.isPlaying) {
            Destroy(gameObject);
        }
	}
}
