/*
 * Moves the camera in an orbit around a target Transform. Each LateUpdate reads input into three
 * shared values (the rotation, the target's position and the distance), then place() derives the
 * camera's own pose from them. Subclasses replace only readInput and reuse orbit, pan and zoom.
 * animateToTarget sets desired values that LateUpdate eases toward, while input keeps acting on
 * the same values. Init takes the current camera rotation as the start and drops any running
 * animation.
 */
using UnityEngine;

/// <summary>
/// Orbits the main camera around its Target with the mouse (desktop):
/// left drag turns, right or middle drag pans the target, the wheel zooms.
/// </summary>
public class MaxCamera : MonoBehaviour, ICamera
{
    public Transform target;
    public float turnSpeed = 4f;
    public float panSpeed = 0.01f;
    public float zoomRate = 0.5f;
    public float minDistance = 1f;
    public float animationSpeed = 4f;

    private float maxDistance;
    private float distance;
    private Quaternion rotation = Quaternion.identity;

    private bool isAnimating = false;
    private Vector3 desiredTarget;
    private float desiredDistance;
    private Quaternion desiredRotation;

    public Transform Target
    {
        get { return target; }
    }

    public float MaxDistance
    {
        get { return maxDistance; }
        set { maxDistance = value; }
    }

    public float Distance
    {
        get { return distance; }
        set { distance = value; }
    }

    void Awake()
    {
        Init();
    }

    public void Init()
    {
        if (target == null)
        {
            target = new GameObject("Cam Target").transform;
            // At Awake distance is still 0, so the new target sits on the camera itself until
            // something sets Distance.
            target.position = transform.position + transform.forward * distance;
        }
        rotation = transform.rotation;
        isAnimating = false;
        place();
    }

    public void animateToTarget(Vector3 target, float distance, Quaternion rotation)
    {
        desiredTarget = target;
        desiredDistance = distance;
        desiredRotation = rotation;
        isAnimating = true;
    }

    protected virtual void readInput()
    {
        if (Input.GetMouseButton(0))
        {
            orbit(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
        }
        else if (Input.GetMouseButton(1) || Input.GetMouseButton(2))
        {
            pan(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
        }
        zoom(Input.GetAxis("Mouse ScrollWheel"));
    }

    protected void orbit(float x, float y)
    {
        // Yaw about world up is multiplied on the left and pitch about the camera's own right on
        // the right, so repeated drags add no roll.
        rotation = Quaternion.AngleAxis(x * turnSpeed, Vector3.up) * rotation * Quaternion.AngleAxis(-y * turnSpeed, Vector3.right);
    }

    protected void pan(float x, float y)
    {
        // The shift scales with distance: at distance 10 a mouse delta of 1 moves the target 0.1,
        // so far views pan as fast on screen as near ones.
        target.position -= (transform.right * x + transform.up * y) * panSpeed * distance;
    }

    /// <summary>
    /// Moves closer for a positive amount, keeping Distance between minDistance and twice MaxDistance.
    /// </summary>
    protected void zoom(float amount)
    {
        if (amount != 0)
        {
            // The zoom is relative: distance 10 and amount 0.5 give 10 - 0.5*0.5*10 = 7.5, and a
            // large negative amount stops at 2*maxDistance.
            distance = Mathf.Clamp(distance - amount * zoomRate * distance, minDistance, 2 * maxDistance);
        }
    }

    void LateUpdate()
    {
        readInput();
        if (isAnimating)
        {
            // t is the share of the remaining gap closed this frame, about 0.067 at 1/60 s. A long
            // frame's t above 1 is clamped by Lerp, so the values land on the desired ones.
            float t = Time.deltaTime * animationSpeed;
            target.position = Vector3.Lerp(target.position, desiredTarget, t);
            distance = Mathf.Lerp(distance, desiredDistance, t);
            rotation = Quaternion.Lerp(rotation, desiredRotation, t);
            // The gap adds world units and degrees, and easing stops once their sum is 0.01 or
            // less.
            isAnimating = Vector3.Distance(target.position, desiredTarget) + Mathf.Abs(distance - desiredDistance)
                + Quaternion.Angle(rotation, desiredRotation) > 0.01f;
        }
        place();
    }

    private void place()
    {
        transform.rotation = rotation;
        // The camera sits distance back from the target along its own forward, so it always faces
        // the target.
        transform.position = target.position - rotation * Vector3.forward * distance;
    }
}
