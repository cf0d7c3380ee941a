// The start's scene and player: builds the objects the Unity scene held (with their inspector fields), runs frames,
// turns typed commands into clicks, keys and touches, and prints what the screen would show.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Everything a Host drives lives in static classes (Player, Input, Screen, GUI, Debug,
/// Application), so all Hosts share one device and scene, and the constructor clears the object
/// list, log and recorded calls an earlier Host left.
/// </summary>
public class Host
{
    /// <summary>
    /// Step passed to every Player.Frame call; at one thirtieth of a second, the 30 frames run
    /// after most commands add up to one second.
    /// </summary>
    const float FrameTime = 1f / 30f;
    public GameObject controller;
    public GameObject ok;

    public Host(RuntimePlatform platform, float dpi, int width, int height)
    {
        // Invariant culture makes float.Parse in Command and the numbers Display prints use a dot
        // as the decimal separator whatever the machine's locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Player.objects.Clear();
        Debug.lines.Clear();
        Application.calls.Clear();
        Application.platform = platform;
        Screen.dpi = dpi;
        Screen.width = width;
        Screen.height = height;

        GUISkin skin = new GUISkin();
        skin.GetStyle("Ornek_Projeler").normal.background = Blank("Ornek_Projeler", 300, 400);

        GameObject cameraObject = new GameObject("Main Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();
        InsaatDrawer drawer = cameraObject.AddComponent<InsaatDrawer>();
        drawer.gridMaterial = new Material { name = "Grid" };
        drawer.beamMaterial = new Material { name = "Beam" };
        drawer.columnMaterial = new Material { name = "Column" };
        drawer.slabMaterial = new Material { name = "Slab" };
        drawer.ribMaterial = new Material { name = "Rib" };
        drawer.wallMaterial = new Material { name = "Wall" };
        GameObject baseText = new GameObject("BaseText");
        drawer.BaseText = baseText.AddComponent<TextMesh>();
        // The template label is deactivated, so Target and the other lookups that check active
        // skip it.
        baseText.active = false;

        ok = new GameObject("ok");
        // With its renderer off, Display reports the marker as hidden until the app enables it.
        ok.AddComponent<MeshRenderer>().enabled = false;
        ok.AddComponent<OkBehaviour>();

        FlipContainer filter = new GameObject("Filter").AddComponent<FlipContainer>();
        filter.tabStyle = skin.GetStyle("Filtre");
        filter.tabRect = new Rect(0, 80, 60, 30);
        // Each filter button's style is named after its label, so the GUI records it under that
        // name and "click Beams" can reach it.
        filter.buttons = new[] { "Columns", "Beams", "Slabs", "Walls", "Ribs" }
            .Select(s => new FlipperButton { style = skin.GetStyle(s) }).ToArray();
        FlipContainer social = new GameObject("Social").AddComponent<FlipContainer>();
        social.tabStyle = skin.GetStyle("Sosyal");
        // Anchored 60 pixels from the right edge, mirroring the filter tab on the left.
        social.tabRect = new Rect(width - 60, 80, 60, 30);

        controller = new GameObject("Controller");
        // The controller stays inactive while its components are added and their fields filled,
        // and is activated only once every field the scene would have held is set.
        controller.active = false;
        controller.AddComponent<GUIManager>();
        ApplicationController app = controller.AddComponent<ApplicationController>();
        app.skin = skin;
        app.helpButtonTexture = Blank("help", 200, 200);
        app.samplesButtonTexture = Blank("samples", 200, 200);
        app.fullScreenButton = Blank("fullscreen", 200, 200);
        app.font2x = new Font { name = "font2x" };
        app.normal = new Font { name = "normal" };
        app.ok = ok;
        app.socialFlipContainer = social;
        app.filterFlipContainer = filter;
        controller.active = true;

        // Two frames let the new components start and draw once before the first Display.
        Frames(2);
    }

    // Missing art: a blank texture of a plain size.
    static Texture2D Blank(string name, int width, int height)
    {
        return new Texture2D(width, height) { name = name };
    }

    // Runs frames while a coroutine waits on a download (for ten seconds at most), then n more.
    public void Frames(int n)
    {
        for (int i = 0; i < 1000 && Player.Busy; i++)
        {
            // The pause gives background loads time to finish; after 1000 rounds the loop stops
            // waiting even if Player.Busy is still true.
            Thread.Sleep(10);
            Player.Frame(FrameTime);
        }
        for (int i = 0; i < n; i++) Player.Frame(FrameTime);
    }

    public void Command(string line)
    {
        // The first word picks the command; rest is everything after it, trimmed, so names with
        // spaces stay whole.
        string[] words = line.Split(' ');
        string rest = line.Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "click":
                // A trailing " @N" picks the N-th entry of that name, so "click Open @2" clicks
                // the second "Open"; without it, or when N is not an integer, index is 1 and the
                // whole rest is the name.
                int at = rest.LastIndexOf(" @");
                int index;
                if (at >= 0 && int.TryParse(rest.Substring(at + 2), out index)) rest = rest.Substring(0, at);
                else index = 1;
                GUI.Click(rest, index);
                break;
            case "type":
                // If no keyboard has been opened yet, last is null and this throws, which Program
                // prints as an error line.
                TouchScreenKeyboard.last.text = rest;
                TouchScreenKeyboard.last.done = true;
                break;
            case "dblclick":
                Input.mousePosition = Target(words);
                // The release is set again before each pair of frames because mouseUp lasts only
                // one frame.
                for (int i = 0; i < 2; i++)
                {
                    Input.mouseUp[0] = true;
                    Frames(2);
                }
                break;
            case "drag":
                // An unknown button name gives -1, and the next line then throws.
                int button = Array.IndexOf(new[] { "left", "right", "middle" }, words[1]);
                Input.mouseHeld[button] = true;
                Input.axes["Mouse X"] = float.Parse(words[2]);
                Input.axes["Mouse Y"] = float.Parse(words[3]);
                // The held button and the axes last for just this one frame, then the button is
                // released.
                Frames(1);
                Input.mouseHeld[button] = false;
                break;
            case "scroll":
                Input.axes["Mouse ScrollWheel"] = float.Parse(rest);
                break;
            case "shake":
                Input.acceleration = new Vector3(3, 3, 3);
                break;
            case "tap2":
                Input.touches = new[] { new Touch { tapCount = 2, position = Target(words), phase = TouchPhase.Ended } };
                break;
            case "swipe":
                Vector2 delta = new Vector2(float.Parse(words[1]), float.Parse(words[2]));
                Input.touches = new[] { new Touch { tapCount = 1, position = Centre() + delta, deltaPosition = delta, phase = TouchPhase.Moved } };
                break;
            case "pinch":
                // The fingers start 200 pixels apart and end 200 + 2d apart, and their moves
                // cancel, so this zooms without panning: "pinch 50" gives d = 25, a change from
                // 200 to 250 pixels, which MaxIOSCamera at its default touchScale turns into a
                // zoom of 0.5.
                float d = float.Parse(rest) / 2;
                Input.touches = new[] {
                    new Touch { fingerId = 0, position = Centre() - new Vector2(100 + d, 0), deltaPosition = new Vector2(-d, 0), phase = TouchPhase.Moved },
                    new Touch { fingerId = 1, position = Centre() + new Vector2(100 + d, 0), deltaPosition = new Vector2(d, 0), phase = TouchPhase.Moved } };
                break;
            case "send":
                // The method name is cut from rest and the remaining text goes as one string
                // argument: "send Load a b" calls Load with "a b".
                controller.SendMessage(words[1], rest.Substring(words[1].Length).Trim());
                break;
            case "frames":
                Frames(int.Parse(rest));
                // Returns before the extra 30 frames below, so exactly the given count is run.
                return;
            default:
                throw new ArgumentException("unknown command: " + words[0]);
        }
        // Thirty frames after each input let one-frame inputs be consumed and their effects settle
        // before Display.
        Frames(30);
    }

