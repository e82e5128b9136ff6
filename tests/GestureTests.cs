/*
 * Checks how strokes and taps are routed in the gems zone. A tap walks Steven, and a shaped stroke
 * goes to the gem whose skill owns that shape. A switch asked for mid-switch is dropped, and an
 * unrecognised shape is locked out. A touch on a UI button starts nothing, and stroke length
 * separates a tap from a shield line. Each test enters with the listed gems, draws strokes, then
 * either polls frames with RunUntil or waits a fixed time before asserting.
 */
using UnityEngine;
using Xunit;
using C = CharacterManager.Characters;

public class GestureTests : GemsZoneTest
{
    [Fact]
    public void StrokesGoToTheCharacterWhoseSkillOwnsTheShape()
    {
        Enter(C.Garnet, C.Amethyst);
        Stroke(8f, 2f);
        // The 0.6 tolerance allows Steven to stop near the tapped point rather than exactly on it.
        Assert.True(RunUntil(() => Vector3.Distance(Get(C.Steven).pos, new Vector3(8f, 2f)) < 0.6f, 5f));
        Assert.Same(Get(C.Garnet), GM.C.activeGem);
        Stroke(9f, 5.5f, 9f, 7.5f, 9f, 5.6f);
        Assert.True(RunUntil(() => Saved("State_Gems_Hook"), 4f));
        Assert.Same(Get(C.Amethyst), GM.C.activeGem);
    }

    // Issue 23.20: a gem switch asked for while a stroke's switch runs is dropped: Amethyst comes in, Pearl stays out.
    [Fact]
    public void SwitchAskedDuringStrokeSwitchIsDropped()
    {
        Enter(C.Garnet, C.Amethyst, C.Pearl);
        Stroke(9f, 5.5f, 9f, 7.5f, 9f, 5.6f);
        // A null active gem shows the stroke's switch is still running, so the Pearl switch below
        // is asked for during it.
        Assert.Null(GM.C.activeGem);
        GM.C.SwitchGem((CharacterGem)Get(C.Pearl), new Vector3(6f, 6f), null);
        Commands.Wait(2f);
        Assert.Same(Get(C.Amethyst), GM.C.activeGem);
        Assert.False(Get(C.Pearl).gameObject.activeSelf);
    }

    // Issue 14.2: an unrecognised stroke (Unknown, GarnetSmash's shape) is locked out, not handed to Garnet.
    [Fact]
    public void UnknownStrokeIsLockedOut()
    {
        Enter(C.Garnet);
        Stroke(3f, 7.5f, 6f, 7.5f, 6f, 4.5f);
        Commands.Wait(2f);
        Assert.False(Saved("State_Gems_Rock"));
    }

    // Issue 25.6: a finger (the mouse not simulated) on a button starts no gesture; off the button it walks Steven.
    [Fact]
    public void TouchOnAButtonIsNoGesture()
    {
        Enter();
        var steven = Get(C.Steven);
        var start = steven.pos;
        var button = new GameObject("Button", typeof(RectTransform)).AddComponent<UnityEngine.UI.Image>();
        button.rectTransform.position = Commands.ToScreen(new Vector2(8f, 2f));
        button.rectTransform.sizeDelta = new Vector2(100f, 100f);
        System.Action touch = () => {
            // Began and Ended each get one frame, making a full tap at the button's screen
            // position.
            foreach (var phase in new[] { TouchPhase.Began, TouchPhase.Ended }) {
                Engine.SetTouches(new Touch { position = button.rectTransform.position, phase = phase });
                Commands.Frame();
            }
            // Calling SetTouches with no arguments clears the touches, so none carries into the
            // wait.
            Engine.SetTouches();
            Commands.Wait(1f);
        };
        touch();
        Assert.Equal(start, steven.pos);
        button.gameObject.SetActive(false);
        touch();
        Assert.NotEqual(start, steven.pos);
    }

    [Fact]
    public void StrokeUnderOneUnitIsATapLongerIsAShieldLine()
    {
        Enter();
        var steven = Get(C.Steven);
        // The stroke is 0.8 units long, under one unit, so it counts as a tap; Steven is expected
        // near 8.4, its midpoint.
        Stroke(8f, 2f, 8.8f, 2f);
        Assert.True(RunUntil(() => Vector3.Distance(steven.pos, new Vector3(8.4f, 2f)) < 0.6f, 5f));
        // At 1.2 units this is a shield line, so Steven must stay where the tap left him.
        Stroke(8f, 4f, 8f, 5.2f);
        Commands.Wait(1f);
        Assert.True(Vector3.Distance(steven.pos, new Vector3(8.4f, 2f)) < 0.6f);
    }
}
