using System.Linq;
using DG.Tweening;
using UnityEngine;
using Xunit;

// The book: its zone (host/Jobs/Book.cs), glyph strokes drawn with the book open, quick travel and the shaking book icon.
public class BookTests : GameTest
{
    static void Stroke(params float[] xy)
    {
        var pts = new Vector2[xy.Length / 2];
        for (int i = 0; i < pts.Length; i++) pts[i] = new Vector2(xy[2 * i], xy[2 * i + 1]);
        Commands.Stroke(pts);
    }

    static readonly float[] TriangleOnWall = { 10, 3, 14, 3, 12, 7, 10, 3 };
    static readonly float[] Star = { 4, 2, 6, 8, 8, 2, 3, 6, 9, 6, 4, 2 };

    // Enters the book's zone with its glyphs dialog already played and only the given glyphs learnt.
    static void Enter(params GestureShape[] glyphs)
    {
        GM.SG.MarkDialogPlayed("Glyphs");
        foreach (var g in glyphs) GM.SG.SetEvent("Glyph_" + g, true);
        EnterZone(Book.Zone);
    }

    static void OpenBook()
    {
        ZoneUI.I.Book();
        Assert.Equal(GM.GameState.Book, GM.state);
        Commands.Wait(0.2f);
    }

    // Steven walks into the next room to the right.
    static void WalkRight()
    {
        int x = GM.Z.currentNodeX + 1;
        DialogTests.Tap(x * 16f + 1f, 4.5f);
        Assert.True(RunUntil(() => GM.Z.currentNodeX == x && GM.state == GM.GameState.Game, 6f));
        Commands.Wait(1f);
    }

    static bool Shaking() { return ((Tween)typeof(ZoneUI).GetField("bookShakeTween", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ZoneUI.I)).IsPlaying(); }

