using System;
using UnityEngine;

public enum FlipperStates {
    Open,
    Closed
}

/*
 * A button of a FlipContainer, drawn with its style; a click raises Click.
 */
[Serializable]
public class FlipperButton {
    public GUIStyle style;
    public event EventHandler Click;

    public void OnClick() {
        if (Click != null) {
            Click(this, EventArgs.Empty);
        }
    }
}

/*
 * A panel that its tab button flips open or closed; while open it draws its buttons below the tab.
 */
public class FlipContainer : MonoBehaviour {
    public GUIStyle tabStyle;
    public Rect tabRect;
    public Vector2 buttonSize = new Vector2(60f, 60f);
    public FlipperButton[] buttons = new FlipperButton[0];
    [HideInInspector]
    public FlipperStates state = FlipperStates.Closed;

    void Start() {
        if (ApplicationController.Instance.filterFlipContainer == this) {
            foreach (FlipperButton button in buttons) {
                button.Click += ApplicationController.Instance.OnButtonClickHandler;
            }
        }
    }

    public void CloseFlipper() {
        state = FlipperStates.Closed;
    }

    void OnGUI() {
        if (ApplicationController.Instance.hideAllGUI) return;
        if (GUI.Button(tabRect, string.Empty, tabStyle)) {
            state = (state == FlipperStates.Open) ? FlipperStates.Closed : FlipperStates.Open;
        }
        if (state != FlipperStates.Open) return;
        for (int i = 0; i < buttons.Length; i++) {
            Rect rect = new Rect(tabRect.x, tabRect.yMax + i * buttonSize.y, buttonSize.x, buttonSize.y);
            if (GUI.Button(rect, string.Empty, buttons[i].style)) {
                buttons[i].OnClick();
            }
        }
    }
}
