/*
 * Drives a character from keyboard input through a CharacterController each frame. Update reads
 * WASD or arrow keys, turns them into a flat camera-relative direction, eases planar velocity
 * toward walk or run speed, turns the body toward the motion, applies jump and gravity, then makes
 * one Move call. Planar speed, divided by runSpeed, drives both an imported Animator (Speed and
 * Grounded) and a body built from cubes whose arm and leg pivots swing while its root bobs. Awake
 * must run first: it caches the controller, sizes it, finds a camera and builds or finds the
 * visual rig. Materials it generates are listed and destroyed with the component in play mode.
 */
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(CharacterController))]
public sealed class ThirdPersonPlayer : MonoBehaviour
{
    /// <summary>
    /// Speeds are in units per second. OnValidate raises runSpeed to at least walkSpeed.
    /// </summary>
    [Header("Movement")]
    [Min(0.1f)]
    public float walkSpeed = 3.2f;
    [Min(0.1f)]
    public float runSpeed = 6.0f;
    [Min(0.1f)]
    public float acceleration = 18.0f;
    [Range(0, 1)]
    public float airControl = 0.45f;
    [Min(0.01f)]
    public float rotationSmoothTime = 0.09f;
    [Tooltip("Camera whose forward direction defines WASD movement. Camera.main is used when empty.")]
    public Transform movementCamera;

    [Header("Jumping")]
    [Min(0)]
    public float jumpHeight = 1.25f;
    public float gravity = -25.0f;
    /// <summary>
    /// Small downward speed held while grounded, so each Move still presses into the floor and
    /// isGrounded stays true on the next frame.
    /// </summary>
    public float groundedPull = -2.0f;
    /// <summary>
    /// Lowest vertical speed allowed. OnValidate keeps it at or below groundedPull.
    /// </summary>
    public float terminalVelocity = -45.0f;

    [Header("Character Controller")]
    [Min(0.5f)]
    public float controllerHeight = 2.0f;
    [Min(0.05f)]
    public float controllerRadius = 0.32f;
    [Range(0, 1)]
    public float stepOffset = 0.30f;
    [Range(0, 90)]
    public float slopeLimit = 50.0f;

    [Header("Character Visual")]
    [Tooltip("Emergency fallback only. The permanent scene uses the included Mixamo Leonard model.")]
    public bool createProceduralCharacter = true;
    [Tooltip("Imported model used as the visible character.")]
    public Transform visualRoot;

    [Header("Character Animation")]
    [Tooltip("Animator of the imported character model. The permanent-scene baker assigns it automatically.")]
    public Animator characterAnimator;

    private CharacterController controller;
    private readonly List<Material> runtimeMaterials = new List<Material>();
    private Vector3 planarVelocity;
    private float verticalVelocity;
    private float turnVelocity;
    [SerializeField]
    [HideInInspector]
    private bool ownsProceduralVisual;
    /// <summary>
    /// Rest local position of the visual root. The walking bob is added on top of it.
    /// </summary>
    private Vector3 visualBasePosition;
    private Transform leftArmPivot;
    private Transform rightArmPivot;
    private Transform leftLegPivot;
    private Transform rightLegPivot;
    /// <summary>
    /// Stride phase in radians. It only advances while the character is moving.
    /// </summary>
    private float walkCycle;

    public CharacterController Controller => controller;
    public Vector3 Velocity => planarVelocity + (Vector3.up * verticalVelocity);
    /// <summary>
    /// With the default values, walking at full input gives 3.2 / 6.0 ≈ 0.53 and running gives 1.
    /// </summary>
    public float NormalizedSpeed => runSpeed > 0.0f ? Mathf.Clamp01(planarVelocity.magnitude / runSpeed) : 0.0f;
    public bool IsGrounded => controller != null && controller.isGrounded;