    static Color HintColor(DialogGestureAnimation hint)
    {
        var line = (Vectrosity.VectorLine)typeof(DialogGestureAnimation).GetField("line", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(hint);
        return line.color;
    }

    static float Cutoff() { return Object.FindObjectsOfType<AudioLowPassFilter>().First().cutoffFrequency; }

    static Entity Target(string name) { return GameObject.Find(name).GetComponent<Entity>(); }

    [Fact]
    public void GlyphsDialogOpensTheBookAndTheIllusionStrokeRevealsTheWall()
    {
        EnterZone(Book.Zone);
        Assert.True(RunUntil(() => GM.state == GM.GameState.Book, 4f), "the book did not open after the dialog");
        RunUntil(() => Time.timeScale < 0.06f && Cutoff() < 1500f, 2f);
        Assert.Equal(GestureDetect.BOOK_TIME_SCALE, Time.timeScale, 3);
        Assert.Equal(1400f, Cutoff(), 0);
        Assert.True(ZoneUI.I.bookGlyphs.All(g => g.gameObject.activeSelf));
        Assert.True(Shaking());
        var hint = Object.FindObjectOfType<DialogGestureAnimation>();
        Assert.Equal(new Vector3(12f, 4.5f), hint.transform.position);
        Assert.True(GM.tutorial);
        Assert.Equal(Color.black, HintColor(hint));
        ZoneUI.I.Book();
        Commands.Frame();
        Assert.Equal(Color.clear, HintColor(hint));
        OpenBook();

        Stroke(TriangleOnWall);
        var wall = Target("Wall");
        Assert.False(wall.enabled);
        Assert.Equal(Color.clear, wall.spColor);
        Assert.Null(Object.FindObjectOfType<DialogGestureAnimation>());
        Assert.False(GM.tutorial);
        Assert.False(Shaking());

        ZoneUI.I.Book();
        Assert.True(RunUntil(() => Time.timeScale == 1f && Cutoff() == 22000f, 2f));
        Assert.Equal(GM.GameState.Game, GM.state);
    }

    // An unlearnt glyph, a stroke away from the target and an unclosed triangle do nothing; a dialog closes the book.
    [Fact]
    public void IllusionActsOnlyWhenLearntClosedAndOnItsTarget()
    {
        Enter();
        OpenBook();
        Assert.True(ZoneUI.I.bookGlyphs.All(g => !g.gameObject.activeSelf));
        var wall = Target("Wall");
        Stroke(TriangleOnWall);
        Assert.True(wall.enabled);
        GM.SG.SetEvent("Glyph_Illusion", true);
        Stroke(2, 6, 6, 6, 4, 8.5f, 2, 6);
        Stroke(10, 3, 14, 3, 12, 7, 10, 4.5f);
        Assert.True(wall.enabled);
        Stroke(TriangleOnWall);
        Assert.False(wall.enabled);

        GM.D.ShowDialog("Gift", false);
        Assert.Equal(GM.GameState.Dialog, GM.state);
        Assert.False(ZoneUI.I.bookPanel.activeSelf);
    }

    // A Z through the four torches lights them in order, from either end; out of order or missing one, nothing happens.
    [Fact]
    public void SequenceTogglesTheTorchesOnlyInOrder()
    {
        Enter(GestureShape.Sequence);
        WalkRight();
        OpenBook();
        System.Func<bool[]> lit = () => Enumerable.Range(0, 4).Select(i => GM.SG.GetEvent("Torch" + i + "_Lit")).ToArray();
        Stroke(29, 7, 19, 7, 29, 2, 19, 2);
        Stroke(19, 7, 29, 7, 19, 2, 25, 2);
        Assert.Equal(new[] { false, false, false, false }, lit());
        Stroke(19, 7, 29, 7, 19, 2, 29, 2);
        Assert.Equal(new[] { true, true, true, true }, lit());
        Stroke(29, 2, 19, 2, 29, 7, 19, 7);
        Assert.Equal(new[] { false, false, false, false }, lit());
    }

    // The hourglass takes the clock to the past and back. A glyph counts from any corner and in either direction, but only
    // closed: the hourglass, and the star drawn mirrored.
    [Fact]
    public void TimeTakesTheClockToThePastAndBack()
    {
        Enter(GestureShape.Time, GestureShape.Navigation);
        WalkRight();
        WalkRight();
        var clock = Object.FindObjectOfType<BookTimeTarget>();
        var pastDialog = clock.enabledPast[0];
        bool? told = null;
        clock.OnTime += p => told = p;
        Assert.False(pastDialog.enabled);
        OpenBook();
        Stroke(38, 6, 42, 6, 38, 3, 42, 3, 39.5f, 5);
        Assert.False(clock.past);
        Stroke(38, 6, 42, 6, 38, 3, 42, 3, 38, 6);
        Assert.True(clock.past);
        Assert.True(told);
        Assert.True(pastDialog.enabled);
        ZoneUI.I.Book();
        Commands.Wait(0.3f);
        Assert.Equal(0f, clock.presentSprite.color.a);
        Assert.Equal(1f, clock.pastSprite.color.a);
        OpenBook();
        Stroke(42, 6, 38, 6, 42, 3, 38, 3, 42, 6);
        Assert.False(clock.past);
        Assert.False(pastDialog.enabled);
        Stroke(38, 3, 42, 3, 38, 6, 42, 6, 38, 3);
        Assert.True(clock.past);
        Stroke(42, 3, 38, 3, 42, 6, 38, 6, 42, 3);
        Assert.False(clock.past);
        Stroke(40, 2, 38, 8, 36, 2, 41, 6, 35, 6, 40, 2);
        Assert.Equal(GM.GameState.QuickTravel, GM.state);
    }

    // The manager destroyed leaves no handler behind: a stroke in the book starts no routine on it.
    [Fact]
    public void DestroyedManagerLeavesNoHandlers()
    {
        Enter(GestureShape.Illusion);
        OpenBook();
        GM.B.name = "GoneBookManager";
        Object.Destroy(GM.B);
        Commands.Frame();
        Assert.DoesNotContain("'GoneBookManager'", Logged(log => Stroke(TriangleOnWall)));
    }

    // The star opens quick travel; the tutorial blocks travelling; closing goes back to the book; a visited zone is travelled to.
    [Fact]
    public void NavigationOpensQuickTravelToAVisitedZone()
    {
        Enter(GestureShape.Navigation);
        OpenBook();
        Stroke(Star);
        Assert.Equal(GM.GameState.QuickTravel, GM.state);
        GM.tutorial = true;
        Commands.Click("Travel_Zone_Barn");
        Commands.Wait(2f);
        Assert.Equal(Book.Zone, ZoneManager.nextZone);
        GM.tutorial = false;
        Commands.Click("QuickTravelCloseButton");
        Assert.Equal(GM.GameState.Game, GM.state);
        Assert.False(QuickTravelUI.I.gameObject.activeSelf);
        OpenBook();
        Stroke(Star);
        Commands.Click("Travel_Zone_Barn");
        Assert.True(RunUntil(() => ZoneManager.nextZone == "Zone_Barn" && GM.state == GM.GameState.Game, 5f));
    }
}
