/*
 * Wound up by repeated Wind calls. A positive direction fills windTimer at twice real time until
 * it passes windTime, which turns the switch on. Update drains it at real time, so when Wind is
 * called every frame the net gain is one second per second, and the switch turns off once the
 * timer drops below zero.
 */
using UnityEngine;

public class ActivateableWind : Activateable 
{
	public float windTime;
    float windTimer;

    /// <summary>
    /// Reads 1 when empty and 0 when fully wound; for example, a windTimer of 1 with a windTime of
    /// 4 gives 0.75.
    /// </summary>
    public float Progress { get { return Mathf.Clamp01(1 - windTimer / windTime); } }

	public void Update() 
	{
        if (windTimer > 0) 
        {
            windTimer -= Time.deltaTime;
            if (windTimer < 0)
                Activate(false);
        } 
        else 
            windTimer = 0;
        
	}

    public void Wind(int direction) 
    {
        if (direction > 0 && windTimer < windTime) {
            windTimer += Time.deltaTime * 2;
            if (windTimer > windTime)
                Activate(true);
        } else if (direction < 0) {
            windTimer -= Time.deltaTime * 2;
            if (windTimer < 0)
                Activate(false);
        }
    }
}
