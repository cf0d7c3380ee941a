using UnityEngine;

/// <summary>
/// The change in Z direction at the wall's two ends, on its top and on its bottom.
/// </summary>
public struct WallDelz
{
    /// <summary>
    /// x holds one end and y the other, as Beam.delZ pairs x with pt1.
    /// </summary>
    public Vector2 top;
    public Vector2 bottom;
}