    private void Awake()
    {
        controller = GetComponent<CharacterController>();
        ApplyControllerSettings();

        if (movementCamera == null && Camera.main != null)
            movementCamera = Camera.main.transform;

        if (createProceduralCharacter && visualRoot == null)
            EnsureProceduralVisual();

        // The pivots are looked up by name so that a figure built earlier is animated again. The
        // Animator search includes inactive children.
        if (visualRoot != null)
        {
            visualBasePosition = visualRoot.localPosition;
            CacheProceduralRig();

            if (characterAnimator == null)
                characterAnimator = visualRoot.GetComponentInChildren<Animator>(true);
        }
    }

    private void Update()
    {
        // The camera is checked again every frame because Camera.main may not exist yet when Awake
        // runs.
        if (movementCamera == null && Camera.main != null)
            movementCamera = Camera.main.transform;

        Vector2 input = ReadMovementInput();
        Vector3 direction = GetCameraRelativeDirection(input);
        bool running = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        // Input is clamped to length 1, so W+D still targets full speed and no keys targets 0.
        float maxSpeed = (running ? runSpeed : walkSpeed) * input.magnitude;
        float control = controller.isGrounded ? 1.0f : airControl;
        Vector3 target = direction * maxSpeed;
        // With the defaults at 60 fps, each step is 18 × 1 × 0.0167 ≈ 0.3, so reaching walk speed
        // from rest takes about 11 frames.
        planarVelocity = Vector3.MoveTowards(planarVelocity, target, acceleration * control * Time.deltaTime);

        // The body only turns while there is input, so it keeps facing its last direction after
        // the keys are released.
        if (direction.sqrMagnitude > 0.001f)
        {
            // Atan2(x, z) measures yaw from +Z: forward is 0° and +X is 90°.
            float targetAngle = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
            float smoothedAngle = Mathf.SmoothDampAngle(
                transform.eulerAngles.y,
                targetAngle,
                ref turnVelocity,
                rotationSmoothTime);
            transform.rotation = Quaternion.Euler(0.0f, smoothedAngle, 0.0f);
        }

        // Clears fall speed built up before landing, so walking off a ledge later starts from
        // groundedPull.
        if (controller.isGrounded && verticalVelocity < 0.0f)
            verticalVelocity = groundedPull;

        if (controller.isGrounded && Input.GetKeyDown(KeyCode.Space))
            verticalVelocity = Mathf.Sqrt(jumpHeight * -2.0f * gravity);

        // Gravity is added after the jump impulse, so the jump frame already loses one step of
        // speed. The result never drops below terminalVelocity.
        verticalVelocity = Mathf.Max(verticalVelocity + (gravity * Time.deltaTime), terminalVelocity);
        // Exactly one Move per frame, so isGrounded reflects this move when it is read next frame.
        controller.Move((planarVelocity + (Vector3.up * verticalVelocity)) * Time.deltaTime);
        UpdateImportedCharacterAnimation();
        AnimateProceduralCharacter();
    }

    public void SetMovementCamera(Transform cameraTransform)
    {
        movementCamera = cameraTransform;
    }

    public void SetCharacterAnimator(Animator animator)
    {
        characterAnimator = animator;
    }

    /// <summary>
    /// Can also run from the context menu in edit mode. In that case CreatePart removes colliders
    /// with DestroyImmediate.
    /// </summary>
    [ContextMenu("Create Procedural Character")]
    public void EnsureProceduralVisual()
    {
        if (visualRoot == null)
            BuildProceduralCharacter();

        if (visualRoot != null)
        {
            visualBasePosition = visualRoot.localPosition;
            CacheProceduralRig();
        }
    }

    /// <summary>
    /// After this is called, OnDestroy no longer destroys the generated materials, and the
    /// renderers keep using them.
    /// </summary>
    public void ReleaseGeneratedMaterialOwnership()
    {
        runtimeMaterials.Clear();
    }

