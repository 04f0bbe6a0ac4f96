/*
 * When a collider tagged "Vehicle" enters this trigger, the vehicle's first child is raised in
 * local space over several frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RedneckJumper : MonoBehaviour
{
    public float jumpHeight = 1.5f;
    public float jumpSpeed = 0.5f;

    void OnTriggerEnter(Collider coll)
    {
        if (coll.gameObject.CompareTag("Vehicle"))
        {
            // GetChild(0) needs the vehicle to have at least one child.
            Transform coll_holder = coll.gameObject.transform.GetChild(0);
            StopCoroutine("Jump");
            StartCoroutine(Jump(coll_holder.gameObject));
        }
    }

    IEnumerator Jump(GameObject holder)
    {
        Vector3 originalHolderPos = holder.transform.localPosition;

        // The child rises at jumpSpeed units per second until it is jumpHeight above its starting
        // local y, with x and z held at their start values. With 1.5 and 0.5 that takes about
        // three seconds, and the child stays at the raised height afterwards.
        while (holder.transform.localPosition.y < originalHolderPos.y + jumpHeight)
        {
            Vector3 holderPos = new Vector3(originalHolderPos.x, holder.transform.localPosition.y + Time.deltaTime * jumpSpeed, originalHolderPos.z);
            holder.transform.localPosition = holderPos;

            yield return null;
        }
    }
}
