using UnityEngine;

/// <summary>
/// From init on, follows the target at the offset it had then.
/// </summary>
public class CameraControl : MonoBehaviour
{
    public Transform target;
    private Vector3 offset;
    private bool following;

    public void init()
    {
        offset = transform.position - target.position;
        following = true;
    }

    void LateUpdate()
    {
        if (following)
        {
            transform.position = target.position + offset;
        }
    }
}
