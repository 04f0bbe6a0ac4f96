using UnityEngine;

/// <summary>
/// Marks an int field as a layer number, for the editor's layer picker.
/// </summary>
public class LayerAttribute : PropertyAttribute
{
}
