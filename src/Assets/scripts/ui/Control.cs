/*
 * Builds GUI control trees: AddChild links a child to its parent, Bounds walks up the parents to
 * turn a relative position into screen coordinates, and Draw paints each visible control before
 * its children, in the order they were added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * A retained GUI element: placed in its parent's coordinates, drawn with its children while visible.
 */
public class Control {
    public event EventHandler VisibilityChanged;

    public string Id;
    public GUIStyle Style;
    public Vector2 Size;
    public List<Control> Children = new List<Control>();

    Control parent = null;
    Vector2 position = Vector2.zero;
    bool visible = true;

    /// <summary>
    /// VisibilityChanged fires only on a real change; setting the same value again raises nothing.
    /// </summary>
    public bool Visible {
        get { return visible; }
        set {
            if (visible == value) return;
            visible = value;
            if (VisibilityChanged != null) {
                VisibilityChanged(this, EventArgs.Empty);
            }
        }
    }

    public Vector2 LeftTop {
        set { position = value; }
    }

    /// <summary>
    /// RightTop and Center read Size, so Size has to be set first; changing Size later leaves the
    /// stored position where it was.
    /// </summary>
    public Vector2 RightTop {
        set { position = new Vector2(value.x - Size.x, value.y); }
    }

    public Vector2 Center {
        set { position = value - Size / 2f; }
    }

    public float Left {
        get { return position.x; }
    }

    public float Right {
        get { return position.x + Size.x; }
    }

    public float Bottom {
        get { return position.y + Size.y; }
    }

    public Rect Bounds {
        get {
            // Origins add up along the parent chain: a child at (5, 5) under a parent at (10, 20)
            // gets Bounds at (15, 25).
            Vector2 origin = (parent == null) ? Vector2.zero : new Vector2(parent.Bounds.x, parent.Bounds.y);
            return new Rect(origin.x + position.x, origin.y + position.y, Size.x, Size.y);
        }
    }

    public void AddChild(Control control) {
        control.parent = this;
        Children.Add(control);
    }

    public void Draw() {
        // A hidden control hides its whole subtree, since children are drawn only from here.
        if (!visible) return;
        DrawControl();
        foreach (Control c in Children) {
            c.Draw();
        }
    }

    protected virtual void DrawControl() {
    }
}
