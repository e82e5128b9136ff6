// Stand-in for Amplify Color's AmplifyColorEffect (camera colour grading): holds the blend amount; nothing is drawn.
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour {
	public float BlendAmount;
}
