/*
 * A Control drawn as a GUI button; a click raises Click when a handler is attached.
 */
using System;
using UnityEngine;

public class Button : Control {
    public event EventHandler Click;
    public string Text = string.Empty;

    protected override void DrawControl() {
        if (GUI.Button(Bounds, Text, Style) && Click != null) {
            Click(this, EventArgs.Empty);
        }
    }
}
