/*
 * Logs, on Start, the id of the first item in the first group of a nested list filled in the
 * inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

[System.Serializable]
public class MagicItem
{
    public string id;
    private bool alap;
}
[System.Serializable]
public class MagicItemGroup
{
    public string id;
    public List<MagicItem> listA = new List<MagicItem>();
}

[System.Serializable]
public class MagicItemCollection
{
    public List<MagicItemGroup> listB = new List<MagicItemGroup>();
}

public class listaMagicArany : MonoBehaviour
{
    public MagicItemCollection test;

    void Start(){

        // Throws if listB or the first group's listA is empty.
        Debug.Log(test.listB[0].listA[0].id);
    }
}
