using UnityEngine;

/// <summary>
/// Marks a string field as the path of an asset, for the editor's asset picker (search filter,
/// folder, and whether the path is relative to it); nothing reads it at run time.
/// </summary>
public class AssetPathAttribute : PropertyAttribute
{
    public AssetPathAttribute(string filter, string folder, bool relative)
    {
    }
}
