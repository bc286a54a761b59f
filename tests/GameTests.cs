// One short test a job, through the example's scene and the engine stand-in's frames, then the rules beneath.
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit makes a new instance for each test, so each test loads its own scene through the field
/// below.
/// </summary>
public class GameTests
{
    readonly Game Game = Game.Load();
    SubmarineScript Submarine => Game.Submarine;
    Vector3 World => Game.World.transform.position;
    PlayerScript Local => Game.HostConnection.identity.GetComponent<PlayerScript>();
    PlayerScript Remote => Game.RemoteConnection.identity.GetComponent<PlayerScript>();
    ParticleSystem.VelocityOverLifetimeModule Bubbles => Submarine.WaterParticlesObjects[0].GetComponent<ParticleSystem>().velocityOverLifetime;

    /// <summary>
    /// The mouse axes stay at zero; because the keys held become the keys held before, the same key
    /// given in two calls in a row counts as pressed only in the first.
    /// </summary>
    static void Frame(float deltaTime, params KeyCode[] keys)
    {
        Engine.SetInput(keys, 0, 0);
        Engine.Frame(deltaTime);
    }

    /// <summary>
    /// Every frame lasts 0.02 s with the same keys, so a key listed is pressed only on the first
    /// frame.
    /// </summary>
    static void Play(int frames, params KeyCode[] keys)
    {
        for (int i = 0; i < frames; i++) Frame(0.02f, keys);
    }

    [Fact]
    public void JoinSpawnsEachPlayerAtTheStartWithItsOwnCameraLocalOnlyForTheHost()
    {
        Assert.Equal(Game.Manager.start.position, Local.transform.position);
        Assert.Same(Local.transform, Local.CameraObject.transform.parent);
        Assert.True(Local.isLocalPlayer);
        Assert.False(Remote.isLocalPlayer);
    }

    [Fact]
    public void LeaveRemovesThePlayerOfTheClientThatLeft()
    {
        Game.Manager.OnServerDisconnect(Game.RemoteConnection);
        Assert.Equal(new[] { Game.HostConnection.identity }, GameObject.FindGameObjectsWithTag("Player"));
    }

    [Fact]
    public void WalkingAndLookingMoveTheLocalPlayerOnlyWhileNotSteering()
    {
        var start = Local.transform.position;
        // The test expects W to leave the player in place at first; one frame with G then hands
        // the keys to walking.
        Play(5, KeyCode.W);
        Assert.Equal(start, Local.transform.position);
        Play(1, KeyCode.G);
        Engine.SetInput(new[] { KeyCode.W }, 45, 10);
        Engine.Frame(0.02f);
        Play(50, KeyCode.W);
        // 0.2 units ahead, then turned 90 degrees right and 10 units that way; the camera tilted 20 degrees up.
        Assert.Equal(10, Local.transform.position.x - start.x, 3);
        Assert.Equal(0.2f, Local.transform.position.z - start.z, 3);
        Assert.Equal(0.342f, Local.CameraObject.transform.forward.y, 3);
    }

