using UnityEngine;

// Spec is an ScriptableObject so that it can be specified in the Unity editor.
[System.Serializable]
public class ItemsSpec : ScriptableObject
{
    /// <summary>
    /// This list of item entries is edited as an asset in the Unity editor.
    /// </summary>
    public ItemSpec[] items;
}
