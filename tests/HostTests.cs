/*
 * Drives the whole program through Host the way a user would, with clicks, typed text, drags,
 * touches and frame steps. It then checks what GUI.drawn shows or what the scene holds. Each test
 * builds a new Host, while the helpers read static state such as Player.objects, GUI.drawn,
 * Camera.main and ApplicationController.Instance rather than the Host itself. Drawn and Marked
 * turn scene state into names and the picked Node, which keeps assertions short.
 */
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Each job driven from the start's scene and commands, as a person would, reading the screen or the scene.
public class HostTests
{
    /// <summary>
    /// Opens a sample by clicking the samples button and then its entry, on a fresh 1024x768, 96
    /// dpi Host.
    /// </summary>
    static Host Open(string sample, RuntimePlatform platform = RuntimePlatform.WindowsWebPlayer)
    {
        Host host = new Host(platform, 96, 1024, 768);
        host.Command("click samples");
        host.Command("click Örnek " + sample);
        return host;
    }

    static string[] Names() { return GUI.drawn.Select(e => e.name).ToArray(); }

    // The combined meshes drawn for a storey.
    static string[] Drawn(int storey)
    {
        // The Storeys table is indexed with the storey number passed in.
        Storey s = (Storey)((Hashtable)ApplicationController.Instance.entityObjects["Storeys"])[storey];
        // Counts only direct children of the storey whose renderer is enabled, so hidden storeys
        // and element types drop out of the names.
        return Player.objects.Where(o => o.transform.parent == s.gameObject.transform && o.renderer != null && o.renderer.enabled)
            .Select(o => o.name).ToArray();
    }

    /// <summary>
    /// The marker object's renderer shows whether anything is picked; while it is off the result is
    /// null even if a target is still set.
    /// </summary>
    static Node Marked(Host host) { return host.ok.renderer.enabled ? host.ok.GetComponent<OkBehaviour>().target : null; }

    static MaxCamera Cam() { return Camera.main.GetComponent<MaxCamera>(); }

    [Fact]
    public void StartUpPicksTheCameraByPlatformAndTheGuiScaleByDpi()
    {
        new Host(RuntimePlatform.WindowsWebPlayer, 96, 1024, 768);
        Assert.IsType<MaxCamera>(Cam());
        Assert.Subset(Names().ToHashSet(), new[] { "fullscreen", "samples", "help", "Secim", "SideBar_Storeys", "Filtre", "Sosyal" }.ToHashSet());
        // The samples button is 60 wide at 96 dpi, and 120 at 300 dpi below.
        Assert.Equal(60f, GUI.drawn.Single(e => e.name == "samples").rect.Value.width, 3);

        new Host(RuntimePlatform.Android, 300, 1024, 768);
        Assert.IsType<MaxIOSCamera>(Cam());
        Assert.Equal(120f, GUI.drawn.Single(e => e.name == "samples").rect.Value.width, 3);
    }

    [Fact]
    public void OpeningASampleReplacesTheModelAndCentresTheCamera()
    {
        Host host = Open("2");
        Assert.Equal(new[] { "BeamCombiner", "WallCombiner", "ColumnCombiner", "SlabCombiner" }, Drawn(2));
        // GL.lines is counted in pairs of points, giving five lines, which matches the five
        // TextBehaviour labels checked next.
        Assert.Equal(5, GL.lines.Count / 2);
        Assert.Equal(5, Player.objects.Count(o => o.GetComponent<TextBehaviour>() != null));
        // Comparing ToString output rounds both vectors to one decimal, which absorbs float error.
        Assert.Equal(new Vector3(4.5f, 4.6f, 2.5f).ToString(), Cam().Target.position.ToString());

        host.Command("click samples");
        host.Command("click Örnek 1");
        Assert.DoesNotContain(Player.objects, o => o.name.StartsWith("Wall"));
        Assert.Equal(3, ((Hashtable)ApplicationController.Instance.entityObjects["Storeys"]).Count);

        host.Command("click samples");
        Assert.Contains("Örnek 5", Names());
        // Clicking İptal closes the samples list without loading and leaves the main buttons
        // drawn.
        host.Command("click İptal");
        Assert.DoesNotContain("Örnek 5", Names());
        Assert.Contains("samples", Names());
    }

