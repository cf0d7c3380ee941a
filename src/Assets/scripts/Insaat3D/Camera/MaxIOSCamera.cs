using UnityEngine;

/// <summary>
/// Orbits the main camera around its Target by touch (iPhone, Android):
/// one-finger drag turns, pinch zooms, two-finger drag pans the target.
/// </summary>
public class MaxIOSCamera : MaxCamera
{
    public float touchScale = 0.1f;

    protected override void readInput()
    {
        if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved)
        {
            Vector2 delta = Input.GetTouch(0).deltaPosition * touchScale;
            orbit(delta.x, delta.y);
        }
        else if (Input.touchCount == 2)
        {
            Touch first = Input.GetTouch(0);
            Touch second = Input.GetTouch(1);
            float before = ((first.position - first.deltaPosition) - (second.position - second.deltaPosition)).magnitude;
            float now = (first.position - second.position).magnitude;
            zoom((now - before) * touchScale * 0.1f);
            Vector2 move = (first.deltaPosition + second.deltaPosition) / 2 * touchScale;
            pan(move.x, move.y);
        }
    }
}
