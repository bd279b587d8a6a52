/*
 * Drives the game's two Scaleform movies, a map movie and an interface movie layered above it, by
 * routing touch and mouse input between them and controlling the map's pan and zoom. Update
 * creates the preloader on its first call. After that, each frame it advances any eased pan
 * started by centerOn, eases the zoom back after a pinch, and turns presses, drags and releases
 * into either map scrolling or mouse events for the movies. FixedUpdate handles two-finger pinch
 * zoom through zoomBy. The static movies, movePoint and zoom state are shared by the static
 * centering helpers and the instance, so CreateGameMC and CreateUIMC must have run before any of
 * them are used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Scaleform;

public class CameraMovie : SFCamera
{
    /// <summary>
    /// Scale applied to the change in pinch distance before it becomes a relative zoom step in
    /// FixedUpdate.
    /// </summary>
    public float stepPerSecond = 0.5f;

    const float MIN_ZOOM = 0.3f;
    const float MAX_ZOOM = 3f;
    /// <summary>
    /// Zoom level that Update eases back to after a pinch ends above it.
    /// </summary>
    const float ZOOM_BACK = 1.5f;

    static MainMC mov;
    static InterfaceMC interfaceMov;

    bool initialized = false;

    public static CameraMovie instance;

    /// <summary>
    /// Pointer position at the previous drag step; each pan moves the map by the difference from
    /// it.
    /// </summary>
    Vector2 touchPos = new Vector2(0, 0);

    /// <summary>
    /// Finger distance from the last pinch step. It is reset to 0 whenever the pinch stops, so an
    /// unchanged distance is skipped only while a pinch continues.
    /// </summary>
    float lastDistance;

    Vector2 prevPivot = Vector2.zero;
    Vector2 moveTo;

    public static bool scrollEnabled = true;
    public static bool isScrolling = false;

    public static float currentZoom = 1f;

    Vector2 firstTouchPos;
    /// <summary>
    /// startDrag is true from the press until release. startScrollMap is set only when the press
    /// missed the interface and landed on the map; the drag then pans the map instead of reaching
    /// the movies.
    /// </summary>
    bool startDrag, startScrollMap;

    static Value watched;

    public static event PlayerItemsHandler cameraReached;

    public static bool moveVP = false;
    /// <summary>
    /// Target viewport offset shared by the centering helpers and the eased pan in Update.
    /// </summary>
    private static Vector2 movePoint = new Vector2();
    public IEnumerator Start()
    {
        SF_SetKey("YOUR_SCALEFORM_LICENSE_KEY");
        SF_SetTextureCount(500);
        instance = this;
        Application.targetFrameRate = 60;
        return base.Start();
    }

    private void FixedUpdate()
    {
        if (!scrollEnabled)
        {
            return;
        }

        // Pinch zoom needs two fingers with at least one of them moving; otherwise the distance
        // history is cleared.
        if (Input.touchCount < 2)
        {
            lastDistance = 0f;
            return;
        }

        if (Input.touches[0].phase != TouchPhase.Moved && Input.touches[1].phase != TouchPhase.Moved)
        {
            lastDistance = 0f;
            return;
        }

        Touch touchZero = Input.touches[0];
        Touch touchOne = Input.touches[1];

        float distance = Vector2.Distance(touchZero.position, touchOne.position);
        if (distance == lastDistance)
        {
            return;
        }

        // Compares the current finger separation with the separation one step earlier, rebuilt by
        // subtracting each touch's deltaPosition. Spreading the fingers gives a positive
        // difference and zooms in. For example, a 20 pixel spread, a 0.02 second fixed step and
        // stepPerSecond 0.5 give zoomBy(0.2), which takes zoom 1 to 1.2.
        float touchDeltaMag = (touchOne.position - touchZero.position).magnitude;
        float prevTouchDeltaMag = (touchOne.position - touchOne.deltaPosition - (touchZero.position - touchZero.deltaPosition)).magnitude;

        float deltaMagnitudeDiff = touchDeltaMag - prevTouchDeltaMag;

        zoomBy(deltaMagnitudeDiff * Time.deltaTime * stepPerSecond);

        lastDistance = distance;
    }

    public static void centerOn(Value entity)
    {
        // Starts an eased pan: the target is only stored here, and Update moves toward it over
        // later frames.
        Value screenPt = entity.GetMember("screenPt");
        movePoint.x = (float)screenPt.GetMember("x").GetNumber();
        movePoint.y = (float)screenPt.GetMember("y").GetNumber();
        moveThePoint();
        moveVP = true;
    }

    public static void quickCenter(Value entity)
    {
        Value screenPt = entity.GetMember("screenPt");
        movePoint.x = (float)screenPt.GetMember("x").GetNumber();
        movePoint.y = (float)screenPt.GetMember("y").GetNumber();
        moveThePoint();

        // Jumps to the target in one call instead of easing; the target is negated when passed to
        // the movie.
        mov.MoveViewPort(-(int)movePoint.x, -(int)movePoint.y);
    }

    public static void quickCenter(Vector2 coords)
    {
        // Converts map coordinates to screen coordinates through the map view's isoToScreen before
        // centering.
        Value screen = PlayerEntities.mapView.Invoke("isoToScreen",
            (double)coords.x, (double)coords.y
        );
        movePoint.x = (float)screen.GetMember("x").GetNumber();
        movePoint.y = (float)screen.GetMember("y").GetNumber();
        moveThePoint();

        mov.MoveViewPort(-(int)movePoint.x, -(int)movePoint.y);
    }

    /// <summary>
    /// Shifts the target by half the screen (integer division) so the point ends up in the middle.
    /// It then caps each axis at the negated bottom-right bound minus the screen size; with
    /// bottomRightBound.x of -3000 and a 1280 pixel screen, x is capped at 1720.
    /// </summary>
    private static void moveThePoint()
    {
        movePoint.x -= Screen.width / 2;
        movePoint.y -= Screen.height / 2;

        if (movePoint.x > -MainMC.instance.bottomRightBound.x - Screen.width)
        {
            movePoint.x = -MainMC.instance.bottomRightBound.x - Screen.width;
        }
        if (movePoint.y > -MainMC.instance.bottomRightBound.y - Screen.height)
        {
            movePoint.y = -MainMC.instance.bottomRightBound.y - Screen.height;
        }
    }
    /// <summary>
    /// Applies delta as a fraction of the current zoom, so the same delta changes zoom by the same
    /// ratio at any level: 0.1 turns 2 into 2.2. The result is clamped to 0.3..3 before the map
    /// movie receives it.
    /// </summary>
    public void zoomBy(float delta)
    {
        currentZoom += delta * currentZoom;
        checkZoomBounds();
        MainMC.instance.SetZoom(currentZoom);
    }

    public void setZoom(float zoom)
    {
        currentZoom = zoom;
        checkZoomBounds();
        MainMC.instance.SetZoom(currentZoom);
    }

    public void checkZoomBounds()
    {
        if (currentZoom > MAX_ZOOM)
        {
            currentZoom = MAX_ZOOM;
        }
        else if (currentZoom < MIN_ZOOM)
        {
            currentZoom = MIN_ZOOM;
        }
    }

    /// <summary>
    /// Set when a touch ends during a pinch while zoom is above ZOOM_BACK; Update then eases the
    /// zoom back.
    /// </summary>
    bool zoomOut;
    public new void Update()
    {
        // The preloader movie is created on the first Update rather than in Start.
        if (!initialized)
        {
            initialized = true;
            CreatePreloader();
        }

        base.Update();

        if (Game.waitLoad)
        {
            return;
        }

        // Eased pan: each frame covers 20% of the remaining gap, so from 0 toward 100 the point
        // goes 20, 36, 48.8 and so on. Once it is within 10 units the pan stops, and an active
        // training step is told the camera arrived.
        if (moveVP)
        {
            Vector2 current = mov.GetViewPortOffset();

            if (Vector2.Distance(current, movePoint) < 10)
            {
                moveVP = false;
                if (Traning.isActive)
                {
                    Traning.cameraCall();
                }
            }
            else
            {
                Vector2 nextMove = Vector2.Lerp(
                    current,
                    movePoint,
                    0.2f
                );

                mov.MoveViewPort((int)-nextMove.x, (int)-nextMove.y);
                // A centering pan stops any map drag in progress from panning further.
                startScrollMap = false;
            }
        }

        // Zoom eases 20% of the way to 1.5 per frame (3, then 2.7, then 2.46) and stops once it is
        // less than 0.1 above it. zoomBy(0) only reclamps and pushes the new value to the map.
        if (zoomOut)
        {
            if (currentZoom - ZOOM_BACK < 0.1)
            {
                zoomOut = false;
            }
            else
            {
                currentZoom = Mathf.Lerp(
                    currentZoom,
                    ZOOM_BACK,
                    0.2f
                );
                zoomBy(0);
            }
        }

        // Two or more touches mean a pinch. Any drag is dropped, the first such frame ends
        // grabbing and following, and mouse handling is skipped for the frame.
        if (Input.touchCount > 1)
        {
            startDrag = false;
            if (!isScrolling)
            {
                isScrolling = true;
                PlayerEntities.unGrab();
                MovementHandler.followID = -256;
            }

            foreach (Touch x in Input.touches)
            {
                if (x.phase == TouchPhase.Ended && currentZoom > ZOOM_BACK)
                {
                    zoomOut = true;
                }
            }

            return;
        }

        if (!Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0))
        {
            return;
        }

        // state is passed to both movies: 1 on press, 3 while dragging, 2 on release. A release
        // overrides the drag value set just above it.
        int state = 0;
        Vector2 FlashMousePos = (Vector2)Input.mousePosition;

        if (startDrag)
        {
            state = 3;
            if (scrollEnabled && startScrollMap)
            {
                // A drag only counts as scrolling after it moves more than 50 pixels from the
                // press point.
                if (!isScrolling && Vector2.Distance(firstTouchPos, FlashMousePos) > 50f)
                {
                    isScrolling = true;
                    PlayerEntities.unGrab();
                    MovementHandler.followID = -256;
                }
                Vector2 deltaPos = FlashMousePos - touchPos;
                // Unity's screen y grows upward, so the vertical delta is negated for the movie.
                panBy(deltaPos.x, -deltaPos.y);
                touchPos = FlashMousePos;
            }
        }
        else if (Input.GetMouseButton(0))
        {
            isScrolling = false;
            state = 1;
            startDrag = true;
            firstTouchPos = FlashMousePos;
            touchPos = firstTouchPos;
        }

        if (Input.GetMouseButtonUp(0))
        {
            state = 2;
            startDrag = false;
            startScrollMap = false;
        }

        // While the map is being dragged the movies get no mouse events. startScrollMap is cleared
        // on release, so the release itself still reaches them.
        if (startScrollMap && scrollEnabled)
        {
            return;
        }

        // Movie coordinates start at the top left, Unity's mouse coordinates at the bottom left.
        FlashMousePos.y = Screen.height - FlashMousePos.y;

        bool consumedMouseOnMap = false;

        bool mouseInsideInterface = false;
        bool mouseInsideMap = false;

        // Only a press is hit-tested; drags and releases are sent to both movies.
        if (state != 1)
        {
            mouseInsideMap = true;
            mouseInsideInterface = true;
        }
        else
        {
            // A press on a visible interface shape goes to the interface only; a press elsewhere
            // goes to the map and arms map scrolling.
            mouseInsideInterface = interfaceMov.DoHitTest(
                FlashMousePos.x,
                FlashMousePos.y,
                HitTestType.HitTest_ShapesNoInvisible
            );
            if (!mouseInsideInterface)
            {
                mouseInsideMap = true;
                startScrollMap = true;

                MovementHandler.followID = -256;
            }
        }

        if (mouseInsideInterface)
        {
            // consumedMouseOnMap is passed by reference to the interface call and then the map
            // call, in that order.
            interfaceMov.HandleMouseEvent(
                FlashMousePos.x,
                FlashMousePos.y,
                state,
                0,
                0f,
                ref consumedMouseOnMap
            );
        }

        if (mouseInsideMap)
        {

            mov.HandleMouseEvent(
                FlashMousePos.x,
                FlashMousePos.y,
                state,
                0,
                0f,
                ref consumedMouseOnMap
            );
        }
        else
        {
            // When the pointer is over the interface, the map still receives the state, but at a
            // fixed coordinate instead of the pointer's.
            mov.HandleMouseEvent(
                -20000f,
                -20000f,
                state,
                0,
                0f,
                ref consumedMouseOnMap
            );
        }
    }

    private void panBy(float x, float y)
    {
        // Fractions are truncated to whole pixels before panning.
        mov.PanViewPort((int)x, (int)y);
    }

    public override void OnGUI()
    {
    }

    public void CreateGameMC()
    {
        // Map movie, used through mov by Update and the centering helpers, so this must run before
        // them.
        SFMovieCreationParams loadParams = CreateMovieCreationParams(
            "Buildings.swf",
            1
        );
        loadParams.TheScaleModeType = ScaleModeType.SM_NoScale;
        loadParams.IsInitFirstFrame = false;
        loadParams.IsAutoManageViewport = true;
        mov = new MainMC(this, SFMgr, loadParams);
    }

    public void CreateUIMC()
    {
        // Interface movie, hit-tested first on every press in Update.
        SFMovieCreationParams loadParams = CreateMovieCreationParams(
            "MainInterface.swf",
            1
        );
        loadParams.TheScaleModeType = ScaleModeType.SM_NoScale;
        loadParams.IsInitFirstFrame = false;
        loadParams.IsAutoManageViewport = true;
        interfaceMov = new InterfaceMC(this, SFMgr, loadParams);
    }

    public void CreatePreloader()
    {
        // Unlike the other two movies, it uses NoBorder scaling and initialises its first frame on
        // load.
        SFMovieCreationParams loadParams = CreateMovieCreationParams(
            "Preloader.swf",
            3
        );
        loadParams.TheScaleModeType = ScaleModeType.SM_NoBorder;
        loadParams.IsInitFirstFrame = true;
        loadParams.IsAutoManageViewport = true;
        PreloaderMC preloadMov = new PreloaderMC(this, SFMgr, loadParams);
    }
}
