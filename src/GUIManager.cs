/*
 * Keeps a tree of controls under a hidden root, draws it on every GUI pass except Layout, and
 * raises its own MouseUp and MouseDown events only for clicks that hit no control. Hit testing
 * uses TunnelEvent on the root. A Focus request is stored and applied by Id after drawing in
 * OnGUI.
 */
using System;
using UnityEngine;

public class GUIManager: MonoBehaviour {
    public event EventHandler MouseUp;
    public event EventHandler MouseDown;

    Control focusedControl = null;
    bool delayedFocus = false;

    Control root = new Control();

    private static GUIManager instance = null;

    public static GUIManager Instance
    {
        get {
            if (instance == null) {
                instance = FindObjectOfType(typeof(GUIManager)) as GUIManager;
            }
            return instance;
        }
    }

    public void AddChild(Control control) {
        root.AddChild(control);
    }

    public void Focus(Control control) {
        // Controls without an Id are ignored, because focus is later applied by Id through
        // GUI.FocusControl.
        if (control.Id != null) {
            delayedFocus = true;
            focusedControl = control;
        }
    }

    /// <summary>
    /// Depth-first hit test: the first child subtree in Children order that contains the point
    /// wins, and a control is chosen itself only if none of its descendants match; null means no
    /// control, root included, contains the point.
    /// </summary>
    Control TunnelEvent(Control control, Vector2 mousePosition) {
        Control target = null;
        foreach (Control c in control.Children) {
            target = TunnelEvent(c, mousePosition);
            if (target != null) break;
        }
        if (target == null) {
            if (control.Bounds.Contains(mousePosition)) {
                target = control;
            }
        }
        return target;
    }

    void OnMouseUp() {
        Vector2 mousePosition = Event.current.mousePosition;
        Control target = TunnelEvent(root, mousePosition);
        // A click on any control is left to that control; only clicks on empty space raise
        // MouseUp.
        if (target != null) return;
        if (MouseUp != null) {
            MouseUp(this, EventArgs.Empty);
        }
    }

    void OnMouseDown() {
        Vector2 mousePosition = Event.current.mousePosition;
        Control target = TunnelEvent(root, mousePosition);
        if (target != null) return;
        if (MouseDown != null) {
            MouseDown(this, EventArgs.Empty);
        }
    }

	void OnGUI()
	{
        // Layout passes are skipped entirely, so drawing, click handling and pending focus all run
        // on later events.
        if (Event.current.type == EventType.Layout) return;
        root.Draw();
        switch (Event.current.type) {
            case EventType.MouseUp:
                OnMouseUp();
                break;
            case EventType.MouseDown:
                OnMouseDown();
                break;
        }
        // Focus is applied after root.Draw in the same pass, then the flag is cleared so each
        // Focus call is applied once.
        if (focusedControl != null && delayedFocus) {
            GUI.FocusControl(focusedControl.Id);
            delayedFocus = false;
        }
	}

}
