/*
 * Draws a scrollable list of toggles with GUILayout and remembers the last one clicked. The
 * shorter List overloads forward to the full one, and the selection and scroll offset are kept in
 * fields between calls.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * This class draws a combo box drop-down menu for the IFC file selector 
 *
 */
public class ComboBox {
    private int selectedItemIndex = 0;
    private bool[] results;
    /// <summary>
    /// Kept across calls so the scroll view holds its offset from frame to frame.
    /// </summary>
    private Vector2 scrollPosition;
    public int List(Rect rect, string buttonText, GUIContent[] listContent, GUIStyle listStyle) {
        // The strings "button" and "box" convert to GUIStyles looked up by skin style name.
        return List(rect, new GUIContent(buttonText), listContent, "button", "box", listStyle);
    }
    public int List(Rect rect,GUIContent buttonContent, GUIContent[] listContent, GUIStyle listStyle) {
        return List(rect, buttonContent, listContent, "button", "box", listStyle);
    }
    public int List(Rect rect, string buttonText, GUIContent[] listContent, GUIStyle buttonStyle, GUIStyle boxStyle, GUIStyle listStyle) {
        return List(rect, new GUIContent(buttonText), listContent, buttonStyle, boxStyle, listStyle);
    }
    public int List(Rect rect,GUIContent buttonContent, GUIContent[] listContent, GUIStyle buttonStyle, GUIStyle boxStyle, GUIStyle listStyle) {
        ApplicationController appController = ApplicationController.Instance;
        // Rebuilt as all false on each call, so every toggle draws unchecked and a click shows as
        // true only in that frame.
        results = new bool[listContent.Length];

        // Scaled by the controller's factor: with a factor of 2, the area starts at (20, 80) and
        // is 120 by 200.
        GUILayout.BeginArea(new Rect(10 * appController.scaleFactor, 40 * appController.scaleFactor, 60 * appController.scaleFactor, 100 * appController.scaleFactor), string.Empty);
        scrollPosition = GUILayout.BeginScrollView(scrollPosition, false, true, GUI.skin.horizontalScrollbar, GUI.skin.verticalScrollbar, GUI.skin.box);
        for (int i = 0; i < listContent.Length; ++i)
        {
            if (GUILayout.Toggle(results[i], listContent[i]))
            {
                selectedItemIndex = i;
            }
        }

        GUILayout.EndScrollView();
        GUILayout.EndArea();
        // With no click this frame, the previous choice is returned, starting at 0.
        return GetSelectedItemIndex();
    }
    public int GetSelectedItemIndex() {
        return selectedItemIndex;
    }
}