    [Fact]
    public void EscapeTogglesTheCursorLockAndFTheFlashlight()
    {
        Play(1, KeyCode.G);
        Play(1, KeyCode.Escape, KeyCode.F);
        // The empty frame releases both keys, so the next frame with them counts as a fresh press;
        // the two frames that follow count as one press, so each setting toggles once back.
        Play(1);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Local.FlashlightObject.activeSelf);
        Play(2, KeyCode.Escape, KeyCode.F);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Local.FlashlightObject.activeSelf);
    }

    [Fact]
    public void OnlyTheLocalCameraStaysTheMainCamera()
    {
        // One frame runs first, since the checks expect the remote camera's state to be set during
        // a frame.
        Play(1);
        Assert.False(Remote.CameraObject.GetComponent<Camera>().enabled);
        Assert.Equal(new[] { Local.CameraObject }, GameObject.FindGameObjectsWithTag("MainCamera"));
    }

    [Fact]
    public void SteeringMovesTheWorldOppositeTheSubUntilXStops()
    {
        Play(50, KeyCode.W, KeyCode.LeftShift);
        Play(1);
        Assert.Equal(0.51f, World.x, 3);
        Assert.Equal(-1, Submarine.CubeVelocityIndicator.transform.position.x, 3);
        Assert.Equal(1, Bubbles.x, 3);
        // X is pressed on one frame; the world then stays put over the five frames after.
        Play(1, KeyCode.X);
        var stopped = World;
        Play(5);
        Assert.Equal(stopped, World);
    }

    [Fact]
    public void BallastWaterShowsAtItsLevelBelowHalfFillAndLeakWaterFromHalf()
    {
        Play(1);
        Assert.False(Submarine.LeakWaterObject.activeSelf);
        // -11.5 is midway between the ballast ends at -12 and -11; -10.4 lies 0.6 above the leak
        // start at -11, three tenths of its 2-unit range.
        Assert.Equal(-11.5f, Submarine.BallastWaterObject.transform.position.y, 3);
        Play(20, KeyCode.LeftShift);
        Play(1);
        Assert.False(Submarine.BallastWaterObject.activeSelf);
        Assert.Equal(-10.4f, Submarine.LeakWaterObject.transform.position.y, 3);
    }

    [Fact]
    public void FillStaysWithinZeroAndOneAndTheWaterSwitchesAtHalf()
    {
        // Each frame with a key is followed by a frame of length zero before the check; the 2 s
        // frames would carry the fill well past either end.
        Frame(0.25f, KeyCode.LeftShift);
        Frame(0);
        Assert.True(Submarine.LeakWaterObject.activeSelf);
        Frame(0.01f, KeyCode.Space);
        Frame(0);
        Assert.True(Submarine.BallastWaterObject.activeSelf);
        Frame(2, KeyCode.LeftShift);
        Frame(0);
        // The same 19.75 is expected after a fill of 2 is sent by command, so both are expected to
        // end at the same bounded value.
        Assert.Equal(19.75f, Bubbles.z);
        Frame(2, KeyCode.Space);
        Frame(0);
        Assert.Equal(-5.25f, Bubbles.z);
    }

    [Fact]
    public void PressureFollowsTheDepthAsTheSubFloods()
    {
        Play(1);
        Assert.Equal(201.3f, Submarine.SubmarinePressureKpa, 1);
        Play(20, KeyCode.LeftShift);
        Assert.Equal(220.3f, Submarine.SubmarinePressureKpa, 1);
    }

    [Fact]
    public void PressureStaysAtOneAtmosphereAboveTheSurface()
    {
        Frame(1, KeyCode.Space);
        Frame(2);
        // 101.325 kPa is one standard atmosphere.
        Assert.Equal(101.325f, Submarine.SubmarinePressureKpa);
    }

    [Fact]
    public void ClientTakesTheServersStateAndTheServerTakesTheClients()
    {
        // The stub runs the call in this process at once; 0.75 is above half, so leak water is
        // expected, and 0.02 is the sent speed of 1 times one 0.02 s frame.
        Submarine.RpcGiveClientsTheAttributes(0.75f, new Vector3(1, 0, 0));
        Play(1, KeyCode.G);
        Assert.True(Submarine.LeakWaterObject.activeSelf);
        Assert.Equal(0.02f, World.x, 3);
        Submarine.CmdGiveServerTheAttributes(2, new Vector3(0, 0, 1));
        Play(1);
        Assert.Equal(19.75f, Bubbles.z);
        Assert.Equal(0.02f, World.z, 3);
    }

    [Fact]
    public void ServerDropsNaNOrInfiniteState()
    {
        // Each call carries one non-finite value; the checks expect the state to stay as loaded:
        // ballast water shown and the world at 0.
        Submarine.CmdGiveServerTheAttributes(float.PositiveInfinity, new Vector3(0, 0, 0));
        Submarine.CmdGiveServerTheAttributes(0.75f, new Vector3(float.NaN, 0, 0));
        Play(1, KeyCode.G);
        Assert.True(Submarine.BallastWaterObject.activeSelf);
        Assert.Equal(0, World.x);
    }

    [Fact]
    public void HologramMapIsASmallCopyOfTheTerrainWithTheSubMarked()
    {
        Frame(100, KeyCode.W);
        Frame(10);
        var table = Game.Marker.transform.parent;
        // Child 0 of the table is the marker made in Load, so the copied terrain is child 1.
        var copy = table.GetChild(1).GetComponent<Terrain>();
        Assert.Equal(new Vector3(3, 3, 3), copy.terrainData.size);
        // The original terrain is the first child of the world and keeps its 10000 size, so the
        // copy's terrain data is its own.
        Assert.Equal(10000, Game.World.transform.GetChild(0).GetComponent<Terrain>().terrainData.size.x);
        Assert.Equal(table.position, copy.transform.position);
        // The map is 3/10000 of the terrain, 0.0003, so -0.003 matches the submarine's depth of 10
        // and -0.3 matches 1000 units.
        Assert.Equal(-0.3f, Game.Marker.transform.localPosition.x, 4);
        Assert.Equal(-0.003f, Game.Marker.transform.localPosition.y, 4);
    }

    [Fact]
    public void UnderwaterTheFrameIsDrawnThroughTheUnderwaterMaterialWithTheTime()
    {
        Play(3);
        var view = Local.CameraObject.GetComponent<CameraScript>();
        Assert.Same(view.material, Local.CameraObject.GetComponent<Camera>().targetTexture.DrawnWith);
        // Time.time is the start of the current frame, so the third frame of 0.02 s starts at
        // 0.04.
        Assert.Equal(0.04f, view.material.GetFloat("_TimeFloat"), 3);
    }

    [Fact]
    public void FrameIsDrawnThroughTheMaterialForItsStateOrCopiedWithoutOne()
    {
        var view = Local.CameraObject.GetComponent<CameraScript>();
        Play(1);
        // The target texture is created on the first frame and kept after, so this reference sees
        // each later frame.
        var frame = Local.CameraObject.GetComponent<Camera>().targetTexture;
        view.material = null;
        Play(1);
        Assert.Null(frame.DrawnWith);
        view.IsCameraUnderwater = false;
        view.materialNotUnderwater = new Material();
        Play(1);
        Assert.Same(view.materialNotUnderwater, frame.DrawnWith);
        view.materialNotUnderwater = null;
        Play(1);
        Assert.Null(frame.DrawnWith);
    }

    [Fact]
    public void GTogglesSteeringOncePerPress()
    {
        // Holding G for three frames counts as one press; after the release, a fresh press toggles
        // steering back on.
        Play(3, KeyCode.G);
        Assert.False(Submarine.IsControllingSub);
        Play(1);
        Play(1, KeyCode.G);
        Assert.True(Submarine.IsControllingSub);
    }
}
