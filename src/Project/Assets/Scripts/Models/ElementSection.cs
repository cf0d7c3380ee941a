/*
 * Plain data for a cross-section: size b, offset e and the outline polygons in NGons.
 */
using System.Collections;
using UnityEngine;

public class ElementSection
{
    public string Label;
    public int handle;
    public int elmType;
    public Vector2 b;
    public Vector2 e;
    public ArrayList NGons = new ArrayList();

    public ElementSection()
    {
    }
}
