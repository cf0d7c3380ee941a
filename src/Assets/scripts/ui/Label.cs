/*
 * A Control that draws Text as a GUI label in its Style and takes no input.
 */
using UnityEngine;

public class Label : Control {
    public string Text = string.Empty;

    protected override void DrawControl() {
        GUI.Label(Bounds, Text, Style);
    }
}