    [Fact]
    public void LoadingFromAUrlSaysWhatWentWrong()
    {
        Host host = new Host(RuntimePlatform.WindowsWebPlayer, 96, 1024, 768);
        string dir = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(dir, "other.xml"), "<Orion><Version><Type>Desktop</Type></Version></Orion>");
        File.WriteAllText(Path.Combine(dir, "none.xml"), "<Orion/>");
        File.Copy(Path.Combine(System.AppContext.BaseDirectory, "Resources", "Ornek3.xml"), Path.Combine(dir, "model.xml"));

        // Each bad file must produce its own message among the drawn names: a missing file, a Type
        // other than Mobile, and no Type at all.
        host.Command("send BeginParsing file://" + dir + "/missing.xml");
        Assert.Contains("\nDöküman indirilemiyor.", Names());
        host.Command("send BeginParsing file://" + dir + "/other.xml");
        Assert.Contains("Döküman mobile değil", Names());
        host.Command("send BeginParsing file://" + dir + "/none.xml");
        Assert.Contains("Döküman tipi belirtilmemiş", Names());
        host.Command("send BeginParsing file://" + dir + "/model.xml");
        Assert.Contains("RibCombiner", Drawn(1));
        host.Command("send BeginParsing");
        Assert.Equal(3, ((Hashtable)ApplicationController.Instance.entityObjects["Storeys"]).Count);
    }

    [Fact]
    public void LoadingWithAKeyIsRefused()
    {
        Host host = new Host(RuntimePlatform.WindowsWebPlayer, 96, 1024, 768);
        // The text after KEY, is a whole sample file; it must be refused through an external call
        // and leave the Storeys table empty.
        host.Command("send ValidateAndLoad KEY," + File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Resources", "Ornek1.xml")));
        Assert.Contains("ExternalCall onValidationError", Application.calls);
        Assert.Empty((Hashtable)ApplicationController.Instance.entityObjects["Storeys"]);
    }

    [Fact]
    public void PickingAnElementShowsItsDataUntilClosed()
    {
        Host host = Open("1");
        host.Command("dblclick Column 3");
        Assert.Equal("Column 3", Marked(host).gameObject.name);
        Assert.Contains("Bilgi Penceresi", Names());
        Assert.Contains("Kolon: S4\nKat: 1\nKesit: 40/40 cm\n", Names());

        host.Command("click Kapat");
        Assert.Null(Marked(host));
        Assert.DoesNotContain("Bilgi Penceresi", Names());
    }

    [Fact]
    public void FindingAnElementByLabelAndStorey()
    {
        Host host = Open("5");
        host.Command("click Secim_Beam");
        // Storey 9 does not exist and x is not a number; both leave nothing picked, and Secim_Beam
        // is clicked again before each new try.
        host.Command("type k2, 9");
        Assert.Null(Marked(host));
        host.Command("click Secim_Beam");
        host.Command("type k2, x");
        Assert.Null(Marked(host));

        host.Command("click Secim_Beam");
        host.Command("type k2, 3");
        Node found = Marked(host);
        Assert.Equal("K2", found.label);
        Assert.Equal(3, found.storey.id);
        Assert.Contains("Kiriş: K2\nKat: 3\nKesit: 25/50 cm\n", Names());
    }

    [Fact]
    public void FindingByLabelPassesOverAnElementWithNoLabel()
    {
        Host host = new Host(RuntimePlatform.WindowsWebPlayer, 96, 1024, 768);
        // {0} sets the x of both insertion points and {1} the CustomData, so the first column at x
        // 0 has no label and the second, at 500, is C2.
        string col = "<Col><Storey>1</Storey><DelZ><Top>0,0</Top><Bot>0,0</Bot></DelZ><Angle>0</Angle><Handles><Section>1,1</Section></Handles>"
            + "<InsPts><Pt>{0},0</Pt><Pt>{0},0</Pt></InsPts><BotStorey>1,0</BotStorey>{1}</Col>";
        string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "model.xml");
        File.WriteAllText(file, "<Orion><Version><Type>Mobile</Type></Version>"
            + "<Storeys><Storey Label=\"1. Kat\"><Id>1</Id><h>300</h><z>300</z><Flag>-1</Flag></Storey></Storeys>"
            + "<ElmSections><ESec><Handle>1</Handle><Label>S40/40</Label><b>40,40</b><e>0,0</e>"
            + "<NGons><NGon><vtx>-20,-20,0</vtx><vtx>20,-20,0</vtx><vtx>20,20,0</vtx><vtx>-20,20,0</vtx></NGon></NGons></ESec></ElmSections><Columns>"
            + string.Format(col, 0, "") + string.Format(col, 500,
                "<CustomData><Storey Etiket=\"C2\" Tip=\"Kolon: C2\" Kat=\"Kat: 1\" Bilgi=\"\"><Id>1</Id></Storey></CustomData>")
            + "</Columns></Orion>");
        host.Command("send BeginParsing file://" + file);

        host.Command("click Secim_Column");
        host.Command("type C2, 1");
        Assert.Equal("C2", Marked(host).label);
        // Passing over the unlabelled column must log nothing that starts with Error.
        Assert.DoesNotContain(Debug.lines, l => l.StartsWith("Error"));
    }

    [Fact]
    public void StoreyDataShowsNameLevelAndHeight()
    {
        Host host = Open("2");
        host.Command("click Kat_Bilgisi");
        host.Command("type 2");
        Assert.Contains("Kat İsmi:            2. Kat\nKot:                 +6.20 m\nKat Yüksekliği:   3.00 m", Names());
    }

    [Fact]
    public void ShowingAndHidingStoreys()
    {
        Host host = Open("5");
        host.Command("click Kat_Gizle");
        // 1-2 is a range: storeys 1 and 2 go and storey 3 stays.
        host.Command("type 1-2");
        Assert.Empty(Drawn(1));
        Assert.Empty(Drawn(2));
        Assert.NotEmpty(Drawn(3));

        host.Command("click Kat_Goster");
        host.Command("type 2");
        Assert.Empty(Drawn(1));
        Assert.NotEmpty(Drawn(2));

        host.Command("click Tumunu_Gizle");
        Assert.Empty(Drawn(3));
        host.Command("click Tumunu_Goster");
        // After showing all, storey 1 again draws its four combined meshes.
        Assert.Equal(4, Drawn(1).Length);
    }

    [Fact]
    public void ShowingAndHidingAnElementType()
    {
        Host host = Open("5");
        host.Command("click Kat_Gizle");
        host.Command("type 3");
        host.Command("click Filtre");
        host.Command("click Columns");
        // With storey 3 hidden, turning Columns off removes ColumnCombiner from storey 1, and a
        // second click brings it back.
        Assert.Equal(new[] { "BeamCombiner", "WallCombiner", "SlabCombiner" }, Drawn(1));
        Assert.Empty(Drawn(3));

        host.Command("click Columns");
        Assert.Contains("ColumnCombiner", Drawn(1));
    }

    [Fact]
    public void TurningTheCameraWithTheMouse()
    {
        Host host = Open("1");
        Transform cam = Camera.main.transform;
        float max = Cam().MaxDistance;
        Vector3 target = Cam().Target.position;

        host.Command("drag left 10 0");
        // forward.x is compared to two decimals; it is 0 again after each shake below, so a left
        // drag must turn it away from 0.
        Assert.NotEqual(0f, cam.forward.x, 2);
        host.Command("drag right 5 5");
        Assert.NotEqual(target.ToString(), Cam().Target.position.ToString());
        host.Command("scroll 0.5");
        Assert.Equal(1.5f * max, Cam().Distance, 2);

        host.Command("shake");
        host.Command("frames 60");
        // Sixty frames give the eased return time to settle within the rounding compared here.
        Assert.Equal(target.ToString(), Cam().Target.position.ToString());
        Assert.Equal(0f, cam.forward.x, 2);

        // A shake where only the turn differs still turns the camera all the way back.
        host.Command("drag left 10 0");
        host.Command("shake");
        host.Command("frames 60");
        Assert.Equal(0f, cam.forward.x, 2);
    }

    [Fact]
    public void TouchingOnAndroid()
    {
        Host host = Open("2", RuntimePlatform.Android);
        host.Command("tap2 Wall 0");
        Assert.Equal("P1", Marked(host).label);
        host.Command("click Kapat");

        float distance = Cam().Distance;
        host.Command("swipe 50 0");
        Assert.NotEqual(0f, Camera.main.transform.forward.x, 2);
        host.Command("pinch 100");
        Assert.True(Cam().Distance < distance);
    }

    [Fact]
    public void FullScreenHelpAndSidebarTabs()
    {
        Host host = new Host(RuntimePlatform.WindowsWebPlayer, 96, 1024, 768);
        host.Command("click fullscreen");
        Assert.Equal(new[] { "fullscreen" }, Names());
        host.Command("click fullscreen");
        Assert.Contains("samples", Names());

        host.Command("click help");
        Assert.Contains("OpenURL http://www.vendor.example/mobile/", Application.calls);

        host.Command("click button");
        // The tab named button slides the Secim panel: open puts its y above -5, closed puts it
        // below -250.
        Assert.True(GUI.drawn.Single(e => e.name == "Secim").rect.Value.y > -5);
        host.Command("click button");
        Assert.True(GUI.drawn.Single(e => e.name == "Secim").rect.Value.y < -250);
    }

    // The rules the jobs rest on.

    [Fact]
    public void StoreyListsTakeRangesEitherWayAndSkipStoreysThatDoNotExist()
    {
        Host host = Open("5");
        host.Command("click Kat_Gizle");
        // 3-1 is a reversed range and 7 a storey that does not exist; all three real storeys must
        // still be hidden.
        host.Command("type 3-1,7");
        Assert.Empty(Drawn(1));
        Assert.Empty(Drawn(2));
        Assert.Empty(Drawn(3));

        host.Command("click Tumunu_Goster");
        host.Command("click Kat_Gizle");
        // A range running past the last storey still hides storeys 2 and 3.
        host.Command("type 2-9");
        Assert.NotEmpty(Drawn(1));
        Assert.Empty(Drawn(2));
        Assert.Empty(Drawn(3));
    }

    [Fact]
    public void TwoClicksMoreThanHalfASecondApartAreNotADoubleClick()
    {
        Host host = Open("1");
        GameObject column = Player.objects.First(o => o.name == "Column 3");
        // The pointer is set to the column's collider centre on screen, so each mouse release
        // below lands on Column 3.
        Input.mousePosition = Camera.main.WorldToScreenPoint(column.transform.position + column.GetComponent<BoxCollider>().center);
        Input.mouseUp[0] = true;
        // Eighteen frames part the first two releases, more than half a second as the test name
        // says, so they do not pair; the third release, two frames after the second, does.
        host.Frames(18);
        Input.mouseUp[0] = true;
        host.Frames(2);
        Assert.Null(Marked(host));

        Input.mouseUp[0] = true;
        host.Frames(2);
        Assert.Equal("Column 3", Marked(host).gameObject.name);
    }

    [Fact]
    public void ZoomStaysBetweenItsMinimumAndTwiceTheMaximumDistance()
    {
        Host host = Open("1");
        host.Command("scroll -100");
        // With zoomRate 0.5, a scroll of -100 asks for 51 times the distance and clamps to twice
        // MaxDistance; a scroll of 100 goes below zero and clamps to minDistance.
        Assert.Equal(2 * Cam().MaxDistance, Cam().Distance, 3);
        host.Command("scroll 100");
        Assert.Equal(Cam().minDistance, Cam().Distance, 3);
    }
}
