/*
 * Third-person orbit rig. While the cursor is locked, mouse movement changes yaw and pitch; the
 * scroll wheel sets a target distance. Start picks a target, derives the first orbit from the
 * camera's current placement when that is near the allowed range, and locks the cursor. Each
 * LateUpdate smooths the focus point and distance, pulls the camera in front of obstacles with a
 * sphere cast, and aims back at the focus. Escape or losing window focus frees the cursor, and a
 * left click locks it again.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(Camera))]
public sealed class OrbitCamera : MonoBehaviour
{
    [Header("Target")]
    [Tooltip("Object followed by the camera. A ThirdPersonPlayer is found automatically when empty.")]
    public Transform target;
    public Vector3 targetOffset = new Vector3(0f, 1.35f, 0f);
    [Min(0f)] public float followSmoothTime = 0.035f;

    [Header("Orbit")]
    [Min(0.01f)] public float horizontalSensitivity = 3f;
    [Min(0.01f)] public float verticalSensitivity = 2.4f;
    [Range(-89f, 89f)] public float minimumPitch = -15f;
    [Range(-89f, 89f)] public float maximumPitch = 65f;
    public float defaultYaw;
    public float defaultPitch = 18f;

    [Header("Zoom")]
    [Min(0.1f)] public float distance = 5f;
    [Min(0.1f)] public float minimumDistance = 2f;
    [Min(0.1f)] public float maximumDistance = 8f;
    [Min(0.01f)] public float zoomStep = 0.8f;
    [Min(0f)] public float zoomSmoothTime = 0.08f;

    [Header("Collision")]
    public bool avoidObstacles = true;
    public LayerMask collisionMask = ~0;
    [Min(0.01f)] public float collisionRadius = 0.22f;
    [Min(0f)] public float collisionPadding = 0.08f;

    [Header("Cursor")]
    public bool lockCursorOnStart = true;

    /// <summary>
    /// Reused by the sphere cast so no array is allocated per frame. At most 24 hits are reported.
    /// </summary>
    private readonly RaycastHit[] collisionHits = new RaycastHit[24];

    private float yaw;
    private float pitch;
    private float currentDistance;
    private float zoomVelocity;
    private Vector3 focusPoint;
    private Vector3 focusVelocity;
    /// <summary>
    /// While false, the next update snaps focusPoint to the target instead of smoothing from a
    /// stale position. SetTarget clears it.
    /// </summary>
    private bool focusInitialized;

    public bool IsCursorLocked => Cursor.lockState == CursorLockMode.Locked;

    private void Start()
    {
        FindTargetIfNeeded();
        InitializeOrbit();
        SetCursorLocked(lockCursorOnStart);
    }

    /// <summary>
    /// Running in LateUpdate lets the camera follow a target that already moved in this frame's
    /// Update.
    /// </summary>
    private void LateUpdate()
    {
        FindTargetIfNeeded();
        HandleCursor();
        HandleOrbitInput();

        if (target == null)
        {
            return;
        }

        Vector3 followPoint = target.position + targetOffset;

        if (!focusInitialized)
        {
            focusPoint = followPoint;
            focusInitialized = true;
        }
        else if (followSmoothTime <= 0f)
        {
            focusPoint = followPoint;
        }
        else
        {
            focusPoint = Vector3.SmoothDamp(focusPoint, followPoint, ref focusVelocity, followSmoothTime, Mathf.Infinity, Time.deltaTime);
        }

        currentDistance = zoomSmoothTime <= 0f
            ? distance
            : Mathf.SmoothDamp(currentDistance, distance, ref zoomVelocity, zoomSmoothTime);

        Quaternion orbitRotation = Quaternion.Euler(pitch, yaw, 0f);
        // Rotating Vector3.back by a positive pitch raises it, so positive pitch puts the camera
        // above the focus looking down. The default of 18 gives a slight top-down view.
        Vector3 direction = orbitRotation * Vector3.back;
        float safeDistance = avoidObstacles
            ? ResolveCollisionDistance(focusPoint, direction, currentDistance)
            : currentDistance;

        Vector3 cameraPosition = focusPoint + direction * safeDistance;
        Quaternion cameraRotation = Quaternion.LookRotation(focusPoint - cameraPosition, Vector3.up);
        transform.SetPositionAndRotation(cameraPosition, cameraRotation);
    }

    public void SetTarget(Transform newTarget)
    {
        target = newTarget;
        focusInitialized = false;
    }

    public void SetCursorLocked(bool shouldLock)
    {
        Cursor.lockState = shouldLock ? CursorLockMode.Locked : CursorLockMode.None;
        Cursor.visible = !shouldLock;
    }

    private void FindTargetIfNeeded()
    {
        if (target != null)
        {
            return;
        }

        ThirdPersonPlayer player = FindAnyObjectByType<ThirdPersonPlayer>();
        if (player != null)
        {
            target = player.transform;
        }
    }

    private void InitializeOrbit()
    {
        yaw = defaultYaw;
        pitch = Mathf.Clamp(defaultPitch, minimumPitch, maximumPitch);
        distance = Mathf.Clamp(distance, minimumDistance, maximumDistance);
        currentDistance = distance;

        if (target == null)
        {
            return;
        }

        Vector3 sourceFocus = target.position + targetOffset;
        Vector3 sourceOffset = transform.position - sourceFocus;
        float sourceDistance = sourceOffset.magnitude;

        // The existing placement is adopted only if its distance lies between 0.75 times the
        // minimum and 1.5 times the maximum (1.5 to 12 with defaults). For example, an offset of
        // (6.5, 2.45, -2.2) from the focus is about 7.29 away, so distance becomes 7.29 and yaw
        // and pitch are read from that direction, with no jump on the first frame.
        if (sourceDistance >= minimumDistance * 0.75f && sourceDistance <= maximumDistance * 1.5f)
        {
            distance = Mathf.Clamp(sourceDistance, minimumDistance, maximumDistance);
            currentDistance = distance;
            Quaternion rotation = Quaternion.LookRotation(-sourceOffset.normalized, Vector3.up);
            yaw = rotation.eulerAngles.y;
            // eulerAngles.x is in 0..360, so a slight upward look reads as, say, 350 and must
            // become -10 before clamping to the pitch range.
            pitch = Mathf.Clamp(NormalizeAngle(rotation.eulerAngles.x), minimumPitch, maximumPitch);
        }

        focusPoint = sourceFocus;
        focusInitialized = true;
    }

    private void HandleCursor()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SetCursorLocked(false);
        }
        else if (!IsCursorLocked && Input.GetMouseButtonDown(0))
        {
            SetCursorLocked(true);
        }
    }

    private void HandleOrbitInput()
    {
        if (IsCursorLocked)
        {
            yaw += Input.GetAxisRaw("Mouse X") * horizontalSensitivity;
            // Subtracting makes moving the mouse up lower the camera. Zoom below works whether or
            // not the cursor is locked.
            pitch -= Input.GetAxisRaw("Mouse Y") * verticalSensitivity;
            pitch = Mathf.Clamp(pitch, minimumPitch, maximumPitch);
        }

        float scroll = Input.mouseScrollDelta.y;
        if (Mathf.Abs(scroll) > 0.01f)
        {
            // Positive scroll zooms in: distance 5, scroll 1 and step 0.8 give 4.2, held within
            // the minimum and maximum.
            distance = Mathf.Clamp(distance - scroll * zoomStep, minimumDistance, maximumDistance);
        }
    }

    private float ResolveCollisionDistance(Vector3 origin, Vector3 direction, float desiredDistance)
    {
        int hitCount = Physics.SphereCastNonAlloc(
            origin,
            collisionRadius,
            direction,
            collisionHits,
            desiredDistance,
            collisionMask,
            QueryTriggerInteraction.Ignore);

        float safeDistance = desiredDistance;
        for (int index = 0; index < hitCount; index++)
        {
            Transform hitTransform = collisionHits[index].transform;
            // Hits on the target or its children are skipped, so the player's own collider does
            // not pull the camera in.
            if (target != null && (hitTransform == target || hitTransform.IsChildOf(target)))
            {
                continue;
            }

            safeDistance = Mathf.Min(safeDistance, collisionHits[index].distance - collisionPadding);
        }

        // The result stays between 0.15 and the requested distance. With desired 5, a hit at 3 and
        // padding 0.08 gives 2.92; a hit at 0.1 gives 0.02, which is raised to 0.15.
        return Mathf.Clamp(safeDistance, 0.15f, desiredDistance);
    }

    private static float NormalizeAngle(float angle)
    {
        return angle > 180f ? angle - 360f : angle;
    }

    /// <summary>
    /// Keeps inspector edits consistent: each maximum is at least its minimum, and distance and
    /// default pitch stay inside their ranges.
    /// </summary>
    private void OnValidate()
    {
        maximumDistance = Mathf.Max(maximumDistance, minimumDistance);
        distance = Mathf.Clamp(distance, minimumDistance, maximumDistance);
        maximumPitch = Mathf.Max(maximumPitch, minimumPitch);
        defaultPitch = Mathf.Clamp(defaultPitch, minimumPitch, maximumPitch);
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // Frees the cursor when the window loses focus, so it is not left locked while another
        // application is active.
        if (!hasFocus && IsCursorLocked)
        {
            SetCursorLocked(false);
        }
    }
}
