using UnityEngine;

// Spec is an ScriptableObject so that it can be specified in the Unity editor.
[System.Serializable]
public class PalsSpec : ScriptableObject
{
    /// <summary>
    /// This list of companion entries is edited as an asset in the Unity editor.
    /// </summary>
    public PalSpec[] pals;
}
