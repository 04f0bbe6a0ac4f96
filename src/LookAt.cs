/*
 * Turns an object every frame, in the editor too, to face a target.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class LookAt : MonoBehaviour
{
    public Transform target;

    public Transform tr;

    public bool x;

    public bool y;

    public bool z;

    public Vector3 rotationOffSet = new Vector3(-90, 0, 0);

    /// <summary>
    /// Defaults to the main camera as target and to this object's own transform.
    /// </summary>
    private void Awake()
    {
        if (target == null)
        {
            target = Camera.main.transform;
        }

        if (tr == null)
        {
            tr = transform;
        }
    }

    /// <summary>
    /// Runs after Update, so it aims at the target's final position for the frame.
    /// </summary>
    private void LateUpdate()
    {
        Vector3 direction = target.position - tr.position;

        Quaternion look = Quaternion.LookRotation(direction);

        // The default offset tilts the look by -90 degrees about x.
        look.eulerAngles += rotationOffSet;

        // A locked axis has its Euler angle zeroed.
        Vector3 angles = look.eulerAngles;
        tr.rotation = Quaternion.Euler(x ? 0 : angles.x, y ? 0 : angles.y, z ? 0 : angles.z);
    }
}
