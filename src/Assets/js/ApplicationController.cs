/*
 * Loads a building model from XML, shows it through a platform-specific orbit camera, and draws
 * immediate-mode GUI panels that filter element layers and storeys. The load paths are
 * parseResource, BeginParsing and the key-checking coroutine, and each one reaches fileParse.
 * fileParse hands the document to InsaatFactory, stores the returned hashtable in entityObjects,
 * computes the model centre and frames the camera. Storey visibility lives in the results array:
 * slot 0 is the show-all/hide-all flag and slot i+1 mirrors storey i. GUI handlers and typed input
 * only change results and set dirty flags, and Update applies them to the Storey objects. Awake
 * must run first, because it creates cam, scaleFactor and the input container that Start and OnGUI
 * rely on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using UnityEngine;

public class ApplicationController : MonoBehaviour
{
    /// <summary>
    /// Shared reference returned by Instance and assigned in Awake.
    /// </summary>
    private static ApplicationController instance;
    [HideInInspector]
    public Hashtable entityObjects;
    public GUISkin skin;

    /// <summary>
    /// Text shown in the info window. It is static so the static writeToConsole can set it, and
    /// each call replaces the previous message.
    /// </summary>
    private static string console;
    /// <summary>
    /// Orbit camera component added in Awake: MaxIOSCamera on iPhone and Android, MaxCamera
    /// everywhere else.
    /// </summary>
    private ICamera cam;
    [HideInInspector]
    public bool isOnWindow;
    public GameObject ok;
    /// <summary>
    /// Built by prepareVisibilityResults with one slot more than there are storeys. Index 0 is the
    /// all-storeys flag and index i+1 is the visibility of storey i.
    /// </summary>
    private bool[] results;
    private bool showBeams = false;
    private bool showSlabs = false;
    private bool showWalls = false;
    private bool showRibs = false;
    private bool showStoreys = false;
    public bool hideAllGUI = false;
    /// <summary>
    /// Category that the next typed label refers to. ShowItemInfo reads it, and it is reset to None
    /// after every lookup.
    /// </summary>
    private ShowItem lastSelection;
    /// <summary>
    /// Keyboard opened for an element or storey lookup. OnGUISideBarLayers polls it every GUI pass
    /// until it reports done.
    /// </summary>
    private TouchScreenKeyboard infoKeyboard;
    /// <summary>
    /// Current and target vertical offsets of the two sliding sidebars. A target of
    /// -262*scaleFactor keeps a panel pulled up so only its toggle button, drawn at 260 inside the
    /// group, stays on screen, and a target of 0 shows the whole panel. Update moves each current
    /// value toward its target.
    /// </summary>
    private float layersFlipRange;
    private float layersDesiredFlipRange;
    private float storeysFlipRange;
    private float storeysDesiredFlipRange;
    [HideInInspector]
    public float scaleFactor = 1;
    public Texture2D helpButtonTexture;
    public Texture2D samplesButtonTexture;
    public Texture2D fullScreenButton;
    
    private bool isSideBarStoreysOpen = false;
    private bool isSideBarLayersOpen = false;

    /// <summary>
    /// closeAllWindows closes these only when both are assigned.
    /// </summary>
    public FlipContainer socialFlipContainer;
    public FlipContainer filterFlipContainer;

    public Font font2x;
    public Font normal;
    [HideInInspector]
    public bool isOnTutorialMode = false;
    [HideInInspector]
    public bool isSampleProjectsWindowOpen = false;

    #region Private Members for Input Container
    private TextBox textBox = null;
    private Label inputExplanation = null;
    private Control inputContainer = null;
    /// <summary>
    /// Chooses what the input container's OK does: ShowItemInfo when true, SetStoreyVisibility when
    /// false.
    /// </summary>
    private bool isItemInfo;
    #endregion

    #region Public Members For Node Info
    [HideInInspector]
    public static bool isInfoWindowVisible;
    [HideInInspector]
    public Rect windowRect;
    private Vector2 windowScroll;
    #endregion

    /// <summary>
    /// Set by the storey show and hide buttons. SetStoreyVisibility writes !hideflag into each
    /// listed storey's slot.
    /// </summary>
    private bool hideflag = false;

    /// <summary>
    /// Number-pad keyboard for storey show/hide lists. It is separate from infoKeyboard, so a
    /// storey list and a lookup can be pending at the same time.
    /// </summary>
    private TouchScreenKeyboard keyboard;

    /// <summary>
    /// Set true when a load starts and false when the load ends.
    /// </summary>
    public bool isLoadingVisible = true;

    /// <summary>
    /// resultsUpdated means results[0] changed and must be copied to every slot.
    /// partialResultsUpdated means individual slots changed and the Storey objects need updating.
    /// Update consumes and clears both.
    /// </summary>
    private bool resultsUpdated;
    private bool partialResultsUpdated;

    #region Shake Detection

    /// <summary>
    /// Bounding box of the grid endpoints in Unity axes (input y and z swapped) and its centre. The
    /// camera is framed on this box, and a shake returns the camera to its centre.
    /// </summary>
    private Vector3 centerPoint = Vector3.zero;
    private Vector3 min = Vector3.zero;
    private Vector3 max = Vector3.zero;

    [HideInInspector]
    public bool isReseting = true;

    /// <summary>
    /// Layer flags flipped by OnButtonClickHandler.
    /// </summary>
    [HideInInspector]
    public bool isColumnsVisible = true;
    [HideInInspector]
    public bool isSlabsVisible = true;
    [HideInInspector]
    public bool isBeamsVisible = true;
    [HideInInspector]
    public bool isWallsVisible = true;
    [HideInInspector]
    public bool isRibsVisible = true;
    #endregion

    #region Variables for ShakeDetection

    Vector3 acceleration;
    Vector3 deltaAcceleration;

    #endregion

    #region AccelerometerUpdateInterval

    /// <summary>
    /// 1/60 divided by a 1-second kernel gives a filter factor of about 0.0167, so each Update
    /// moves the smoothed acceleration about 1.7% toward the raw reading.
    /// </summary>
    private static float accelerometerUpdateInterval = 1.0f / 60.0f;

    private static float lowPassKernelWidthInSeconds = 1.0f;

    #endregion

    #region shakeDetectionThreshold

    /// <summary>
    /// Start squares this to 2.25, and Update compares that with sqrMagnitude. A shake therefore
    /// means a deviation of at least 1.5 g from the smoothed reading.
    /// </summary>
    private float shakeDetectionThreshold = 1.5f;

    #endregion

    #region clickbehaviour
    private float lowPassFilterFactor = accelerometerUpdateInterval / lowPassKernelWidthInSeconds;
    private Vector3 lowPassValue = Vector3.zero;

    private bool showColumns = true;

    /// <summary>
    /// Storey key filled by TryParse in ShowItemInfo; callers reset it to -1 after each lookup.
    /// </summary>
    private int kat = -1;
    /// <summary>
    /// Text typed on the storey keyboard. It survives reopening with the same button and is cleared
    /// when the other show/hide button is used.
    /// </summary>
    private string storeyText = string.Empty;
    private string prevTextHide = string.Empty;
    /// <summary>
    /// Records which storey button last opened the keyboard: 1 for show, 0 for hide, -1 after
    /// show-all or hide-all.
    /// </summary>
    private int prevbutton = -1;
    #endregion

    #region Singleton
    private ApplicationController() { }

    /// <summary>
    /// The sender's style name picks the layer. It flips the matching is*Visible flag and is also
    /// used as the key into entityObjects. Each node on a visible storey is then sent its own
    /// inverse visibility, so nodes toggle relative to their current state. While isReseting is
    /// true, no node events are sent.
    /// </summary>
    public void OnButtonClickHandler(object sender, System.EventArgs e)
    {
        string style = ((FlipperButton)sender).style.name;

        if (style.Equals("Ribs"))
        {
            this.isRibsVisible = !this.isRibsVisible;
        }
        if (style.Equals("Slabs"))
        {
            this.isSlabsVisible = !this.isSlabsVisible;
        }
        if (style.Equals("Beams"))
        {
            this.isBeamsVisible = !this.isBeamsVisible;
        }
        if (style.Equals("Walls"))
        {
            this.isWallsVisible = !this.isWallsVisible;
        }
        if (style.Equals("Columns"))
        {
            this.isColumnsVisible = !this.isColumnsVisible;
        }
        if (this.entityObjects != null)
        {
            foreach (Node n in ((Hashtable)this.entityObjects[style]).Values)
            {
                if (n.storey.Visible && !this.isReseting)
                {
                    n.sendVisiblityChangedEvent(!n.Visible, this);
                }
            }
        }
    }

    public static ApplicationController Instance
    {
        get { return instance; }
    }
    #endregion

    private void Awake()
    {
        // The condition is true whenever instance is not already this object, so every Awake makes
        // the awakening component the shared instance.
        if (instance == null || instance != this)
        {
            instance = this;
        }
        GameObject mainGameObject;
        // If no camera is tagged MainCamera, one is created and tagged so the later Camera.main
        // and Camera.mainCamera lookups find it.
        if (Camera.mainCamera != null)
        {
            mainGameObject = Camera.mainCamera.gameObject;
        }
        else
        {
            mainGameObject = new GameObject("Main Camera");
            mainGameObject.AddComponent("Camera");
            mainGameObject.tag = "MainCamera";
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer
            || Application.platform == RuntimePlatform.Android)
        {
            cam = mainGameObject.AddComponent<MaxIOSCamera>();
        }
        else
        {
            cam = mainGameObject.AddComponent<MaxCamera>();
        }

        // Sets fonts, scale and the input container before the first OnGUI pass.
        initlizeGUIParameters();
    }

    // Use this for initialization
    void Start()
    {
        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;

        // Squaring the threshold once here lets Update use sqrMagnitude without a square root.
        this.shakeDetectionThreshold *= this.shakeDetectionThreshold;
        // Starts the filter at the device's current reading instead of zero.
        this.lowPassValue = Input.acceleration;
        // Loads the bundled text asset named Empty through the same path as every project, which
        // sets up results and the camera.
        parseResource("Empty");
    }

    /// <summary>
    /// Boolean.Parse accepts "true" or "false" in any letter case and throws FormatException on any
    /// other text.
    /// </summary>
    private void SetLoadingVisibility(string visibility)
    {
        isLoadingVisible = Boolean.Parse(visibility);
    }

    /// <summary>
    /// Expects "key,xml" text and splits it at the first comma only, so the XML may itself contain
    /// commas: "abc,&lt;Orion&gt;..." gives key "abc". The text must contain a comma, because
    /// resource[1] exists only then. The key is posted to the server, and the XML is parsed only
    /// when the reply body parses as true. A network error, a reply that is not a boolean, or false
    /// all call the page function onValidationError. The loading flag is cleared in both cases.
    /// </summary>
    IEnumerator ValidateCoroutine(string resourceText)
    {
        string[] resource = resourceText.Split(",".ToCharArray(), 2);
        string key = resource[0];
        string resourceXML = resource[1];
        WWWForm form = new WWWForm();
        form.AddField("key", key);

        WWW www = new WWW("/helpers/check_key.ashx", form);
        yield return www;

        bool validKey = false;
        if (www.error != null)
        {
            Debug.LogError(www.error);
        }
        else
        {
            try
            {
                validKey = Boolean.Parse(www.text);
            }
            catch (Exception)
            {
                Debug.LogError("Unexpected response");
            }
        }

        if (validKey){
            parseResourceText(resourceXML);
        }
        else{
            Application.ExternalCall("onValidationError");
        }
        isLoadingVisible = false;
    }

    /// <summary>
    /// The argument is the whole comma-joined text that ValidateCoroutine splits, not just a key.
    /// </summary>
    private void ValidateAndLoad(string key)
    {
        StartCoroutine(ValidateCoroutine(key));
    }

    /// <summary>
    /// With a null argument nothing is parsed, but results is still rebuilt from the current
    /// entityObjects. A null XmlResolver stops LoadXml from fetching external entities or DTDs.
    /// LoadXml throws on malformed text, and the exception leaves this method before the loading
    /// flag is cleared.
    /// </summary>
    private void parseResourceText(string resourceXml)
    {
        isLoadingVisible = true;
        if (resourceXml != null)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(resourceXml);
            fileParse(doc);
        }

        prepareVisibilityResults();
    	isLoadingVisible = false;
    }

    /// <summary>
    /// The named asset must exist and be a TextAsset; otherwise res is null.
    /// </summary>
    private void parseResource(string resource)
    {
        isLoadingVisible = true;
    	TextAsset res = Resources.Load(resource) as TextAsset;

        parseResourceText(res.text);
    }

    /// <summary>
    /// The drawer's previous data is cleared only when a model was already loaded. A document is
    /// accepted only if Orion/Version/Type reads "Mobile" and it has neither StrutTypes nor
    /// SupportTypes; otherwise a message goes to the info window and entityObjects is kept.
    /// calculateCenterPoint must run before setCameraProperties, because the latter reads
    /// centerPoint, min and max.
    /// </summary>
    private void fileParse(XmlDocument doc)
    {
        if (entityObjects != null)
            Camera.mainCamera.GetComponent<InsaatDrawer>().clearAllData();

        if (doc != null)
        {
            if (doc.SelectSingleNode("Orion/Version/Type") != null)
            {
                if (doc.SelectSingleNode("Orion/Version/Type").InnerText.Equals("Mobile")
                    && (doc.SelectSingleNode("Orion/StrutTypes") == null)
                    && (doc.SelectSingleNode("Orion/SupportTypes") == null))
                {
                    InsaatFactory factory = new InsaatFactory();
                    entityObjects = factory.parseDoc(doc);
                    calculateCenterPoint();
                    setCameraProperties();
                }
                else
                {
                    writeToConsole("Döküman mobile değil");
                }
            }
            else
            {
                writeToConsole("Döküman tipi belirtilmemiş");
            }
        }
        prepareVisibilityResults();
    }

    /// <summary>
    /// An empty path loads the bundled sample Ornek1 at once. Any other path is downloaded first.
    /// The finally block clears the loading flag even when LoadXml or fileParse throws, and the
    /// exception then ends the coroutine.
    /// </summary>
    IEnumerator BeginParsing(string filePath)
    {
        isLoadingVisible = true;
        if (filePath.Equals(string.Empty))
        {
            parseResource("Ornek1");
        }
        else
        {
            WWW www = new WWW(filePath);
            yield return www;

            if (www.error == null)
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                try
                {
                    doc.LoadXml(www.text);
                    fileParse(doc);
                }
                finally
                {
                    isLoadingVisible = false;
                }
            }
            else
            {
                writeToConsole("\nDöküman indirilemiyor.");
                isLoadingVisible = false;
            }
        }
    }

    /// <summary>
    /// Slot 0 starts true, and each following slot copies a storey's current Visible. For example,
    /// three storeys give a length of 4: [true, v, v, v].
    /// </summary>
    private void prepareVisibilityResults()
    {
        if (entityObjects != null)
        {
            Hashtable storeys = (Hashtable)entityObjects["Storeys"];
            results = new bool[storeys.Values.Count + 1];
            this.results[0] = true;
            int counter = 1;
            foreach (Storey s in storeys.Values)
            {
                this.results[counter] = s.Visible;
                counter++;
            }
        }
    }

    /// <summary>
    /// The orbit target and the camera both start at the model centre with identity rotation, and
    /// the drawer is invalidated afterwards. MaxDistance is the box diagonal plus the distance from
    /// max to the centre. For min (0,0,0), max (30,0,40) and centre (15,0,20) that is 50 + 25 = 75,
    /// so Distance starts at 150 and an orthographic size would be 7.5.
    /// </summary>
    private void setCameraProperties()
    {
        cam.Target.transform.position = this.centerPoint;
        Camera.main.transform.position = this.centerPoint;
        Camera.mainCamera.transform.rotation = Quaternion.identity;
        if (Camera.mainCamera.orthographic)
        {
            Camera.mainCamera.orthographicSize = (Vector3.Distance(max, min) + Vector3.Distance(max, centerPoint)) / 10;
        }
        cam.MaxDistance = Vector3.Distance(max, min) + Vector3.Distance(max, centerPoint);
        cam.Distance = cam.MaxDistance * 2;
        cam.Init();

        Camera.mainCamera.GetComponent<InsaatDrawer>().Invalidate();
    }

    /// <summary>
    /// Grid points are read with y and z swapped: input (x,y,z) becomes Unity (x,z,y), so the plan
    /// lies in Unity's x-z plane and height runs along y. min and max are first seeded from the
    /// grid stored under key 0. Centre x and z are the midpoints of the grid extents. Centre y is
    /// the midpoint between the lowest and highest storey z, where both extremes start at 0, so 0
    /// is always inside that range: storeys at 3, 6 and 9 give a centre y of 4.5.
    /// </summary>
    private void calculateCenterPoint()
    {
        Hashtable grids = (Hashtable)entityObjects["Grids"];
        Hashtable storeys = (Hashtable)entityObjects["Storeys"];

        if (grids.Values.Count > 0)
        {
            Vector3 ptemp = ((Grid)grids[0]).pt1;
            this.min = new Vector3(ptemp.x, ptemp.z, ptemp.y);
            this.max = new Vector3(ptemp.x, ptemp.z, ptemp.y);
        }

        foreach (Grid g in grids.Values)
        {
            calculateMinPoint(g.pt1);
            calculateMaxPoint(g.pt1);

            calculateMinPoint(g.pt2);
            calculateMaxPoint(g.pt2);
        }

        float maxZ = 0;
        float minZ = 0;
        foreach (Storey s in storeys.Values)
        {
            maxZ = Mathf.Max(s.z, maxZ);
            minZ = Mathf.Min(s.z, minZ);
        }

        this.centerPoint = new Vector3((this.max.x + this.min.x) / 2, (maxZ + minZ) / 2, (this.max.z + this.min.z) / 2);
    }

    /// <summary>
    /// Applies the same y/z swap as the seed. Grid z widens min.y and grid y widens min.z.
    /// </summary>
    private void calculateMinPoint(Vector3 pt)
    {
        this.min.x = Mathf.Min(pt.x, this.min.x);
        this.min.y = Mathf.Min(pt.z, this.min.y);
        this.min.z = Mathf.Min(pt.y, this.min.z);
    }

    /// <summary>
    /// Mirror of calculateMinPoint, widening max with the same axis swap.
    /// </summary>
    private void calculateMaxPoint(Vector3 pt)
    {
        this.max.x = Mathf.Max(pt.x, this.max.x);
        this.max.y = Mathf.Max(pt.z, this.max.y);
        this.max.z = Mathf.Max(pt.y, this.max.z);
    }

    /// <summary>
    /// Replaces the message rather than appending to it, and makes the info window visible on the
    /// next GUI pass.
    /// </summary>
    public static void writeToConsole(string message)
    {
        console = string.Empty;
        console += message;
        isInfoWindowVisible = true;
    }

    /// <summary>
    /// Picks scale and font by DPI band. 260 to 320 gives 2 with font2x, above 160 and below 260
    /// gives 1.5, 160 or less gives 1, and above 320 gives dpi/100 with font2x, so 400 dpi gives 4.
    /// A DPI of 0, which Unity reports when it is unknown, falls into the 1 band. Exactly 260 dpi
    /// with a width of 2048 then overrides the band to 2.5.
    /// </summary>
    private void initlizeGUIParameters()
    {

        if (Screen.dpi >= 260 && Screen.dpi <= 320)
        {
            scaleFactor = 2;
            skin.font = font2x;
            skin.window.font = font2x;
            skin.GetStyle("InfoWindow").font = font2x;
            skin.GetStyle("Custom_Button").font = font2x;
            skin.GetStyle("Kapat").font = font2x;
        }
        else if(Screen.dpi < 260 && Screen.dpi > 160)
        {
            scaleFactor = 1.5f;
            skin.font = normal;
            skin.window.font = normal;
            skin.GetStyle("InfoWindow").font = normal;
            skin.GetStyle("Custom_Button").font = normal;
            skin.GetStyle("Kapat").font = normal;
        }
        else if(Screen.dpi <= 160)
        {
            scaleFactor = 1;
            skin.font = normal;
            skin.window.font = normal;
            skin.GetStyle("InfoWindow").font = normal;
            skin.GetStyle("Custom_Button").font = normal;
            skin.GetStyle("Kapat").font = normal;
        }
        else
        {
            scaleFactor = Screen.dpi / 100;
            skin.font = font2x;
            skin.window.font = font2x;
            skin.GetStyle("InfoWindow").font = font2x;
            skin.GetStyle("Custom_Button").font = font2x;
            skin.GetStyle("Kapat").font = font2x;
        }

        if (Screen.dpi == 260 && Screen.width == 2048)
        {
            scaleFactor = 2.5f;
            skin.font = font2x;
            skin.window.font = font2x;
            skin.GetStyle("InfoWindow").font = font2x;
            skin.GetStyle("Custom_Button").font = font2x;
            skin.GetStyle("Kapat").font = font2x;
        }
 
        isInfoWindowVisible = false;
        windowScroll = Vector2.zero;

        // Both sidebars start closed.
        this.storeysFlipRange = -262f * scaleFactor;
        this.storeysDesiredFlipRange = -262f * scaleFactor;
        this.layersFlipRange = -262f * scaleFactor;
        this.layersDesiredFlipRange = -262f * scaleFactor;
        // Starting info window rect, 400 by 400, centred on the screen.
        windowRect = new Rect(Screen.width / 2 - 200, Screen.height / 2 - 200, 400, 400);
        // The container is built hidden and added to GUIManager. Any stage mouse-down while it is
        // visible cancels it.
        this.inputContainer = CreateInputContainer();
        GUIManager.Instance.AddChild(inputContainer);
        GUIManager.Instance.MouseDown += new System.EventHandler(this.Stage_MouseDown);
    }

    /// <summary>
    /// A Label serves as the panel. It holds an explanation label, the text box, and Cancel and OK
    /// buttons. Cancel's right edge lines up with the text box's right edge and OK sits 2 px to its
    /// left, both 2 px below the box (y 65 + 25 + 2 = 92). The 320 by 125 size is not scaled, and
    /// the centre is computed once from the screen size at creation. The local variable shadows the
    /// field; the caller assigns the returned control to the field.
    /// </summary>
    private Control CreateInputContainer(){
        
        Label inputContainer = new Label();
        inputContainer.Style = skin.GetStyle("TextBox");
        inputContainer.Visible = false;
        inputContainer.VisibilityChanged += new System.EventHandler(inputContainer_VisibilityChanged);

        this.inputExplanation = new Label();
        this.inputExplanation.Text = string.Empty;
        this.inputExplanation.Style = skin.GetStyle("Explanation");
        this.inputExplanation.LeftTop = new Vector2(10f, 20f);
        this.inputExplanation.Size = new Vector2(300f, 50f);
        inputContainer.AddChild(this.inputExplanation);

        this.textBox = new TextBox();
        this.textBox.Id = "InputTextBox";
        this.textBox.Style = skin.GetStyle("TextBox");
        this.textBox.Size = new Vector2(300f, 25f);
        this.textBox.LeftTop = new Vector2(10f, 65f);
        this.textBox.KeyDown += new KeyEventHandler(textBox_KeyDown);
        inputContainer.AddChild(this.textBox);

        Button cancelButton = new Button();
        cancelButton.Style = skin.GetStyle("Button2");
        cancelButton.Text = "İptal";
        cancelButton.Size = new Vector2(100f, 25f);
        cancelButton.RightTop = new Vector2(textBox.Right, textBox.Bottom + 2f);
        cancelButton.Click += new System.EventHandler(inputContainer_CancelClick);
        inputContainer.AddChild(cancelButton);

        Button okButton = new Button();
        okButton.Style = skin.GetStyle("Button2");
        okButton.Text = "Tamam";
        okButton.Size = new Vector2(100f, 25f);
        okButton.RightTop = new Vector2(cancelButton.Left - 2f, textBox.Bottom + 2f);
        okButton.Click += new System.EventHandler(inputContainer_OkClick);
        inputContainer.AddChild(okButton);

        inputContainer.Size = new Vector2(320f, 125f);
        inputContainer.Center = new Vector2(Screen.width / 2, Screen.height / 2);

        return inputContainer;
    }

    /// <summary>
    /// The full-screen toggle is drawn unless the sample list is open. The other controls are drawn
    /// only while hideAllGUI is false. The sample list sets hideAllGUI on every pass, so its own
    /// buttons are what turn it off again. Image buttons are drawn at 30% of texture size times
    /// scaleFactor: a 200 px texture at scale 2 is drawn 120 px wide.
    /// </summary>
    protected void OnGUI()
    {
        GUI.skin = skin;

        if (!isOnTutorialMode)
        {
            if (!isSampleProjectsWindowOpen)
            {
                GUIStyle buttonStyle = new GUIStyle();
                buttonStyle.normal.background = fullScreenButton;
                float width = fullScreenButton.width;
                float height = fullScreenButton.height;
                // The full-screen button is centred at the bottom edge and flips hideAllGUI.
                if (GUI.Button(new Rect(Screen.width / 2 - ((width / 2) * scaleFactor * 0.3f), Screen.height - height * scaleFactor * 0.3f, (width * scaleFactor * 0.3f), (height * scaleFactor * 0.3f)), string.Empty, buttonStyle))
                {
                    if (hideAllGUI == true)
                        hideAllGUI = false;
                    else
                        hideAllGUI = true;
                }
            }

            if (hideAllGUI == false)
            {
                GUIStyle helpButtonStyle = new GUIStyle();
                GUIStyle samplesButtonStyle = new GUIStyle();
                helpButtonStyle.normal.background = helpButtonTexture;
                samplesButtonStyle.normal.background = samplesButtonTexture;
                float help_width = helpButtonTexture.width;
                float help_height = helpButtonTexture.height;
                float samples_width = samplesButtonTexture.width;
                float samples_height = samplesButtonTexture.height;
                // The samples button sits top-left. It closes the other panels before opening the
                // list.
                if (GUI.Button(new Rect(0.0f, 0.0f, (samples_width * 0.3f) * scaleFactor, (samples_height * 0.3f) * scaleFactor), string.Empty, samplesButtonStyle))
                {
                    closeAllWindows();
                    isSampleProjectsWindowOpen = true;
                }
                // The help button sits top-right and opens an external page in the browser.
                if (GUI.Button(new Rect(Screen.width - ((help_width * 0.3f) * scaleFactor), 0.0f, (help_width * 0.3f) * scaleFactor, (help_height * 0.3f) * scaleFactor), string.Empty, helpButtonStyle))
                {
                    Application.OpenURL("http://www.vendor.example/mobile/");
                }


                OnGUISideBarLayers();

                OnGUISideBarStoreys();

                OnGUIInfoWindow();
            }

            if (isSampleProjectsWindowOpen)
            {
                hideAllGUI = true;
                OnGUISampleProjects();
            }
        }
    }

    /// <summary>
    /// Both sidebar targets are only ever 0 or -262*scaleFactor, and both are below 1, so each call
    /// sends both sidebars toward closed. Open flip containers are closed only when both are
    /// assigned. hideAllGUI is not changed here.
    /// </summary>
    public void closeAllWindows()
    {
        if (this.storeysDesiredFlipRange < 1)
            this.storeysDesiredFlipRange = -262f * scaleFactor;
        if (this.layersDesiredFlipRange < 1)
            this.layersDesiredFlipRange = -262f * scaleFactor;

        if (filterFlipContainer != null && socialFlipContainer != null)
        {
            if (filterFlipContainer.state == FlipperStates.Open)
                filterFlipContainer.CloseFlipper();
            if (socialFlipContainer.state == FlipperStates.Open)
                socialFlipContainer.CloseFlipper();
        }
        isSampleProjectsWindowOpen = false;
    }

    /// <summary>
    /// The area is sized to the style's background texture times scaleFactor and centred on the
    /// screen. The loop draws Örnek 1 to Örnek 5. Choosing one loads the matching Ornek resource at
    /// once, inside the GUI pass.
    /// </summary>
    private void OnGUISampleProjects()
    {
        GUIStyle windowStyle = skin.GetStyle("Ornek_Projeler");
        GUILayout.BeginArea(new Rect((Screen.width / 2f) - ((windowStyle.normal.background.width * scaleFactor) / 2f), (Screen.height / 2f) - ((windowStyle.normal.background.height * scaleFactor) / 2f), windowStyle.normal.background.width * scaleFactor, windowStyle.normal.background.height * scaleFactor), string.Empty, windowStyle);
        GUILayout.Space(55f * scaleFactor);
        GUILayout.BeginVertical();
        GUIStyle localStyle = skin.GetStyle("Custom_Button");
        localStyle.fontSize = (int)(20f * scaleFactor);
        for (int i = 1; i < 6; i++)
        {
            if (GUILayout.Button("Örnek " + i, localStyle))
            {
                parseResource("Ornek" + i);
                isSampleProjectsWindowOpen = false;
                hideAllGUI = false;
            }
        }
        if (GUILayout.Button("İptal", localStyle))
        {
            hideAllGUI = false;
            isSampleProjectsWindowOpen = false;
        }
        GUILayout.EndVertical();
        GUILayout.EndArea();
    }


    /// <summary>
    /// Window id 0. The close button inside the window clears isInfoWindowVisible.
    /// </summary>
    private void OnGUIInfoWindow()
    {
        if (isInfoWindowVisible)
        {
            windowRect = GUILayout.Window(0, windowRect, DoMyWindow, "Bilgi Penceresi", skin.window,
                GUILayout.Width((400f * scaleFactor)),
                GUILayout.Height((250f * scaleFactor)));
            isOnWindow = windowRect.Contains(Event.current.mousePosition);
        }
    }

    /// <summary>
    /// The drag strip is the top 60*scaleFactor of the window, and its 10000 width covers any
    /// window width. The close button disables the MeshRenderer on Instance.ok, so ok must have
    /// one. closeAllWindows runs on every pass of this window, which keeps the sidebars and the
    /// sample list closed while the info window is open.
    /// </summary>
    private void DoMyWindow(int windowID)
    {
        GUIStyle l_style = skin.GetStyle("InfoWindow");
        l_style.fontSize = (int)(20f * scaleFactor);
        GUI.DragWindow(new Rect(0, 0, 10000, 60f * scaleFactor));

        GUILayout.Space(20f * scaleFactor);
        windowScroll = GUILayout.BeginScrollView(windowScroll,
            skin.horizontalScrollbar, skin.verticalScrollbar);

        GUILayout.Label(console, l_style);

        GUILayout.EndScrollView();
        GUILayout.Space(10f * scaleFactor);
        GUILayout.BeginHorizontal();
        GUILayout.Space(109f * scaleFactor);
        if (GUILayout.Button("Kapat", skin.GetStyle("Kapat"),
            GUILayout.Width(150f * scaleFactor), GUILayout.Height(35f * scaleFactor)))
        {
            Instance.ok.GetComponent<MeshRenderer>().enabled = false;
            isInfoWindowVisible = false;
        }

        GUILayout.EndHorizontal();

        // Close Opened Flip Containers.
        closeAllWindows();
    }

    /// <summary>
    /// Calls goToNode on each node whose label equals etiket exactly. Callers upper-case etiket, so
    /// only labels stored in upper case match.
    /// </summary>
    private void FindNodeForLabel<T>(List<T> nodes, string etiket)
        where T : Node
    {
        foreach (Node n in nodes)
        {
            if (n.label != null
                && n.label.Equals(etiket))
            {
                n.goToNode();
            }
        }
    }

    /// <summary>
    /// Accepts two input forms. With Storeys selected, the input is a bare storey key such as "3",
    /// which shows that storey's info. Otherwise it is "label, storey": "s12, 3" gives etiket "S12"
    /// and kat 3, and the matching list of storey 3 is searched. Parts after the second comma are
    /// ignored. A number that does not parse or an unknown storey does nothing.
    /// </summary>
    private void ShowItemInfo(string itemInput)
    {
        if (lastSelection == ShowItem.Storeys)
        {
            if (int.TryParse(itemInput, out kat)
                && ((Hashtable)entityObjects["Storeys"]).ContainsKey(kat))
            {
                Storey storey = (Storey)((Hashtable)entityObjects["Storeys"])[kat];
                storey.showStoreyInfo();
            }
        }
        else
        {
            string[] sections = itemInput.Split(new char[] { ',' });
            if (sections.Length > 1)
            {
                string katString = sections[1].ToUpper().Trim();

                if (lastSelection != ShowItem.None
                    && int.TryParse(katString, out kat))
                {
                    string etiket = sections[0];
                    etiket = etiket.Trim().ToUpper();


                    if (((Hashtable)entityObjects["Storeys"]).ContainsKey(kat))
                    {
                        Storey storey = (Storey)((Hashtable)entityObjects["Storeys"])[kat];

                        switch (lastSelection)
                        {
                            case ShowItem.Columns:
                                FindNodeForLabel<Column>(storey.columns, etiket);
                                break;
                            case ShowItem.Beams:
                                FindNodeForLabel<Beam>(storey.beams, etiket);
                                break;
                            case ShowItem.Slabs:
                                FindNodeForLabel<Slab>(storey.slabs, etiket);
                                break;
                            case ShowItem.Walls:
                                FindNodeForLabel<Wall>(storey.walls, etiket);
                                break;
                            case ShowItem.Ribs:
                                FindNodeForLabel<Rib>(storey.ribs, etiket);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// The regex finds single numbers or "a-b" ranges, each optionally followed by a comma, and
    /// skips anything between matches. With 6 storeys (results length 7) and hideflag false,
    /// "1,3-5,9" yields 1, 3, 4, 5 and 9. A range's upper end is clamped to 5, and single numbers
    /// are bounds-checked in the final loop, so 9 is dropped and slots 2, 4, 5 and 6 become true. A
    /// reversed range such as "5-3" becomes 3 to 5.
    /// </summary>
    private void SetStoreyVisibility(string storyInput)
    {
        storyInput = storyInput.ToUpper();

        List<int> storeys = new List<int>();
        Match match = Regex.Match(storyInput, @"(((?<min>\d+)\-(?<max>\d+))|(?<number>\d+)),?");
        while (match.Success)
        {
            if (match.Groups["number"].Success)
            {
                storeys.Add(int.Parse(match.Groups["number"].ToString()));
            }
            else
            {
                int minVal = int.Parse(match.Groups["min"].ToString());
                int maxVal = int.Parse(match.Groups["max"].ToString());
                int temp = minVal;
                minVal = Mathf.Min(temp, maxVal);
                maxVal = Mathf.Max(temp, maxVal);

                if (minVal < 0)
                {
                    minVal = 0;
                }

                if (maxVal > results.Length - 2)
                {
                    maxVal = results.Length - 2;
                }

                for (int j = minVal; j <= maxVal; j++)
                {
                    storeys.Add(j);
                }
            }

            match = match.NextMatch();
        }

        foreach (int i in storeys)
        {
            if (i < results.Length - 1 && i >= 0)
            {
                results[i + 1] = !hideflag;
                partialResultsUpdated = true;
            }
        }
    }


    #region Input Container Events

    /// <summary>
    /// Both paths clear the text and hide the panel. The lookup path also resets kat and
    /// lastSelection, the same way the keyboard path does.
    /// </summary>
    private void inputContainer_OkClick(object sender, System.EventArgs e)
    {
        if (isItemInfo)
        {
            ShowItemInfo(this.textBox.Text);
            kat = -1;
            textBox.Text = string.Empty;
            lastSelection = ShowItem.None;
        }
        else
        {
            SetStoreyVisibility(this.textBox.Text);
            this.textBox.Text = string.Empty;
        }
        this.inputContainer.Visible = false;
    }

    private void inputContainer_CancelClick(object sender, System.EventArgs e)
    {
        this.textBox.Text = string.Empty;
        this.inputContainer.Visible = false;
    }

    /// <summary>
    /// Focuses the text box whenever the panel becomes visible.
    /// </summary>
    private void inputContainer_VisibilityChanged(object sender, System.EventArgs e)
    {
        if (this.inputContainer.Visible)
        {
            GUIManager.Instance.Focus(this.textBox);
        }
    }

    /// <summary>
    /// Return acts as OK.
    /// </summary>
    private void textBox_KeyDown(object sender, KeyEventArgs args)
    {
        if (args.keyCode == KeyCode.Return)
        {
            inputContainer_OkClick(this, System.EventArgs.Empty);
        }
    }

    /// <summary>
    /// A mouse-down anywhere reported by GUIManager cancels an open panel.
    /// </summary>
    private void Stage_MouseDown(object sender, System.EventArgs e)
    {
        if (inputContainer.Visible)
        {
            inputContainer_CancelClick(sender, e);
        }
    }

    #endregion

    /// <summary>
    /// None means no lookup is pending. Storeys means the input is a bare storey number rather than
    /// "label, storey".
    /// </summary>
    private enum ShowItem
    {
        None,
        Columns,
        Beams,
        Slabs,
        Walls,
        Ribs,
        Storeys
    }

    /// <summary>
    /// The panel is anchored 210*scaleFactor from the right and slides vertically by
    /// layersFlipRange. Each category button opens a keyboard and remembers the category. A
    /// finished infoKeyboard is handled here, including one opened by the storey panel, because
    /// both panels share the field.
    /// </summary>
    private void OnGUISideBarLayers()
    {
        ShowItem selection = ShowItem.None;
        GUI.BeginGroup(new Rect((Screen.width - (210f * scaleFactor)), (0f * scaleFactor) + layersFlipRange, 142 * scaleFactor, 296 * scaleFactor), skin.GetStyle("Secim"));
        GUILayout.BeginArea(new Rect((2f * scaleFactor), (0f * scaleFactor), 138f * scaleFactor, 260f * scaleFactor));
        GUILayout.Space(2f * scaleFactor);

        if (GUILayout.Button(string.Empty, skin.GetStyle("Secim_Column"))) selection = ShowItem.Columns;
        GUILayout.Space(2f * scaleFactor);

        if (GUILayout.Button(string.Empty, skin.GetStyle("Secim_Wall"))) selection = ShowItem.Walls;
        GUILayout.Space(2f * scaleFactor);

        if (GUILayout.Button(string.Empty, skin.GetStyle("Secim_Beam"))) selection = ShowItem.Beams;
        GUILayout.Space(2f * scaleFactor);

        if (GUILayout.Button(string.Empty, skin.GetStyle("Secim_Slab"))) selection = ShowItem.Slabs;
        GUILayout.Space(2f * scaleFactor);

        if (GUILayout.Button(string.Empty, skin.GetStyle("Secim_Rib"))) selection = ShowItem.Ribs;

        if (selection != ShowItem.None)
        {
            this.infoKeyboard = TouchScreenKeyboard.Open(string.Empty,
                TouchScreenKeyboardType.Default);
            lastSelection = selection;
        }

        if (this.infoKeyboard != null)
        {
            if (this.infoKeyboard.done)
            {
                ShowItemInfo(this.infoKeyboard.text.Trim());
                kat = -1;
                lastSelection = ShowItem.None;
                this.infoKeyboard = null;
            }
        }

        GUILayout.EndArea();

        if (GUI.Button(new Rect(0f, 260f * scaleFactor, 130f * scaleFactor, 40f * scaleFactor), string.Empty, skin.button))
        {
            // Within 1 of the closed target means the panel is closed, so the others are closed
            // and this one opens; otherwise it closes. At scale 2 the closed target is -524, and
            // -524 - (-524) = 0, so the panel opens.
            if (this.layersDesiredFlipRange - (-262f * scaleFactor) < 1)
            {
                closeAllWindows();
                this.layersDesiredFlipRange = 0;
            }
            else if (this.layersDesiredFlipRange < 1)
            {
                this.layersDesiredFlipRange = -262f * scaleFactor;
            }
        }

        GUI.EndGroup();
    }

    /// <summary>
    /// Controls appear only after results exists and isReseting is false. Otherwise the group and
    /// area are closed empty and no toggle button is drawn.
    /// </summary>
    private void OnGUISideBarStoreys()
    {
        GUI.BeginGroup(new Rect((70f * scaleFactor), (0f * scaleFactor) + storeysFlipRange, 142 * scaleFactor, 296 * scaleFactor), skin.GetStyle("SideBar_Storeys"));

        GUILayout.BeginArea(new Rect((2f * scaleFactor), (0f * scaleFactor), 138f * scaleFactor, 260f * scaleFactor),
        string.Empty);
        GUILayout.BeginVertical();
        GUILayout.Space(2f * scaleFactor);
        if (results != null && !isReseting)
        {
            this.showStoreys = GUILayout.Button(string.Empty, skin.GetStyle("Kat_Bilgisi"));
            GUILayout.Space(2f * scaleFactor);
            // Pressing the same show or hide button again keeps the previously typed text.
            // Switching buttons clears it.
            if (GUILayout.Button(string.Empty, skin.GetStyle("Kat_Goster")))
            {
                if (this.prevbutton != 1)
                {
                    this.storeyText = string.Empty;
                }

                this.prevbutton = 1;
				keyboard = TouchScreenKeyboard.Open(storeyText,
                    TouchScreenKeyboardType.NumberPad);
                this.hideflag = false;
            }
            GUILayout.Space(2f * scaleFactor);
            if (GUILayout.Button(string.Empty, skin.GetStyle("Kat_Gizle")))
            {
                if (this.prevbutton != 0)
                {
                    this.storeyText = string.Empty;
                }

                this.prevbutton = 0;
                keyboard = TouchScreenKeyboard.Open(storeyText,
                    TouchScreenKeyboardType.NumberPad);
                this.hideflag = true;
            }
            GUILayout.Space(2f * scaleFactor);
            // Show-all and hide-all only set results[0] and resultsUpdated. Update copies the flag
            // to every storey.
            if (GUILayout.Button(string.Empty, skin.GetStyle("Tumunu_Goster")))
            {
                this.results[0] = true;
                this.resultsUpdated = true;
                this.prevbutton = -1;
            }
            GUILayout.Space(2f * scaleFactor);
            if (GUILayout.Button(string.Empty, skin.GetStyle("Tumunu_Gizle")))
            {
                this.results[0] = false;
                this.resultsUpdated = true;
                this.prevbutton = -1;
            }

            // Kat_Bilgisi starts a storey lookup through the shared infoKeyboard.
            if (showStoreys) 
            {
                this.infoKeyboard = TouchScreenKeyboard.Open(string.Empty,
                    TouchScreenKeyboardType.NumberPad);
                this.lastSelection = ShowItem.Storeys;
            }

            if (keyboard != null)
            {


                // The keyboard text is copied on every pass, so partial input survives if the
                // keyboard is reopened with the same button.
                this.storeyText = keyboard.text;

                if (keyboard.done)
                {
                    SetStoreyVisibility(this.storeyText);
                    keyboard = null;
                    this.storeyText = string.Empty;
                }
            }

            GUILayout.EndVertical();
            GUILayout.EndArea();

            if (GUI.Button(new Rect(0f * scaleFactor, 260f * scaleFactor, 140f * scaleFactor, 40f * scaleFactor), string.Empty, skin.GetStyle("Button")))
            {
                // Same open/close test as the layers panel.
                if (this.storeysDesiredFlipRange - (-262f * scaleFactor) < 1)
                {
                    closeAllWindows();
                    this.storeysDesiredFlipRange = 0f * scaleFactor;
                }
                else if (this.storeysDesiredFlipRange < 1)
                {
                    this.storeysDesiredFlipRange = -262f * scaleFactor;
                }
            }
        }
        else
        {
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }
        GUI.EndGroup();
    }


    /// <summary>
    /// Each frame the sidebar offsets move 5*deltaTime of the remaining distance, about 8% per
    /// frame at 60 fps, so they approach their targets smoothly.
    /// </summary>
    void Update()
    {
        this.layersFlipRange += (this.layersDesiredFlipRange - this.layersFlipRange) * Time.deltaTime * 5;
        this.storeysFlipRange += (this.storeysDesiredFlipRange - this.storeysFlipRange) * Time.deltaTime * 5;
        if (results != null && !isReseting)
        {
            if (resultsUpdated)
            {
                // results[0] is copied to every slot in either branch, and partialResultsUpdated
                // makes the next block push the values to the storeys.
                if (results[0] == false)
                {
                    for (int i = 1; i < results.Length; i++)
                    {
                        results[i] = false;
                    }

                    this.partialResultsUpdated = true;
                }

                if (results[0] == true)
                {
                    for (int i = 1; i < results.Length; i++)
                    {
                        results[i] = true;
                    }

                    this.partialResultsUpdated = true;
                }
                this.resultsUpdated = false;
            }

            if (partialResultsUpdated)
            {
                for (int i = 1; i < results.Length; i++)
                {
                    // Slot i is applied to the storey stored under key i-1, so storey keys are
                    // expected to run from 0 to count-1.
                    Storey s = (Storey)((Hashtable)entityObjects["Storeys"])[i - 1];
                    s.SetVisibility(results[i]);
                }
                this.partialResultsUpdated = false;
            }
        }

        #region ShakeDetection
        // Compares the raw reading with its slow average. A jolt where they differ by (1.2, 0.9,
        // 0) gives a sqrMagnitude of 2.25 and re-centres the camera at MaxDistance. The call
        // repeats on every frame the condition holds.
        acceleration = Input.acceleration;

        lowPassValue = Vector3.Lerp(lowPassValue, acceleration, lowPassFilterFactor);

        deltaAcceleration = acceleration - lowPassValue;
        if (deltaAcceleration.sqrMagnitude >= shakeDetectionThreshold)
        {
            cam.animateToTarget(this.centerPoint, this.cam.MaxDistance, Quaternion.identity);
        }
        #endregion
    }

}