    /// <summary>
    /// Radius and step offset are kept below half the height. For example, height 0.5 limits the
    /// radius to 0.245. Skin width is 10% of the radius with a 0.01 floor: 0.32 gives 0.032.
    /// minMoveDistance is 0 so tiny moves such as groundedPull × deltaTime are not skipped.
    /// </summary>
    public void ApplyControllerSettings()
    {
        if (controller == null)
            controller = GetComponent<CharacterController>();

        controller.height = controllerHeight;
        controller.radius = Mathf.Min(controllerRadius, controllerHeight * 0.49f);
        controller.center = Vector3.up * (controllerHeight * 0.5f);
        controller.stepOffset = Mathf.Min(stepOffset, controllerHeight * 0.49f);
        controller.slopeLimit = slopeLimit;
        controller.skinWidth = Mathf.Max(0.01f, controller.radius * 0.1f);
        controller.minMoveDistance = 0.0f;
    }

    private static Vector2 ReadMovementInput()
    {
        float horizontal = 0.0f;
        float vertical = 0.0f;

        // Pressing opposite keys together cancels them to 0 on that axis.
        if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
            horizontal -= 1.0f;
        if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
            horizontal += 1.0f;
        if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
            vertical -= 1.0f;
        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
            vertical += 1.0f;

        return Vector2.ClampMagnitude(new Vector2(horizontal, vertical), 1.0f);
    }

    /// <summary>
    /// Projects the camera axes onto the ground plane. If there is no camera, world axes are used
    /// instead.
    /// </summary>
    private Vector3 GetCameraRelativeDirection(Vector2 input)
    {
        Vector3 forward = movementCamera != null ? movementCamera.forward : Vector3.forward;
        Vector3 right = movementCamera != null ? movementCamera.right : Vector3.right;
        forward.y = 0.0f;
        right.y = 0.0f;
        // When the camera looks straight down, its flattened forward is almost zero, so world
        // forward is used.
        forward = forward.sqrMagnitude > 0.001f ? forward.normalized : Vector3.forward;
        right = right.sqrMagnitude > 0.001f ? right.normalized : Vector3.right;

        Vector3 result = (forward * input.y) + (right * input.x);
        // The result is normalized only when it is longer than 1, so partial input keeps a shorter
        // length.
        return result.sqrMagnitude > 1.0f ? result.normalized : result;
    }

    /// <summary>
    /// Each limb is parented to a pivot at the shoulder or hip. Rotating the pivot then swings the
    /// whole limb, including its hand or shoe, around that joint.
    /// </summary>
    private void BuildProceduralCharacter()
    {
        GameObject root = new GameObject("ProceduralCharacter");
        visualRoot = root.transform;
        visualRoot.SetParent(transform, false);
        ownsProceduralVisual = true;

        Material skin = CreateMaterial("Skin", new Color32(224, 174, 126, 255));
        Material jacket = CreateMaterial("Jacket", new Color32(54, 114, 122, 255));
        Material trousers = CreateMaterial("Trousers", new Color32(49, 61, 78, 255));
        Material shoes = CreateMaterial("Shoes", new Color32(47, 36, 29, 255));
        Material hair = CreateMaterial("Hair", new Color32(71, 49, 32, 255));

        CreatePart("Hips", visualRoot, new Vector3(0, 0.91f, 0), new Vector3(0.48f, 0.24f, 0.30f), trousers);
        CreatePart("Torso", visualRoot, new Vector3(0, 1.34f, 0), new Vector3(0.62f, 0.66f, 0.34f), jacket);
        CreatePart("Neck", visualRoot, new Vector3(0, 1.73f, 0), new Vector3(0.18f, 0.16f, 0.17f), skin);
        CreatePart("Head", visualRoot, new Vector3(0, 1.96f, 0), new Vector3(0.38f, 0.42f, 0.36f), skin);
        CreatePart("Hair", visualRoot, new Vector3(0, 2.16f, -0.015f), new Vector3(0.41f, 0.12f, 0.39f), hair);
        CreatePart("Nose", visualRoot, new Vector3(0, 1.96f, 0.205f), new Vector3(0.08f, 0.09f, 0.10f), skin);

        leftArmPivot = CreatePivot("LeftArmPivot", visualRoot, new Vector3(-0.41f, 1.63f, 0));
        rightArmPivot = CreatePivot("RightArmPivot", visualRoot, new Vector3(0.41f, 1.63f, 0));
        CreatePart("LeftArm", leftArmPivot, new Vector3(0, -0.29f, 0), new Vector3(0.18f, 0.58f, 0.20f), jacket);
        CreatePart("RightArm", rightArmPivot, new Vector3(0, -0.29f, 0), new Vector3(0.18f, 0.58f, 0.20f), jacket);
        CreatePart("LeftHand", leftArmPivot, new Vector3(0, -0.62f, 0), new Vector3(0.17f, 0.16f, 0.18f), skin);
        CreatePart("RightHand", rightArmPivot, new Vector3(0, -0.62f, 0), new Vector3(0.17f, 0.16f, 0.18f), skin);

        leftLegPivot = CreatePivot("LeftLegPivot", visualRoot, new Vector3(-0.16f, 0.84f, 0));
        rightLegPivot = CreatePivot("RightLegPivot", visualRoot, new Vector3(0.16f, 0.84f, 0));
        CreatePart("LeftLeg", leftLegPivot, new Vector3(0, -0.34f, 0), new Vector3(0.25f, 0.68f, 0.27f), trousers);
        CreatePart("RightLeg", rightLegPivot, new Vector3(0, -0.34f, 0), new Vector3(0.25f, 0.68f, 0.27f), trousers);
        CreatePart("LeftShoe", leftLegPivot, new Vector3(0, -0.72f, 0.08f), new Vector3(0.27f, 0.14f, 0.43f), shoes);
        CreatePart("RightShoe", rightLegPivot, new Vector3(0, -0.72f, 0.08f), new Vector3(0.27f, 0.14f, 0.43f), shoes);
    }

