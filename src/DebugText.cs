/*
 * Displays a short-lived debug message through whichever instance last ran Awake. The static Show
 * sets the text and a countdown, and Update clears the text when the countdown ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugText : MonoBehaviour
{
    private static DebugText _instance;
    
    public Text txt;
    private float _showTimer;

    public static void Show(object message, float duration = 0.2f)
    {
        if (_instance != null)
        {
            _instance.txt.text = message.ToString();
            _instance._showTimer = duration;
        }
    }
    
    public void Awake()
    {
        _instance = this;
    }

    public void Update()
    {
        // A duration of zero or less never enters this branch, so that message stays until another
        // Show replaces it.
        if (_showTimer > 0)
        {
            _showTimer -= Time.deltaTime;
            if (_showTimer <= 0)
            {
                txt.text = string.Empty;
            }
        }
    }

    public void OnDestroy()
    {
        _instance = null;
    }
}
