/*
 * Shakes a camera by moving its local position out to a target offset from where it started and
 * then back, re-aiming at a fixed point 16 units ahead after every step. Each Shake method sets
 * the target to origin plus offset and restarts the outward leg. Update runs the outward leg, then
 * returns at 80 percent of the speed and snaps to the origin.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    private void Start()
    {
        cameraTransform = base.transform;
        originPosition = cameraTransform.localPosition;
        // The setting is read only once here, so changing it later has no effect on this instance.
        shakeDisabled = !(bool)SettingsController.cameraShake;
        // This world-space point is captured once, so the camera keeps aiming at the same spot
        // while it moves.
        lookTarget = base.gameObject.transform.position + base.gameObject.transform.forward * 16f;
    }

    public void ShakeAt(Vector3 offset, float speed = 0.25f)
    {
        if (shakeDisabled)
        {
            return;
        }
        shakeTarget = ToOriginOffset(offset);
        isShaking = true;
        moveSpeed = speed;
        // Calling during the return leg restarts the outward leg from the current position.
        if (isReturning)
        {
            isReturning = false;
        }
    }

    public void ShakeFromOffset(Vector3 offset, float speed = 0.25f)
    {
        if (shakeDisabled)
        {
            return;
        }
        shakeTarget = OffsetFromOrigin(offset);
        isShaking = true;
        moveSpeed = speed;
        if (isReturning)
        {
            isReturning = false;
        }
    }

    public void ShakeRelative(Vector3 offset, float speed = 0.25f)
    {
        if (shakeDisabled)
        {
            return;
        }
        shakeTarget = ResolveOffset(offset);
        isShaking = true;
        moveSpeed = speed;
        if (isReturning)
        {
            isReturning = false;
        }
    }

    private void Update()
    {
        if (isShaking)
        {
            if (!isReturning)
            {
                // The returned distance is measured before this frame's step, so the switch
                // happens on the frame after the target is reached.
                if (MoveTowardsTarget(cameraTransform.localPosition, shakeTarget) < 0.001f)
                {
                    // With the default speed of 0.25, the return runs at 0.2 units per second.
                    moveSpeed *= 0.8f;
                    isReturning = true;
                    return;
                }
            }
            else if (MoveTowardsTarget(cameraTransform.localPosition, originPosition) < 0.001f)
            {
                cameraTransform.localPosition = originPosition;
                isShaking = false;
                isReturning = false;
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawLine(base.gameObject.transform.position, base.gameObject.transform.position + base.gameObject.transform.forward * 16f);
    }

    /// <summary>
    /// These four helpers all return the same sum, origin plus offset, in local space.
    /// </summary>
    public Vector3 OffsetFromOrigin(Vector3 offset)
    {
        return originPosition + offset;
    }

    public Vector3 ResolveOffset(Vector3 offset)
    {
        return originPosition + offset;
    }

    public Vector3 ShiftFromOrigin(Vector3 offset)
    {
        return originPosition + offset;
    }

    public Vector3 ToOriginOffset(Vector3 offset)
    {
        return originPosition + offset;
    }

    private float MoveTowardsTarget(Vector3 from, Vector3 to)
    {
        cameraTransform.localPosition = Vector3.MoveTowards(from, to, moveSpeed * Time.deltaTime);
        cameraTransform.LookAt(lookTarget);
        return Vector3.Distance(from, to);
    }

    private Transform cameraTransform;

    public Vector3 shakeAmount = new Vector3(0.02f, 0f, 0f);

    private Vector3 originPosition;

    private Vector3 shakeTarget;

    private Vector3 lookTarget;

    private float moveSpeed = 12.5f;

    private bool shakeDisabled;

    private bool isShaking;

    private bool isReturning;
}
