/*
 * Pairs a spawn point's transform with whether it is currently unoccupied.
 */
using UnityEngine;

public class KidsPos
{
    public Transform pos;
    public bool isVacant;
    public KidsPos(Transform p, bool vacant = true)
    {
        pos = p;
        isVacant = vacant;
    }
}
