/*
 * Plays its music and ambient loop while enabled and stops music when disabled.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
    public AudioClip music, ambient;
    
    public void OnEnable(){ GM.S.PlayMusicLoop(music, ambient); }
    public void OnDisable(){ GM.S.StopMusic(); }
}
