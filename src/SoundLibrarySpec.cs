/*
 * A ScriptableObject asset that groups audio clips so they can be assigned in the Unity editor.
 * The headers only arrange the inspector. Most slots hold a single clip, while keyDoorOpen and
 * dialogLetter hold arrays of clips.
 */
using UnityEngine;

[System.Serializable]
public class SoundLibrarySpec : ScriptableObject
{
    [Header("UI Sounds")]
    public AudioClip click;
    public AudioClip menuOpen;
    public AudioClip menuClose;
    public AudioClip bookOpen;
    public AudioClip bookClose;
    public AudioClip changeTabs;
    public AudioClip palSelected;
    public AudioClip itemCollected;

    [Header("Character Sounds")]
    public AudioClip transition;
    public AudioClip teleport;
    public AudioClip gemIn;
    public AudioClip gemOut;

    [Header("Enemy Sounds")]
    public AudioClip hit;
    public AudioClip poof;
    public AudioClip bubble;
    public AudioClip bubbleUp;

    [Header("Book Sounds")]
    public AudioClip time;
    public AudioClip bookSolved;

    [Header("Interactable Sounds")]
    public AudioClip checkpoint;
    public AudioClip[] keyDoorOpen;

    [Header("Throwable Sounds")]
    public AudioClip blockLand;
    public AudioClip blockLandPressure;

    [Header("Dialog Sounds")]
    public AudioClip dialogStart;
    public AudioClip dialogStop;
    public AudioClip dialogPage;
    public AudioClip[] dialogLetter;
}
