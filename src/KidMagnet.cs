/*
 * Pulls nearby magnet-layer objects toward this transform: each physics step it queries a sphere
 * offset by FieldPosition and marks every hit that has a Rigidbody, through its MagnetField
 * component, as inside the field and aimed at this object.
 */
using UnityEngine;

public class KidMagnet : MonoBehaviour {
    public LayerMask MagnetLayer;
    public Vector3 FieldPosition;
    public float FieldRadius;
    public float FieldForce;
    Collider[] leastColliders;

    void FixedUpdate()
    {
        // The query radius is 1.5 × FieldRadius, so the gizmo below shows a smaller sphere than
        // the area actually searched.
        var staticColliders = Physics.OverlapSphere(transform.position + FieldPosition, FieldRadius * 1.5f, MagnetLayer);
        for (int i = 0; i < staticColliders.Length; i++)
        {
            Rigidbody srb = staticColliders[i].GetComponent<Rigidbody>();
            if (srb != null)
            {
                MagnetField mgf = srb.gameObject.GetComponent<MagnetField>();
                // Only sets the flag and target; moving the object is left to MagnetField, and
                // nothing here sets the flag back to false.
                mgf.inMagnetField = true;
                mgf.target = transform;
            }
        }
    }
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position + FieldPosition, FieldRadius);
    }
}