    /// <summary>
    /// Any visual root with all four pivot names as direct children counts as procedural. This
    /// turns on the limb swinging for it.
    /// </summary>
    private void CacheProceduralRig()
    {
        if (visualRoot == null)
            return;

        leftArmPivot = visualRoot.Find("LeftArmPivot");
        rightArmPivot = visualRoot.Find("RightArmPivot");
        leftLegPivot = visualRoot.Find("LeftLegPivot");
        rightLegPivot = visualRoot.Find("RightLegPivot");

        // All four pivots must be present, because AnimateProceduralCharacter needs every one of
        // them.
        if (leftArmPivot != null && rightArmPivot != null && leftLegPivot != null && rightLegPivot != null)
            ownsProceduralVisual = true;
    }

    /// <summary>
    /// Tries three shaders in order and uses the first one found. Glossiness and metallic are set
    /// to zero only when the shader has those properties.
    /// </summary>
    private Material CreateMaterial(string materialName, Color color)
    {
        Shader shader = Shader.Find("QuietLake/LitColor");
        if (shader == null)
            shader = Shader.Find("Standard");
        if (shader == null)
            shader = Shader.Find("Legacy Shaders/Diffuse");

        Material material = new Material(shader) { name = "Runtime " + materialName, color = color };
        if (material.HasProperty("_Glossiness"))
            material.SetFloat("_Glossiness", 0.0f);
        if (material.HasProperty("_Metallic"))
            material.SetFloat("_Metallic", 0.0f);

        runtimeMaterials.Add(material);
        return material;
    }

    private static Transform CreatePivot(string pivotName, Transform parent, Vector3 localPosition)
    {
        Transform pivot = new GameObject(pivotName).transform;
        pivot.SetParent(parent, false);
        pivot.localPosition = localPosition;
        return pivot;
    }

    /// <summary>
    /// Makes a cube, names it, places and scales it under the parent, and assigns the given
    /// material.
    /// </summary>
    private static Transform CreatePart(string partName, Transform parent, Vector3 localPosition, Vector3 localScale, Material material)
    {
        GameObject part = GameObject.CreatePrimitive(PrimitiveType.Cube);
        part.name = partName;
        part.transform.SetParent(parent, false);
        part.transform.localPosition = localPosition;
        part.transform.localScale = localScale;

        Collider collider = part.GetComponent<Collider>();
        if (collider != null)
        {
            // The collider is disabled first so it stops colliding right away, since Destroy only
            // takes effect at the end of the frame. Edit mode needs DestroyImmediate.
            collider.enabled = false;
            if (Application.isPlaying)
            {
                Destroy(collider);
            }
            else
            {
                DestroyImmediate(collider);
            }
        }

        // sharedMaterial lets every part of one color use the same listed material instead of
        // getting its own copy per renderer.
        part.GetComponent<Renderer>().sharedMaterial = material;
        return part.transform;
    }

