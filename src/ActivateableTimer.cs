/*
 * A switch toggled by hits that returns to startState after onTime seconds.
 */
using UnityEngine;

public class ActivateableTimer : ActivateableHit 
{
    public bool startState;
    public float onTime;
    float timer;

    public override void Awake() 
    {
        base.Awake();
        activated = startState;
    }

    public override void Activate(bool state, bool restore = false)
    {
        base.Activate(state, restore);
        // Any change away from startState restarts the countdown. Returning to startState clears
        // the timer, so Update stops counting.
        timer = activated == startState ? 0 : onTime;
    }

    public void Update() 
    {
        if (timer > 0) 
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
                Activate(startState);
        }
    }
}
