using UnityEngine;

public class CameraShake : MonoBehaviour
{
    private void Start()
    {
        this.cameraTransform = base.transform;
        this.originPosition = this.cameraTransform.localPosition;
        this.shakeDisabled = !(bool)SettingsController.ʿʿʻʿʲʾʵʽˀʴʹ;
        this.lookTarget = base.gameObject.transform.position + base.gameObject.transform.forward * 16f;
    }

    public void ShakeAt(Vector3 offset, float speed = 0.25f)
    {
        if (this.shakeDisabled)
        {
            return;
        }
        this.shakeTarget = this.ToOriginOffset(offset);
        this.isShaking = true;
        this.moveSpeed = speed;
        if (this.isReturning)
        {
            this.isReturning = false;
        }
    }

    public void ShakeFromOffset(Vector3 offset, float speed = 0.25f)
    {
        if (this.shakeDisabled)
        {
            return;
        }
        this.shakeTarget = this.OffsetFromOrigin(offset);
        this.isShaking = true;
        this.moveSpeed = speed;
        if (this.isReturning)
        {
            this.isReturning = false;
        }
    }

    public void ShakeRelative(Vector3 offset, float speed = 0.25f)
    {
        if (this.shakeDisabled)
        {
            return;
        }
        this.shakeTarget = this.ResolveOffset(offset);
        this.isShaking = true;
        this.moveSpeed = speed;
        if (this.isReturning)
        {
            this.isReturning = false;
        }
    }

    private void Update()
    {
        if (this.isShaking)
        {
            if (!this.isReturning)
            {
                if (this.MoveTowardsTarget(this.cameraTransform.localPosition, this.shakeTarget) < 0.001f)
                {
                    this.moveSpeed *= 0.8f;
                    this.isReturning = true;
                    return;
                }
            }
            else if (this.MoveTowardsTarget(this.cameraTransform.localPosition, this.originPosition) < 0.001f)
            {
                this.cameraTransform.localPosition = this.originPosition;
                this.isShaking = false;
                this.isReturning = false;
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawLine(base.gameObject.transform.position, base.gameObject.transform.position + base.gameObject.transform.forward * 16f);
    }

    public Vector3 OffsetFromOrigin(Vector3 offset)
    {
        return this.originPosition + offset;
    }

    public Vector3 ResolveOffset(Vector3 offset)
    {
        return this.originPosition + offset;
    }

    public Vector3 ShiftFromOrigin(Vector3 offset)
    {
        return this.originPosition + offset;
    }

    public Vector3 ToOriginOffset(Vector3 offset)
    {
        return this.originPosition + offset;
    }

    private float MoveTowardsTarget(Vector3 from, Vector3 to)
    {
        this.cameraTransform.localPosition = Vector3.MoveTowards(from, to, this.moveSpeed * Time.deltaTime);
        this.cameraTransform.LookAt(this.lookTarget);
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
