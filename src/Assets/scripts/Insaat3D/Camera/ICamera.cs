using UnityEngine;

/// <summary>
/// A camera that orbits around its Target at Distance.
/// </summary>
public interface ICamera
{
    Transform Target { get; }
    float MaxDistance { get; set; }
    float Distance { get; set; }

    /// <summary>
    /// Makes the Target if there is none and places the camera; called after each model loads.
    /// </summary>
    void Init();

    /// <summary>
    /// Eases target, distance and rotation to the given values over the next frames.
    /// </summary>
    void animateToTarget(Vector3 target, float distance, Quaternion rotation);
}