    private void AnimateProceduralCharacter()
    {
        if (!ownsProceduralVisual || visualRoot == null || leftArmPivot == null || rightArmPivot == null || leftLegPivot == null || rightLegPivot == null)
            return;

        float speed = NormalizedSpeed;
        // A squared magnitude of 0.04 means planar speed must exceed 0.2 units per second.
        bool moving = planarVelocity.sqrMagnitude > 0.04f;
        if (moving)
            walkCycle += Time.deltaTime * Mathf.Lerp(6.0f, 11.0f, speed);

        // Swing amplitude goes from 18° to 48°. Each arm swings opposite its same-side leg, and
        // left swings opposite right.
        float swing = (moving ? Mathf.Sin(walkCycle) : 0.0f) * Mathf.Lerp(18.0f, 48.0f, speed);
        // Smoothing factor that does not depend on frame rate. At 60 fps it is 1 − e^−0.2 ≈ 0.18
        // per frame.
        float respond = 1.0f - Mathf.Exp(-12.0f * Time.deltaTime);
        leftArmPivot.localRotation = Quaternion.Slerp(leftArmPivot.localRotation, Quaternion.Euler(-swing, 0.0f, 0.0f), respond);
        rightArmPivot.localRotation = Quaternion.Slerp(rightArmPivot.localRotation, Quaternion.Euler(swing, 0.0f, 0.0f), respond);
        leftLegPivot.localRotation = Quaternion.Slerp(leftLegPivot.localRotation, Quaternion.Euler(swing, 0.0f, 0.0f), respond);
        rightLegPivot.localRotation = Quaternion.Slerp(rightLegPivot.localRotation, Quaternion.Euler(-swing, 0.0f, 0.0f), respond);

        // Taking the absolute value of the sine at double frequency lifts the body once per
        // footstep and never below the rest position. There is no bob while airborne.
        float bob = moving && controller.isGrounded ? Mathf.Abs(Mathf.Sin(walkCycle * 2.0f)) * Mathf.Lerp(0.015f, 0.05f, speed) : 0.0f;
        Vector3 targetPosition = visualBasePosition + (Vector3.up * bob);
        visualRoot.localPosition = Vector3.Lerp(visualRoot.localPosition, targetPosition, respond);
    }

    private void UpdateImportedCharacterAnimation()
    {
        if (characterAnimator == null)
            return;
        // The Speed value is damped over 0.12 s. The Animator controller needs parameters named
        // Speed and Grounded.
        characterAnimator.SetFloat("Speed", NormalizedSpeed, 0.12f, Time.deltaTime);
        characterAnimator.SetBool("Grounded", controller.isGrounded);
    }

    private void OnValidate()
    {
        // Keeps gravity and the grounded pull negative, so the square root in the jump has a
        // positive argument.
        runSpeed = Mathf.Max(runSpeed, walkSpeed);
        gravity = Mathf.Min(gravity, -0.01f);
        groundedPull = Mathf.Min(groundedPull, -0.01f);
        terminalVelocity = Mathf.Min(terminalVelocity, groundedPull);
        if (Application.isPlaying && controller != null)
            ApplyControllerSettings();
    }

    private void OnDestroy()
    {
        // Destroy is only used in play mode, so materials are left alone when the component is
        // removed in edit mode.
        if (!Application.isPlaying)
            return;

        for (int index = 0; index < runtimeMaterials.Count; index++)
        {
            if (runtimeMaterials[index] != null)
                Destroy(runtimeMaterials[index]);
        }
    }
}
