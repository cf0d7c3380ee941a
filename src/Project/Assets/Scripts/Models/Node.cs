using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class for all structural elements.
/// Contains elements attributes,  
/// mesh(mesh of element)
/// </summary>
public abstract class Node
{
    public GameObject gameObject;
    public Vector3 objectCenter;
    public string member;
    public Mesh mesh;
    //Label of the element (can be editable)
    public string label;
    public Storey storey;
    private bool _isSelected = false;
    public delegate void OnVisiblityChanged(bool visiblity);
    public event OnVisiblityChanged VisiblityChanged;

    private bool _isVisible = true;
    public bool Visible
    {
        get
        {
            return _isVisible;
        }
        set
        {
            // Handlers run before _isVisible changes, so reading Visible inside them returns the
            // old value.
            if (VisiblityChanged != null)
            {
                VisiblityChanged(value);
            }
            // Requires the gameObject to have a parent with a renderer.
            this.gameObject.transform.parent.renderer.enabled = value;
            this.gameObject.active = value;
            _isVisible = value;
        }
    }

    public void sendVisiblityChangedEvent(bool value, object sender)
    {
        this.Visible = value;
        if (this.VisiblityChanged != null)
        {
           this.VisiblityChanged(value);
        }
    }

    public bool Selected
    {
        set
        {
            this._isSelected = value;
        }
        get
        {
            return this._isSelected;
        }
    }

    public Hashtable customData = new Hashtable();

    /// <summary>
    /// Return next point in array relativevly to current point (For Chain).
    /// </summary>
    /// <param name="collection"></param>
    /// <param name="current">Current Point</param>
    /// <returns>Next Index</returns>
    public static int getNextPoint(ICollection collection, int current)
    {
        // Wraps the last index to 0: Count 4, current 3 gives 0.
        if (current == collection.Count - 1)
        {
            return 0;
        }
        else
        {
            return current + 1;
        }
    }

    /// <summary>
    /// Return previous point in array relativevly to current point (For Chain).
    /// </summary>
    /// <param name="collection"></param>
    /// <param name="current">Current Point</param>
    /// <returns>Prvious Index</returns>
    public static int getPreviousPoint(ICollection collection, int current)
    {
        // Wraps 0 to the last index: Count 4 gives 3; an empty collection gives -1.
        if (current == 0)
        {
            return collection.Count - 1;
        }
        else
        {
            return current - 1;
        }
    }

    /// <summary>
    /// Selecting a node also moves the ok marker to it and shows its info.
    /// </summary>
    public void OnNodeSelectedHandler(UnityEngine.Object sender)
    {
        this.Selected = true;
        this.goToNode();
    }
    
    public void goToNode()
    {
        // Offsets by the mesh's bounds: size x 2, z 1 gives offset (-2, 0.1, 1.3). Needs mesh set.
        Vector3 pos = objectCenter + new Vector3(-mesh.bounds.size.x, 0.1f, 0.3f + mesh.bounds.size.z);
        ApplicationController.Instance.ok.GetComponent<OkBehaviour>().target = this;
        ApplicationController.Instance.ok.transform.position = pos;
        ApplicationController.Instance.ok.GetComponent<MeshRenderer>().enabled = true;
        showNodeInfo();
    }

    protected abstract void showNodeInfo();

}
