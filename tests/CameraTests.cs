/*
 * These tests read the main camera's position and size on every access and steer the camera
 * through the character and zone calls. Near passes when the camera's x and y lie within 0.01 of
 * the expected point. Enter marks "Talk" as played before entering, and the cutscene test later
 * starts that dialog itself with ShowDialog.
 */
using UnityEngine;
using Xunit;
using C = CharacterManager.Characters;

// The camera (CameraFollow on the "Zone" scene's main camera) in the zone "Zone_Dialogs" (rooms of 16 x 9 in a row).
public class CameraTests : GameTest
{
    /// <summary>
    /// Camera.main is looked up again on each access, so these properties follow the camera in the
    /// current scene.
    /// </summary>
    static CameraFollow Cam { get { return Camera.main.GetComponent<CameraFollow>(); } }

    static Vector2 At { get { return Camera.main.transform.position; } }

    static void Near(Vector2 expected) { Assert.True(Vector2.Distance(expected, At) < 0.01f, "camera at " + At + ", not " + expected); }

    static void Enter()
    {
        GM.SG.MarkDialogPlayed("Talk");
        EnterZone("Zone_Dialogs");
    }

    [Fact]
    public void CameraFollowsStevenWithinTheRoom()
    {
        Enter();
        var steven = GM.C.Get(C.Steven);
        Assert.True(Vector2.Distance(At, steven.transform.position) < 0.05f);
        // A z of -10 keeps the camera in front of the 2D scene it renders.
        Assert.Equal(-10f, Camera.main.transform.position.z);
        // A tap at (12, 4.5) walks Steven to the right inside the first room.
        DialogTests.Tap(12f, 4.5f);
        Assert.True(RunUntil(() => Vector2.Distance(At, steven.transform.position) < 0.05f && DialogTests.State(steven) == "Idle", 5f));

        var far = new GameObject("Far").transform;
        far.position = new Vector3(30f, 20f);
        GM.C.CamFollow(far);
        Commands.Wait(3f);
        // The target sits at (30, 20), but the camera is held back and stops at (16, 9).
        Near(new Vector2(16f, 9f));

        GM.C.ResetCamFollow();
        DialogTests.Tap(17f, 4.5f);
        // Once Steven reaches room 1, a target at (-5, -5) stops the camera at (16, 0).
        Assert.True(RunUntil(() => GM.Z.currentNodeX == 1 && GM.state == GM.GameState.Game, 6f));
        far.position = new Vector3(-5f, -5f);
        GM.C.CamFollow(far);
        Commands.Wait(3f);
        Near(new Vector2(16f, 0f));
    }

    // Shake jitters and settles, punch knocks the view along its direction and back, zoom widens and resets, flash fades.
    [Fact]
    public void ShakePunchZoomAndFlash()
    {
        Enter();
        Commands.Wait(1f);
        var rest = At;
        GM.Z.ScreenShake(0.5f);
        Commands.Frame();
        float moved = Vector2.Distance(At, rest);
        Assert.True(moved > 0f && moved <= 0.2f, "shake " + moved);
        Commands.Wait(0.6f);
        Near(rest);

        GM.Z.ScreenPunch(0.4f, Vector3.left * 5f);
        Commands.Wait(0.2f);
        // 0.2 s into the 0.4 s punch, the view is 0.3 left of its rest position, checked to two
        // decimals.
        Assert.Equal(rest.x - 0.3f, At.x, 2);
        Commands.Wait(0.3f);
        Near(rest);

        GM.C.CamFollowZoomOut(1.5f);
        Commands.Wait(0.6f);
        // Zooming out by 1.5 turns the size of 4.5 into 6.75, and the reset brings it back to 4.5.
        Assert.Equal(6.75f, Camera.main.orthographicSize, 3);
        GM.C.CamFollowZoomReset();
        Commands.Wait(0.6f);
        Assert.Equal(4.5f, Camera.main.orthographicSize, 3);

        GM.C.CamFlash();
        // The flash starts at full alpha and has faded to 0 after 0.6 s.
        Assert.Equal(1f, Cam.flashImage.color.a);
        Commands.Wait(0.6f);
        Assert.Equal(0f, Cam.flashImage.color.a);
    }

    // Talk: FollowCamera on the lion, MoveCamera to (8, 4.5) (the dialog waits for it), Flash; Steven followed again after.
    [Fact]
    public void CutsceneCameraCommandsMoveTheCamera()
    {
        Enter();
        GM.D.ShowDialog("Talk", false);
        var lion = GameObject.Find("Lion").transform;
        // The waits follow the dialog in order: follow the lion, come near it, release the target,
        // then flash.
        Assert.True(RunUntil(() => Cam.target == lion, 2f), "FollowCamera did not follow the lion");
        Assert.True(RunUntil(() => Vector2.Distance(At, lion.position) < 0.3f, 3f));
        Assert.True(RunUntil(() => Cam.target == null, 3f));
        Assert.True(RunUntil(() => Cam.flashImage.color.a == 1f, 1f), "the dialog did not go on to Flash after the camera move");
        Near(new Vector2(8f, 4.5f));
        Assert.True(RunUntil(DialogTests.Finished, 3f));
        Assert.Equal(GM.C.Get(C.Steven).transform, Cam.target);
    }
}
