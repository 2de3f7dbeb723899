using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the lake shore from Unity primitives in its own Awake, under its own transform: the
/// ground, a lake in the middle, trees and rocks around it, and the sun. LakeGameBootstrap reads
/// SuggestedPlayerSpawn right after adding this component.
/// </summary>
[DisallowMultipleComponent]
[AddComponentMenu("Lake Walk/Procedural World")]
public sealed class ProceduralWorld : MonoBehaviour
{
    /// <summary>
    /// The ground is a square this wide with its top at y = 0. Its corners lie about 113 from the
    /// center, well inside the camera's far plane of 260.
    /// </summary>
    private const float GroundSize = 160f;
    private const float LakeRadius = 18f;
    /// <summary>
    /// Trees and rocks stand between these distances from the lake's center. The inner one keeps
    /// them off the water and off the shore walk that starts at the spawn.
    /// </summary>
    private const float ObstacleInnerRadius = 28f;
    private const float ObstacleOuterRadius = 72f;
    private const int TreeCount = 70;
    private const int RockCount = 30;

    private readonly List<Material> runtimeMaterials = new List<Material>();

    /// <summary>
    /// Where the player starts: on the ground's surface, on the shore, clear of trees and rocks.
    /// Set in Awake.
    /// </summary>
    public Vector3 SuggestedPlayerSpawn { get; private set; }

    private void Awake()
    {
        // LakeGameBootstrap puts the camera at spawn + (6.5, 3.8, -2.2), looking back at the
        // player along (-6.5, 0, 2.2). From this spawn on the shore the lake's center lies 16
        // ahead and 20 to the left along that view, so the first view looks over the player onto
        // the lake, and walking straight ahead follows the shore about 2 from the water.
        Vector3 spawnOffset = new Vector3(21.6f, 0f, 13.8f);
        SuggestedPlayerSpawn = transform.position + spawnOffset;

        Material grass = CreateMaterial("Grass", new Color32(92, 128, 70, 255));
        Material water = CreateMaterial("Water", new Color32(52, 108, 128, 255));
        Material bark = CreateMaterial("Bark", new Color32(86, 62, 44, 255));
        Material leaves = CreateMaterial("Leaves", new Color32(58, 104, 60, 255));
        Material stone = CreateMaterial("Stone", new Color32(128, 126, 118, 255));

        CreatePart("Ground", PrimitiveType.Cube, transform, new Vector3(0f, -0.5f, 0f), new Vector3(GroundSize, 1f, GroundSize), grass);

        // A flat disc just above the ground. Its collider is removed as ThirdPersonPlayer.CreatePart
        // removes its own, so the water neither holds the player up nor blocks it.
        Transform lake = CreatePart("Lake", PrimitiveType.Cylinder, transform, new Vector3(0f, 0.03f, 0f), new Vector3(LakeRadius * 2f, 0.02f, LakeRadius * 2f), water);
        Collider lakeCollider = lake.GetComponent<Collider>();
        lakeCollider.enabled = false;
        Destroy(lakeCollider);

        // A fixed seed places the trees and rocks the same way on every run.
        System.Random random = new System.Random(41017);
        Vector3 cameraStart = spawnOffset + new Vector3(6.5f, 0f, -2.2f);
        for (int index = 0; index < TreeCount + RockCount; index++)
        {
            Vector3 position = PickObstaclePosition(random, spawnOffset, cameraStart);
            float size = (float)random.NextDouble();
            if (index < TreeCount)
            {
                // The crown's lowest point, trunkHeight - crownSize / 4, is at least 2.15 high,
                // above the player's 2, so only the trunk stops the player.
                float trunkHeight = Mathf.Lerp(3f, 4.2f, size);
                float crownSize = Mathf.Lerp(2.4f, 3.4f, size);
                Transform tree = new GameObject("Tree " + (index + 1)).transform;
                tree.SetParent(transform, false);
                tree.localPosition = position;
                CreatePart("Trunk", PrimitiveType.Cylinder, tree, new Vector3(0f, trunkHeight * 0.5f, 0f), new Vector3(0.4f, trunkHeight * 0.5f, 0.4f), bark);
                CreatePart("Crown", PrimitiveType.Sphere, tree, new Vector3(0f, trunkHeight + crownSize * 0.25f, 0f), new Vector3(crownSize, crownSize, crownSize), leaves);
            }
            else
            {
                // A flattened, partly sunken sphere whose top, half its size, is at least 0.4
                // high: more than the player can step onto.
                float rockSize = Mathf.Lerp(0.8f, 2f, size);
                Transform rock = CreatePart("Rock " + (index + 1 - TreeCount), PrimitiveType.Sphere, transform, position + new Vector3(0f, rockSize * 0.15f, 0f), new Vector3(rockSize * 1.3f, rockSize * 0.7f, rockSize), stone);
                rock.localRotation = Quaternion.Euler(0f, (float)random.NextDouble() * 360f, 0f);
            }
        }

        GameObject sunObject = new GameObject("Sun");
        sunObject.transform.SetParent(transform, false);
        sunObject.transform.localRotation = Quaternion.Euler(50f, -30f, 0f);
        Light sun = sunObject.AddComponent<Light>();
        sun.type = LightType.Directional;
        sun.color = new Color(1f, 0.95f, 0.84f);
        sun.intensity = 1.1f;
    }

    /// <summary>
    /// A random point in the ring around the lake. Points too close to the line from the spawn to
    /// the camera's start are drawn again, so the first view is clear.
    /// </summary>
    private static Vector3 PickObstaclePosition(System.Random random, Vector3 spawn, Vector3 cameraStart)
    {
        float viewLength = (cameraStart - spawn).magnitude;
        while (true)
        {
            float angle = (float)random.NextDouble() * 2f * Mathf.PI;
            float radius = Mathf.Lerp(ObstacleInnerRadius, ObstacleOuterRadius, (float)random.NextDouble());
            Vector3 position = new Vector3(Mathf.Cos(angle) * radius, 0f, Mathf.Sin(angle) * radius);
            // Points whose distances to both ends add up to less than the line plus 4 lie in an
            // ellipse around it: at least 2 beyond either end and about 4.2 to either side.
            if ((position - spawn).magnitude + (position - cameraStart).magnitude >= viewLength + 4f)
            {
                return position;
            }
        }
    }

    private Material CreateMaterial(string materialName, Color color)
    {
        // The same shaders, in the same order, as ThirdPersonPlayer.CreateMaterial.
        Shader shader = Shader.Find("QuietLake/LitColor");
        if (shader == null)
        {
            shader = Shader.Find("Standard");
        }

        if (shader == null)
        {
            shader = Shader.Find("Legacy Shaders/Diffuse");
        }

        Material material = new Material(shader) { name = "Runtime " + materialName, color = color };
        // Tracked so OnDestroy can free these materials.
        runtimeMaterials.Add(material);
        return material;
    }

    /// <summary>
    /// A primitive, keeping its collider, placed under parent.
    /// </summary>
    private static Transform CreatePart(string partName, PrimitiveType type, Transform parent, Vector3 localPosition, Vector3 localScale, Material material)
    {
        GameObject part = GameObject.CreatePrimitive(type);
        part.name = partName;
        part.transform.SetParent(parent, false);
        part.transform.localPosition = localPosition;
        part.transform.localScale = localScale;
        part.GetComponent<Renderer>().sharedMaterial = material;
        return part.transform;
    }

    private void OnDestroy()
    {
        for (int index = 0; index < runtimeMaterials.Count; index++)
        {
            if (runtimeMaterials[index] != null)
            {
                Destroy(runtimeMaterials[index]);
            }
        }
    }
}
