/*
 * Checks OrbitCamera by measuring the camera's offset from the player's focus point as yaw, pitch
 * and distance after mouse, scroll, key, focus and collider input.
 */
using UnityEngine;
using Xunit;

public sealed class OrbitCameraTests
{
    private readonly OrbitCamera orbit;
    private readonly Transform player;

    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts a fresh game and runs ten
    /// frames before measuring.
    /// </summary>
    public OrbitCameraTests()
    {
        Game.Start();
        orbit = Game.Find<OrbitCamera>();
        player = Game.Find<ThirdPersonPlayer>().transform;
        Game.Run("10");
    }

    private Vector3 Offset => orbit.transform.position - player.position - orbit.targetOffset;
    /// <summary>
    /// Yaw is measured from the z axis toward x, and pitch is the offset's elevation above the
    /// ground plane, both in degrees.
    /// </summary>
    private float Yaw => Mathf.Atan2(Offset.x, Offset.z) * Mathf.Rad2Deg;
    private float Pitch => Mathf.Atan2(Offset.y, Game.Flat(Offset).magnitude) * Mathf.Rad2Deg;

    [Fact]
    public void TheMouseOrbitsWhileTheCursorIsLockedAndScrollZooms()
    {
        Assert.True(orbit.IsCursorLocked);
        float yaw = Yaw;
        float pitch = Pitch;
        Game.Run("1:MouseX=5+MouseY=-2", "30");
        Assert.Equal(yaw + 5f * orbit.horizontalSensitivity, Yaw, 1);
        // MouseY=-2 raises the pitch, so downward mouse motion tilts the camera up.
        Assert.Equal(pitch + 2f * orbit.verticalSensitivity, Pitch, 1);

        Game.Run("1:Scroll=1", "60");
        // 7.29 is taken as the distance before zooming, so one scroll step up brings the camera
        // zoomStep closer.
        Assert.Equal(7.29f - orbit.zoomStep, Offset.magnitude, 1);

        // Escape frees the cursor and the mouse no longer turns the camera; a click locks it again.
        Game.Run("1:Escape", "1:MouseX=5", "30");
        Assert.False(orbit.IsCursorLocked);
        // The yaw is still the one from the first turn, so the second MouseX had no effect.
        Assert.Equal(yaw + 5f * orbit.horizontalSensitivity, Yaw, 1);
        Game.Run("1:Mouse0");
        Assert.True(orbit.IsCursorLocked);

        Game.Run("1:Focus=off");
        Assert.False(orbit.IsCursorLocked);
    }

    [Fact]
    public void PitchAndZoomStayWithinTheirLimits()
    {
        // Both inputs overshoot, so only the clamps decide the result.
        Game.Run("1:MouseY=-100+Scroll=-10", "60");
        Assert.Equal(orbit.maximumPitch, Pitch, 1);
        Assert.Equal(orbit.maximumDistance, Offset.magnitude, 1);

        Game.Run("1:MouseY=100+Scroll=10", "60");
        Assert.Equal(orbit.minimumPitch, Pitch, 1);
        Assert.Equal(orbit.minimumDistance, Offset.magnitude, 1);
    }

    [Fact]
    public void AColliderBetweenPlayerAndCameraPullsTheCameraInFrontOfIt()
    {
        Vector3 focus = player.position + orbit.targetOffset;
        GameObject wall = GameObject.CreatePrimitive(PrimitiveType.Cube);
        wall.transform.position = focus + Offset * 0.5f;
        Game.Run("5");
        // The wall is centred halfway along the offset, so the camera must end at least half a
        // unit short of that, at most 3.145 from the focus.
        Assert.InRange(Offset.magnitude, 0.15f, 7.29f * 0.5f - 0.5f);
    }
}