    static Vector2 Centre()
    {
        // Integer division: a width of 1025 gives a centre x of 512.
        return new Vector2(Screen.width / 2, Screen.height / 2);
    }

    // The screen point of an object's collider centre, or the point the command gives.
    static Vector3 Target(string[] words)
    {
        float x, y;
        // Exactly two numbers are a screen point; anything else is joined into an object name, and
        // First throws when no active object of that name has a BoxCollider.
        if (words.Length == 3 && float.TryParse(words[1], out x) && float.TryParse(words[2], out y)) return new Vector3(x, y, 0);
        string name = string.Join(" ", words.Skip(1));
        GameObject go = Player.objects.First(o => o.active && o.name == name && o.GetComponent<BoxCollider>() != null);
        // The collider centre is rotated into world space but not scaled.
        Vector3 centre = go.transform.position + go.transform.rotation * go.GetComponent<BoxCollider>().center;
        return Camera.main.WorldToScreenPoint(centre);
    }

    public string Display()
    {
        StringBuilder s = new StringBuilder();
        s.AppendFormat("== t {0:F2}s ==\nGUI:\n", Time.time);
        // Entries that span several lines keep their later lines indented under the entry.
        foreach (GUI.Entry e in GUI.drawn) s.AppendLine("  " + e.ToString().Replace("\n", "\n    "));
        foreach (string c in Application.calls) s.AppendLine("Call: " + c);
        // Only the first line of each log message is printed.
        foreach (string l in Debug.lines) s.AppendLine("Log: " + l.Split('\n')[0]);
        // Calls and logs are cleared once printed, so each Display shows only what happened since
        // the previous one.
        Application.calls.Clear();
        Debug.lines.Clear();

        s.AppendLine("3D view:");
        Hashtable tables = ApplicationController.Instance.entityObjects;
        // Before a model loads, entityObjects is null and no storeys are listed; storeys are read
        // by integer keys 0 to Count - 1.
        Hashtable storeys = tables == null ? new Hashtable() : (Hashtable)tables["Storeys"];
        for (int i = 0; i < storeys.Count; i++)
        {
            Storey storey = (Storey)storeys[i];
            s.Append("  Storey " + i + ":");
            foreach (GameObject o in Player.objects.Where(o => o.transform.parent == storey.gameObject.transform))
            {
                MeshRenderer r = o.GetComponent<MeshRenderer>();
                // Only children with an enabled renderer are listed, each with its vertex count
                // and bounds.
                if (r != null && r.enabled)
                {
                    Mesh m = o.GetComponent<MeshFilter>().mesh;
                    s.AppendFormat(" [{0} {1} verts, {2}]", o.name, m.vertices.Length, m.bounds);
                }
            }
            s.AppendLine();
        }
        // Each GL line takes two vertices, so the vertex count is halved.
        s.AppendFormat("  Grid lines: {0}, grid labels: {1}\n", GL.lines.Count / 2, Player.objects.Count(o => o.GetComponent<TextBehaviour>() != null));
        OkBehaviour marker = ok.GetComponent<OkBehaviour>();
        s.AppendLine(ok.GetComponent<MeshRenderer>().enabled && marker.target != null
            ? "  Marker: at " + marker.target.gameObject.name + " (" + marker.target.label + ")" : "  Marker: hidden");
        MaxCamera cam = Camera.main.GetComponent<MaxCamera>();
        // GetType().Name shows the actual subclass, such as MaxIOSCamera.
        s.AppendFormat("  Camera: {0} at {1}, distance {2:F1}\n", cam.GetType().Name, cam.transform.position, cam.Distance);
        return s.ToString();
    }
}
