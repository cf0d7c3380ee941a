using UnityEngine;

public delegate void KeyEventHandler(object sender, KeyEventArgs args);

public class KeyEventArgs {
    public KeyCode keyCode;

    public KeyEventArgs(KeyCode keyCode) {
        this.keyCode = keyCode;
    }
}

/*
 * An editable field named by its Id; a key pressed in it raises KeyDown.
 */
public class TextBox : Control {
    public event KeyEventHandler KeyDown;
    public string Text = string.Empty;

    protected override void DrawControl() {
        if (Event.current.type == EventType.KeyDown && GUI.GetNameOfFocusedControl() == Id && KeyDown != null) {
            KeyDown(this, new KeyEventArgs(Event.current.keyCode));
        }
        GUI.SetNextControlName(Id);
        Text = GUI.TextField(Bounds, Text, Style);
    }
}
