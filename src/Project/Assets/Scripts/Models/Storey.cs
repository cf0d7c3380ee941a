using System.Collections.Generic;

using UnityEngine;

public class Storey
{
    public int id;
    public string label;
    public float z;
    public float h;
    public int flag;
    
    public GameObject gameObject;

    public List<Column> columns = new List<Column>();
    public List<Beam> beams = new List<Beam>();
    public List<Slab> slabs = new List<Slab>();
    public List<Rib> ribs = new List<Rib>();
    public List<Wall> walls = new List<Wall>();
    
    bool _isVisible = true;

    /// <summary>
    /// The setter only stores the flag; SetVisibility is what notifies the elements.
    /// </summary>
    public bool Visible
    {
        get { return _isVisible; }
        set { _isVisible = value; }
    }

    /// <summary>
    /// Creates a GameObject consisting of the storey's objects.
    /// </summary>
    public void prepareStorey()
    {
        // Only creates an empty named object; no elements are attached here.
        gameObject = new GameObject("Storey " + id);
    }

    /// <summary>
    /// Sets a new visbility value for all elements in this storey.
    /// </summary>
    /// <param name="visiblity"></param>
    public void SetVisibility(bool visiblity)
    {
        //if this is indeed a change and the user wants to see these elements.
        if ((visiblity == true && this._isVisible == false) ||
            (visiblity == false && this._isVisible == true))
        {
            // Categories switched off globally get no event, yet Visible below still takes the new
            // value.
            if (ApplicationController.Instance.isColumnsVisible)
                foreach (Column column in columns)
                    // send an event for each element so they can set their visible property.
                    column.sendVisiblityChangedEvent(visiblity, this);

            if (ApplicationController.Instance.isBeamsVisible)
                foreach (Beam b in beams)
                    b.sendVisiblityChangedEvent(visiblity, this);

            if (ApplicationController.Instance.isSlabsVisible)
                foreach (Slab s in slabs)
                    s.sendVisiblityChangedEvent(visiblity, this);

            if (ApplicationController.Instance.isWallsVisible)
                foreach (Wall w in walls)
                    w.sendVisiblityChangedEvent(visiblity, this);

            if (ApplicationController.Instance.isRibsVisible)
                foreach (Rib w in ribs)
                    w.sendVisiblityChangedEvent(visiblity, this);

            this.Visible = visiblity;
        }
    }

    /// <summary>
    /// Prepare console information about this storey.
    /// </summary>
    public void showStoreyInfo()
    {

        string info = "Kat İsmi:            " + this.label +
                     "\nKot:                 ";

        // Positive levels get an explicit plus sign, and exactly zero skips the format. E.g. 3.5
        // gives "+3.50 m", -1.2 gives "-1.20 m", 0 gives "0 m".
        if (this.z > 0) info += ("+" + this.z.ToString("0.00 m"));
        else if (this.z < 0) info += ("-" + Mathf.Abs(this.z).ToString("0.00 m"));
        else info += this.z + " m";

        info += ("\nKat Yüksekliği:   " + this.h.ToString("0.00 m"));

        ApplicationController.writeToConsole(info);
    }
}
