/*
 * Checks that starting the game builds the world, player, camera, audio and HUD, links them, and
 * adds nothing on a second build. It then checks that the player lands at the spawn, that trees
 * stop the player, and that quitting frees the ground material.
 */
using UnityEngine;
using Xunit;

public sealed class StartTests
{
    [Fact]
    public void TheSceneBuildsTheWholeGameOnce()
    {
        GameObject scene = Game.Start();

        ThirdPersonPlayer player = Game.Find<ThirdPersonPlayer>();
        Camera camera = Camera.main;
        Assert.NotNull(Game.Find<ProceduralWorld>());
        Assert.NotNull(camera.GetComponent<AudioListener>());
        // The orbit camera must follow the player's own transform.
        Assert.Same(player.transform, camera.GetComponent<OrbitCamera>().target);
        Assert.NotNull(player.Controller);
        Assert.NotNull(player.transform.Find("ProceduralCharacter").Find("LeftLegPivot"));
        Assert.NotNull(Game.Find<ProceduralNatureAudio>());
        Assert.NotNull(Game.Find<GameHUD>());

        // A second BuildGame must leave the object count unchanged.
        int objectCount = GameObject.Scene.Count;
        scene.GetComponent<LakeGameBootstrap>().BuildGame();
        Assert.Equal(objectCount, GameObject.Scene.Count);
    }

    [Fact]
    public void ThePlayerStandsAtTheSpawnWithAClearViewAndTreesBlockIt()
    {
        Game.Start();
        ThirdPersonPlayer player = Game.Find<ThirdPersonPlayer>();
        ProceduralWorld world = Game.Find<ProceduralWorld>();
        OrbitCamera orbit = Game.Find<OrbitCamera>();

        // A short run gives the player time to settle onto the ground before the spawn is checked.
        Game.Run("5");
        Assert.True(player.IsGrounded);
        Assert.True((player.transform.position - world.SuggestedPlayerSpawn).magnitude < 0.01f);
        // Nothing pulls the camera in from its start pose, about 7.29 from the focus.
        Assert.Equal(7.29f, (orbit.transform.position - player.transform.position - orbit.targetOffset).magnitude, 2);

        // Puts the player 3 short of a trunk, along the way W walks.
        Vector3 trunk = world.transform.Find("Tree 1").position;
        player.transform.position = trunk - Game.Flat(orbit.transform.forward).normalized * 3f;
        Game.Run("120:W");
        float gap = Game.Flat(trunk - player.transform.position).magnitude;
        // Walking from 3 away must stop between 0.5 and 1 short of the trunk.
        Assert.InRange(gap, 0.5f, 1f);

        Material grass = world.transform.Find("Ground").GetComponent<Renderer>().sharedMaterial;
        UnityPlayer.Quit();
        // Quitting must destroy the ground's shared material, so the reference now compares equal
        // to null.
        Assert.True(grass == null);
    }
}
