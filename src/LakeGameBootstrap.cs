/*
 * Builds the scene from code on Awake: a procedural world, a camera, a character-controller
 * player, an orbit camera aimed at that player, and an object carrying ambient audio and the HUD,
 * all parented under this object. The world comes first because its suggested spawn point places
 * both the camera and the player.
 */
using UnityEngine;

/// <summary>
/// Runs this Awake ahead of scripts with default execution order.
/// </summary>
[DefaultExecutionOrder(-1000)]
[DisallowMultipleComponent]
public sealed class LakeGameBootstrap : MonoBehaviour
{
    /// <summary>
    /// Stops a second build when the context menu entry is used after Awake has already run.
    /// </summary>
    private bool built;

    private void Awake()
    {
        BuildGame();
    }

    [ContextMenu("Build Game")]
    public void BuildGame()
    {
        if (built)
        {
            return;
        }

        built = true;
        Application.targetFrameRate = 60;
        // targetFrameRate is ignored while vSyncCount is nonzero, so vsync is turned off for the
        // 60 fps cap to take effect.
        QualitySettings.vSyncCount = 0;

        GameObject worldObject = new GameObject("Procedural World");
        worldObject.transform.SetParent(transform, false);
        ProceduralWorld world = worldObject.AddComponent<ProceduralWorld>();
        Vector3 spawnPosition = world.SuggestedPlayerSpawn;

        Camera mainCamera = CreateCamera(spawnPosition);
        // The camera is created before the player because the player receives its transform
        // through SetMovementCamera. OrbitCamera is added afterwards so it can be handed the
        // player as its target.
        ThirdPersonPlayer player = CreatePlayer(spawnPosition, mainCamera.transform);
        mainCamera.gameObject.AddComponent<OrbitCamera>().SetTarget(player.transform);

        GameObject experienceObject = new GameObject("Sound and Interface");
        experienceObject.transform.SetParent(transform, false);
        experienceObject.AddComponent<ProceduralNatureAudio>();
        experienceObject.AddComponent<GameHUD>();

        // Pushes the transform positions set above into the physics scene before the first
        // simulation step.
        Physics.SyncTransforms();
    }

    private Camera CreateCamera(Vector3 spawnPosition)
    {
        GameObject cameraObject = new GameObject("Third Person Camera");
        cameraObject.transform.SetParent(transform, false);
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = spawnPosition + new Vector3(6.5f, 3.8f, -2.2f);
        cameraObject.transform.LookAt(spawnPosition + Vector3.up * 1.25f);

        Camera camera = cameraObject.AddComponent<Camera>();
        camera.fieldOfView = 58f;
        camera.nearClipPlane = 0.08f;
        camera.farClipPlane = 260f;
        camera.allowHDR = true;
        camera.allowMSAA = true;
        // Falls back to the solid background colour when no skybox material is set.
        camera.clearFlags = RenderSettings.skybox != null ? CameraClearFlags.Skybox : CameraClearFlags.SolidColor;
        camera.backgroundColor = new Color(0.52f, 0.67f, 0.72f);
        cameraObject.AddComponent<AudioListener>();
        return camera;
    }

    private ThirdPersonPlayer CreatePlayer(Vector3 spawnPosition, Transform movementCamera)
    {
        GameObject playerObject = new GameObject("Player");
        playerObject.transform.SetParent(transform, false);
        playerObject.transform.position = spawnPosition;

        CharacterController controller = playerObject.AddComponent<CharacterController>();
        controller.height = 2f;
        controller.radius = 0.32f;
        // With height 2, a centre one unit up puts the capsule's bottom at the object's origin.
        controller.center = Vector3.up;

        ThirdPersonPlayer player = playerObject.AddComponent<ThirdPersonPlayer>();
        player.SetMovementCamera(movementCamera);
        return player;
    }
}
