/*
 * Drives ThirdPersonPlayer with held keys and checks speed, heading, leg swing, jump height,
 * landing and the parameters fed to an added Animator.
 */
using UnityEngine;
using Xunit;

public sealed class PlayerTests
{
    private static float PlanarSpeed(ThirdPersonPlayer player) => Game.Flat(player.Velocity).magnitude;

    /// <summary>
    /// How far the left leg swings from hanging straight, in degrees.
    /// </summary>
    private static float LegSwing(ThirdPersonPlayer player)
    {
        float angle = player.transform.Find("ProceduralCharacter").Find("LeftLegPivot").localRotation.eulerAngles.x;
        // eulerAngles gives 0 to 360, so this folds it into the distance from 0: an angle of 350
        // gives 10.
        return Mathf.Min(angle, 360f - angle);
    }

    [Fact]
    public void WalksAndRunsTheWayTheCameraFacesAndStops()
    {
        Game.Start();
        ThirdPersonPlayer player = Game.Find<ThirdPersonPlayer>();
        Game.Run("10");
        Vector3 forward = Game.Flat(Camera.main.transform.forward).normalized;
        Vector3 start = player.transform.position;

        float swing = 0f;
        for (int frame = 0; frame < 60; frame++)
        {
            // One frame per run, so the leg swing can be sampled at every frame.
            Game.Run("1:W");
            swing = Mathf.Max(swing, LegSwing(player));
        }

        Assert.Equal(player.walkSpeed, PlanarSpeed(player), 3);
        Assert.True(swing > 10f);
        Vector3 moved = (player.transform.position - start).normalized;
        // A dot product of 1 with the camera's flat forward means both the movement and, below,
        // the facing follow the camera.
        Assert.Equal(1f, moved.x * forward.x + moved.z * forward.z, 3);
        Assert.Equal(1f, player.transform.forward.x * forward.x + player.transform.forward.z * forward.z, 3);

        Game.Run("30:W+LeftShift");
        Assert.Equal(player.runSpeed, PlanarSpeed(player), 3);

        Game.Run("60");
        Assert.Equal(0f, PlanarSpeed(player));
        // Sixty idle frames bring speed to exactly zero and the leg back within a degree of
        // hanging straight.
        Assert.True(LegSwing(player) < 1f);
    }

    [Fact]
    public void JumpsAboutJumpHeightFromTheGroundOnlyAndLands()
    {
        Game.Start();
        ThirdPersonPlayer player = Game.Find<ThirdPersonPlayer>();
        Game.Run("10");
        float ground = player.transform.position.y;

        // Space again ten frames into the jump, in the air, must not lift the player higher.
        float peak = 0f;
        for (int frame = 0; frame < 60; frame++)
        {
            // The frames between the two presses release Space, so the press at frame 10 counts as
            // a new key-down.
            Game.Run(frame == 0 || frame == 10 ? "1:Space" : "1");
            peak = Mathf.Max(peak, player.transform.position.y - ground);
        }

        Assert.InRange(peak, player.jumpHeight * 0.9f, player.jumpHeight * 1.05f);
        Assert.True(player.IsGrounded);
        // The player lands back at the starting height, to three decimals.
        Assert.Equal(ground, player.transform.position.y, 3);
    }

    [Fact]
    public void AnImportedModelsAnimatorGetsSpeedAndGrounded()
    {
        Game.Start();
        ThirdPersonPlayer player = Game.Find<ThirdPersonPlayer>();
        Animator animator = player.gameObject.AddComponent<Animator>();
        player.SetCharacterAnimator(animator);

        Game.Run("10");
        Assert.True(animator.GetBool("Grounded"));
        Assert.Equal(0f, animator.GetFloat("Speed"));

        Game.Run("10:W");
        float walking = animator.GetFloat("Speed");
        Game.Run("30:W");
        Assert.True(walking > 0f && animator.GetFloat("Speed") > walking);

        Game.Run("1:Space", "3");
        Assert.False(animator.GetBool("Grounded"));
    }
}
