/*
 * Tests pointer-driven UI and sprite behaviours by setting Input's mouse position, axes or pointer
 * events and stepping EngineLoop. Screen positions are pixels of a 1920 by 1080 screen centered at
 * (960, 540). Canvas cases map pixels one to one onto canvas units relative to that center, and
 * world cases use the orthographic camera from MainCamera. Helpers build sized RectTransforms,
 * compare vectors within a tolerance and make pointer events at a position. Components whose
 * fields must be set before their enable callbacks are configured while their object is inactive.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class PointerUITests
{
    /// <summary>
    /// Creates a GameObject with a RectTransform, parents it without keeping world position, and
    /// sets its size; a null parent leaves it at the root.
    /// </summary>
    static RectTransform UIRect(string name, Transform parent, float w, float h)
    {
        var rt = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        if (parent != null) rt.SetParent(parent, false);
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }

    // An orthographic main camera at z = -10 seeing 10 units of height (108 screen pixels a unit).
    static Camera MainCamera()
    {
        // Tagging it MainCamera lets code that looks up the main camera find this one.
        var go = new GameObject("Main Camera") { tag = "MainCamera" };
        go.transform.position = new Vector3(0f, 0f, -10f);
        var cam = go.AddComponent<Camera>();
        cam.orthographic = true;
        return cam;
    }

    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) =>
        Assert.True(Vector3.Distance(expected, actual) <= tolerance, $"expected {expected}, got {actual}");

    static void Near2(Vector2 expected, Vector2 actual, float tolerance = 0.01f) =>
        Assert.True(Vector2.Distance(expected, actual) <= tolerance, $"expected {expected}, got {actual}");

    /// <summary>
    /// Pointer event with no event system, carrying only a screen position.
    /// </summary>
    static PointerEventData PointerAt(float x, float y) => new PointerEventData(null) { position = new Vector2(x, y) };

    [Fact]
    public void ConstrainToParentWithMouseFollowsAndDragsClampedInsideTheParent()
    {
        EngineLoop.Reset();
        var canvas = new GameObject("Canvas").AddComponent<Canvas>();
        var bounds = UIRect("Bounds", canvas.transform, 400, 400);
        var knob = UIRect("Knob", bounds, 100, 100);
        var constrain = knob.gameObject.AddComponent<ConstrainToParentWithMouse>();

        // Mouse (1010, 560) is 50 right and 20 up from the center, and the knob follows to (50,
        // 20).
        Input.mousePosition = new Vector3(1010, 560, 0);
        EngineLoop.Step();
        Near2(new Vector2(50, 20), knob.localPosition);
        // (940, 500) from the center is clamped to ±150, which is half the 400 bounds less half
        // the 100 knob.
        Input.mousePosition = new Vector3(1900, 1040, 0);
        EngineLoop.Step();
        Near2(new Vector2(150, 150), knob.localPosition);

        // Dragging moves by the pointer delta rather than to the pointer: (150, 150) + (860 −
        // 1090, 490 − 690) = (-80, -50). The following Step keeps that place while the drag lasts.
        constrain.OnBeginDrag(PointerAt(1090, 690));
        constrain.OnDrag(PointerAt(860, 490));
        EngineLoop.Step();
        Near2(new Vector2(-80, -50), knob.localPosition);
        // OnDrag applies the move itself, without a Step, and clamps it to the corner.
        constrain.OnDrag(PointerAt(0, 0));
        Near2(new Vector2(-150, -150), knob.localPosition);
        // Once the drag ends, mouse following resumes and the knob returns to the still-held
        // (1900, 1040) corner.
        constrain.OnEndDrag(PointerAt(0, 0));
        EngineLoop.Step();
        Near2(new Vector2(150, 150), knob.localPosition);
    }

    [Fact]
    public void MouseFollowerLockedSmoothlyFollowsTheMouseOnFreeAxesOnly()
    {
        EngineLoop.Reset();
        var canvas = new GameObject("Canvas").AddComponent<Canvas>();
        var cursor = UIRect("Cursor", canvas.transform, 50, 50);
        cursor.anchoredPosition = new Vector2(0, 100);
        var follower = cursor.gameObject.AddComponent<MouseFollowerLocked>();
        EngineLoop.SetField(follower, "lockYAxis", true);
        EngineLoop.SetField(follower, "useSmoothFollow", true);

        // The x target is 1060 − 960 = 100, and y is locked at 100. The first step covers 10/60 of
        // the way, and 2 s close the gap.
        Input.mousePosition = new Vector3(1060, 900, 0);
        EngineLoop.Step();
        Near2(new Vector2(100 * 10 / 60f, 100), cursor.anchoredPosition);
        EngineLoop.Run(2f);
        Near2(new Vector2(100, 100), cursor.anchoredPosition);

        // With both axes locked, the cursor stays put whatever the mouse does.
        follower.SetLockX(true);
        Input.mousePosition = new Vector3(300, 200, 0);
        EngineLoop.Run(1f);
        Near2(new Vector2(100, 100), cursor.anchoredPosition);
    }

    [Fact]
    public void UIHoverActivatorSwapsObjectsWhileOverTheTargetUnlessTheDisablerIsOn()
    {
        EngineLoop.Reset();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var canvas = new GameObject("Canvas");
        // The canvas stays inactive until every field is set, so the activator's enable callback
        // sees them.
        canvas.SetActive(false);
        canvas.AddComponent<GraphicRaycaster>();
        var target = UIRect("Target", canvas.transform, 100, 100).gameObject.AddComponent<Image>();
        var shown = new GameObject("Shown");
        shown.SetActive(false);
        var hidden = new GameObject("Hidden");
        var menu = new GameObject("Menu");
        menu.SetActive(false);
        var activator = canvas.AddComponent<UIHoverActivator>();
        EngineLoop.SetField(activator, "uiTargetGraphic", target);
        EngineLoop.SetField(activator, "targetGO", shown);
        EngineLoop.SetField(activator, "oppositeTargetGO", hidden);
        EngineLoop.SetField(activator, "enableConditionalDisable", true);
        EngineLoop.SetField(activator, "disablerGameObject", menu);
        canvas.SetActive(true);

        // The mouse at the center is over the 100 by 100 target image, so the shown object appears
        // and its opposite hides; off the target they swap back.
        Input.mousePosition = new Vector3(960, 540, 0);
        EngineLoop.Step();
        Assert.True(shown.activeSelf && !hidden.activeSelf);
        Input.mousePosition = new Vector3(100, 100, 0);
        EngineLoop.Step();
        Assert.True(!shown.activeSelf && hidden.activeSelf);

        // While the disabler object is active the hover is ignored; once it is off, the next Step
        // applies the hover again.
        menu.SetActive(true);
        Input.mousePosition = new Vector3(960, 540, 0);
        EngineLoop.Step();
        Assert.True(!shown.activeSelf && hidden.activeSelf);
        menu.SetActive(false);
        EngineLoop.Step();
        Assert.True(shown.activeSelf && !hidden.activeSelf);
    }

    [Fact]
    public void UIHoverBounceSpringsToItsScaleOnUnscaledTimeAndRestoresOnDisable()
    {
        EngineLoop.Reset();
        var card = UIRect("Card", null, 100, 100);
        var bounce = card.gameObject.AddComponent<UIHoverBounce>();
        // With time scale 0 the spring still moves, so it runs on unscaled time.
        Time.timeScale = 0f;

        // Bounciness 0 gives no overshoot, more bounciness overshoots more, and every value comes to rest on the target.
        var peaks = new float[3];
        var bouncinesses = new[] { 0f, 0.3f, 1f };
        for (int b = 0; b < 3; b++)
        {
            // Each pass sets a bounciness, then hovers for 300 frames toward the 1.08 target while
            // recording the highest scale. It then exits back to 1.
            EngineLoop.SetField(bounce, "bounciness", bouncinesses[b]);
            bounce.OnPointerEnter(null);
            for (int i = 0; i < 300; i++) { EngineLoop.Step(); peaks[b] = Mathf.Max(peaks[b], card.localScale.x); }
            Assert.Equal(Vector3.one * 1.08f, card.localScale);
            bounce.OnPointerExit(null);
            for (int i = 0; i < 300; i++) EngineLoop.Step();
            Assert.Equal(Vector3.one, card.localScale);
        }
        // No overshoot at 0, above 1.081 at 0.3, and at least 0.01 more than that at 1.
        Assert.True(peaks[0] <= 1.08f && peaks[1] > 1.081f && peaks[2] > peaks[1] + 0.01f, string.Join(", ", peaks));

        bounce.OnPointerEnter(null);
        for (int i = 0; i < 5; i++) EngineLoop.Step();
        Assert.True(card.localScale.x > 1.01f);
        // Disabling mid-spring puts the scale back to 1 at once.
        bounce.enabled = false;
        Assert.Equal(Vector3.one, card.localScale);
    }

    [Fact]
    public void ScaleObjectsOnScrollScalesTargetsUniformlyByTheWheelWithinItsRangeAndResetsOnEnable()
    {
        EngineLoop.Reset();
        var zoom = new GameObject("Zoom");
        zoom.SetActive(false);
        var map = new GameObject("Map");
        map.transform.localScale = new Vector3(2f, 3f, 1f);
        var scaler = zoom.AddComponent<ScaleObjectsOnScroll>();
        // The null entry is skipped; only the map is scaled.
        EngineLoop.SetField(scaler, "targetObjects", new[] { null, map });
        EngineLoop.SetField(scaler, "scaleStep", 2f);
        EngineLoop.SetField(scaler, "defaultScale", 1.5f);
        // Enabling replaces the map's non-uniform scale with the uniform default of 1.5.
        zoom.SetActive(true);
        Assert.Equal(Vector3.one * 1.5f, map.transform.localScale);

        // A wheel value of 0.005 leaves the scale as it is, while 0.5 times the step of 2 adds 1
        // each frame. The scale goes 1.5 to 2.5, then eight more frames would pass 10 and stop
        // there.
        Input.SetAxis("Mouse ScrollWheel", 0.005f);
        EngineLoop.Step();
        Assert.Equal(Vector3.one * 1.5f, map.transform.localScale);
        Input.SetAxis("Mouse ScrollWheel", 0.5f);
        EngineLoop.Step();
        Assert.Equal(Vector3.one * 2.5f, map.transform.localScale);
        for (int i = 0; i < 8; i++) EngineLoop.Step();
        Assert.Equal(Vector3.one * 10f, map.transform.localScale);
        // -20 × 2 = -40 drops the scale to the lower limit of 1.
        Input.SetAxis("Mouse ScrollWheel", -20f);
        EngineLoop.Step();
        Assert.Equal(Vector3.one, map.transform.localScale);

        // Re-enabling resets to the default.
        zoom.SetActive(false);
        zoom.SetActive(true);
        Assert.Equal(Vector3.one * 1.5f, map.transform.localScale);
    }

    [Fact]
    public void CustomHoldToTriggerShakesForTwoSecondsThenShowsItsChildAndEarlyReleaseCancels()
    {
        EngineLoop.Reset();
        // Seeding makes the shake offsets repeatable.
        Random.InitState(3);
        var button = UIRect("Hold", null, 100, 100);
        button.anchoredPosition = new Vector2(10, 20);
        var reward = new GameObject("Reward");
        reward.transform.SetParent(button, false);
        reward.SetActive(false);
        var hold = button.gameObject.AddComponent<CustomHoldToTrigger>();

        // While held, the button shakes within 5 units of its position. Releasing early puts it
        // back at once, and the child never shows, even 2 s later.
        hold.OnPointerDown(PointerAt(0, 0));
        EngineLoop.Run(1f);
        Assert.NotEqual(new Vector2(10, 20), button.anchoredPosition);
        Assert.InRange(Vector2.Distance(new Vector2(10, 20), button.anchoredPosition), 0f, 5f);
        hold.OnPointerUp(PointerAt(0, 0));
        Assert.Equal(new Vector2(10, 20), button.anchoredPosition);
        EngineLoop.Run(2f);
        Assert.False(reward.activeSelf);

        // A full 2 s hold shows the child and leaves the button at its original position.
        hold.OnPointerDown(PointerAt(0, 0));
        EngineLoop.Run(1.9f);
        Assert.False(reward.activeSelf);
        EngineLoop.Run(0.2f);
        Assert.True(reward.activeSelf);
        Assert.Equal(new Vector2(10, 20), button.anchoredPosition);
    }

    [Fact]
    public void DragInsideParentDragsClampedToTheParentSpriteWithSmokeAndDragActive()
    {
        EngineLoop.Reset();
        MainCamera();
        var board = new GameObject("Board");
        // A 200-pixel sprite at 100 pixels a unit is 2 units wide, so the piece is clamped to ±1
        // around the board's center.
        board.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(200, 200), new Rect(0, 0, 200, 200), new Vector2(0.5f, 0.5f), 100f);
        var piece = new GameObject("Piece");
        piece.transform.SetParent(board.transform);
        var smoke = new GameObject("smoke");
        smoke.transform.SetParent(piece.transform);
        var particles = smoke.AddComponent<ParticleSystem>();
        var dragActive = new GameObject("drag_active");
        dragActive.transform.SetParent(piece.transform);
        // A drag speed of 60 at 1/60 s a frame gives a factor of 1, so each drag lands the piece
        // fully on the mouse point.
        piece.AddComponent<DragInsideParent>().dragSpeed = 60f;
        // After the first frame the drag_active child is hidden.
        EngineLoop.Step();
        Assert.False(dragActive.activeSelf);

        Input.mousePosition = new Vector3(960, 540, 0);
        // Mouse down starts the smoke child's particles and shows drag_active.
        piece.SendMessage("OnMouseDown");
        Assert.True(particles.isPlaying && dragActive.activeSelf);
        // (1014, 594) is 54 pixels right and up from the center, which is 0.5 units at 108 pixels
        // a unit.
        Input.mousePosition = new Vector3(1014, 594, 0);
        piece.SendMessage("OnMouseDrag");
        Near(new Vector3(0.5f, 0.5f, 0), piece.transform.position);
        // (1900, 540) is about 8.7 units right, clamped to the board edge at x = 1.
        Input.mousePosition = new Vector3(1900, 540, 0);
        piece.SendMessage("OnMouseDrag");
        Near(new Vector3(1f, 0f, 0), piece.transform.position);
        piece.SendMessage("OnMouseUp");
        Assert.False(particles.isPlaying || dragActive.activeSelf);
    }

    /// <summary>
    /// Builds a sign sprite at alpha 0.4, which is the alpha it fades back to, with a collider and
    /// a separate Gate object as the required active object. The Step runs its start-up.
    /// </summary>
    static (GameObject gate, SpriteRenderer sprite) HoverSign()
    {
        MainCamera();
        var go = new GameObject("Sign");
        var sprite = go.AddComponent<SpriteRenderer>();
        sprite.color = new Color(1f, 1f, 1f, 0.4f);
        go.AddComponent<BoxCollider2D>();
        var gate = new GameObject("Gate");
        go.AddComponent<HoverEffect>().requiredActiveObject = gate;
        EngineLoop.Step();
        return (gate, sprite);
    }

    [Fact]
    public void HoverEffectFadesToHoverAlphaAndBackOnlyWhileTheGateIsOpen()
    {
        EngineLoop.Reset();
        var (gate, sprite) = HoverSign();
        // With the gate closed, entering does not fade.
        gate.SetActive(false);
        sprite.gameObject.SendMessage("OnMouseEnter");
        EngineLoop.Run(0.5f);
        Assert.Equal(0.4f, sprite.color.a);
        sprite.gameObject.SendMessage("OnMouseExit");

        gate.SetActive(true);
        // With the gate open, the fade to 1 is partway done after 0.15 s and complete by 0.35 s,
        // and exit fades back to 0.4 within 0.4 s.
        sprite.gameObject.SendMessage("OnMouseEnter");
        EngineLoop.Run(0.15f);
        Assert.InRange(sprite.color.a, 0.5f, 0.9f);
        EngineLoop.Run(0.2f);
        Assert.Equal(1f, sprite.color.a);
        sprite.gameObject.SendMessage("OnMouseExit");
        EngineLoop.Run(0.4f);
        Assert.Equal(0.4f, sprite.color.a);
    }

    [Fact]
    public void HoverEffectExitFadesBackEvenAfterTheGateClosed()
    {
        EngineLoop.Reset();
        var (gate, sprite) = HoverSign();
        sprite.gameObject.SendMessage("OnMouseEnter");
        EngineLoop.Run(0.4f);
        // Closing the gate after entering must not stop the exit fade back to 0.4.
        gate.SetActive(false);
        sprite.gameObject.SendMessage("OnMouseExit");
        EngineLoop.Run(0.4f);
        Assert.Equal(0.4f, sprite.color.a);
    }

    [Fact]
    public void ExplosiveUIParticleAttractorBurstsParticlesThatFlyToTheEndAndVanish()
    {
        EngineLoop.Reset();
        Random.InitState(1);
        var canvas = new GameObject("Canvas").AddComponent<Canvas>();
        var start = UIRect("Start", canvas.transform, 10, 10);
        start.anchoredPosition = new Vector2(-300, 0);
        var end = UIRect("End", canvas.transform, 10, 10);
        end.anchoredPosition = new Vector2(400, 200);
        var fx = new GameObject("Coins").AddComponent<ExplosiveUIParticleAttractor>();
        // The prefab lives outside the canvas; only spawned particles are added under it.
        fx.particlePrefab = UIRect("Coin", null, 8, 8);
        fx.startPoint = start;
        fx.endPoint = end;
        fx.parentCanvas = canvas;
        fx.travelCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

        // The canvas already holds Start and End, so four particles make six children, at indices
        // 2 to 5.
        fx.TriggerExplosion(4);
        Assert.Equal(6, canvas.transform.childCount);
        // After 1 s each particle has left the start. By 1.95 s each is within 20 units of the
        // end, and by 2.15 s all are destroyed.
        EngineLoop.Run(1f);
        for (int i = 2; i < 6; i++)
            Assert.InRange(Vector3.Distance(start.position, canvas.transform.GetChild(i).position), 0.5f, 100f);
        EngineLoop.Run(0.95f);
        for (int i = 2; i < 6; i++)
            Assert.InRange(Vector3.Distance(end.position, canvas.transform.GetChild(i).position), 0f, 20f);
        EngineLoop.Run(0.2f);
        Assert.Equal(2, canvas.transform.childCount);
    }

    [Fact]
    public void MoveUIObjectDriftsAlongItsDirectionAndRestartsOnEnable()
    {
        EngineLoop.Reset();
        var cloud = UIRect("Cloud", null, 10, 10);
        cloud.anchoredPosition = new Vector2(10, 5);
        cloud.gameObject.AddComponent<MoveUIObject>().moveDirection = new Vector2(3, 4);

        // In 1 s the cloud moves (60, 80), along (3, 4), and re-enabling returns it to where it
        // began.
        EngineLoop.Run(1f);
        Near2(new Vector2(70, 85), cloud.anchoredPosition, 0.1f);
        cloud.gameObject.SetActive(false);
        cloud.gameObject.SetActive(true);
        Assert.Equal(new Vector2(10, 5), cloud.anchoredPosition);
    }

    [Fact]
    public void RectResizeGrowsFromStartToEndOverItsDurationOnEachEnable()
    {
        EngineLoop.Reset();
        var bar = UIRect("Bar", null, 1, 1);
        bar.gameObject.SetActive(false);
        var resize = bar.gameObject.AddComponent<RectResize>();
        resize.startSize = new Vector2(100, 10);
        resize.endSize = new Vector2(300, 10);
        resize.resizeDuration = 1f;
        // Enabling after the fields are set starts the resize from the start size.
        bar.gameObject.SetActive(true);

        Assert.Equal(new Vector2(100, 10), bar.sizeDelta);
        // Halfway through the 1 s resize the width is about 200. By 1.1 s it stays at the end
        // size, and re-enabling starts again.
        EngineLoop.Run(0.5f);
        Assert.InRange(bar.sizeDelta.x, 190f, 210f);
        EngineLoop.Run(0.6f);
        Assert.Equal(new Vector2(300, 10), bar.sizeDelta);
        bar.gameObject.SetActive(false);
        bar.gameObject.SetActive(true);
        Assert.Equal(new Vector2(100, 10), bar.sizeDelta);
    }

    [Fact]
    public void AutoScaleBoxColliderKeepsTheColliderAtTheRectSize()
    {
        EngineLoop.Reset();
        var slot = UIRect("Slot", null, 200, 50);
        // A BoxCollider2D is expected on the object as soon as the component is added, and each
        // frame its size follows the rect's size.
        slot.gameObject.AddComponent<AutoScaleBoxCollider>();
        var box = slot.GetComponent<BoxCollider2D>();

        EngineLoop.Step();
        Assert.Equal(new Vector2(200, 50), box.size);
        slot.sizeDelta = new Vector2(300, 80);
        EngineLoop.Step();
        Assert.Equal(new Vector2(300, 80), box.size);
    }

    static (UIFillController fill, Image image) FillBar()
    {
        var go = new GameObject("Timer");
        var image = go.AddComponent<Image>();
        image.type = Image.Type.Filled;
        var fill = go.AddComponent<UIFillController>();
        // One full fill of the Filled image's fillAmount takes 2 s.
        fill.fillDuration = 2f;
        return (fill, image);
    }

    [Fact]
    public void UIFillControllerFillsOverItsDurationLoopsAndTakesSetProgress()
    {
        EngineLoop.Reset();
        var (fill, image) = FillBar();
        // 1 s of 2 is half full; 2.5 s wraps past full to 0.25.
        EngineLoop.Run(1f);
        Assert.InRange(image.fillAmount, 0.49f, 0.51f);
        EngineLoop.Run(1.5f);
        Assert.InRange(image.fillAmount, 0.24f, 0.26f);

        // SetProgress writes the image at once, without a Step.
        fill.SetProgress(0.75f);
        Assert.Equal(0.75f, image.fillAmount);
        Assert.Equal(0.75f, fill.GetProgress());
    }

    [Fact]
    public void UIFillControllerPauseKeepsProgressAndResumesFromIt()
    {
        EngineLoop.Reset();
        var (fill, image) = FillBar();
        fill.SetProgress(0.5f);
        // While paused, the fill stays at 0.5; after resuming, one frame adds about 1/120.
        fill.SetPaused(true);
        EngineLoop.Run(1f);
        Assert.Equal(0.5f, image.fillAmount);
        fill.SetPaused(false);
        EngineLoop.Step();
        Assert.InRange(fill.GetProgress(), 0.5f, 0.51f);
        Assert.InRange(image.fillAmount, 0.5f, 0.51f);
    }

    [Fact]
    public void RotateUITurnsAboutZAtItsSpeedEitherWay()
    {
        EngineLoop.Reset();
        var clockwise = new GameObject("Cw").AddComponent<RotateUI>();
        clockwise.rotationSpeed = 90f;
        var counter = new GameObject("Ccw").AddComponent<RotateUI>();
        counter.rotationSpeed = 90f;
        counter.clockwise = false;

        EngineLoop.Run(1f);
        // Clockwise means negative z: 1 s at 90°/s gives −90°, read as 270, while counterclockwise
        // gives 90.
        Assert.InRange(clockwise.transform.rotation.eulerAngles.z, 269.9f, 270.1f);
        Assert.InRange(counter.transform.rotation.eulerAngles.z, 89.9f, 90.1f);
    }

    [Fact]
    public void ParallaxMouseEffectShiftsAgainstTheMouseHalfVerticallyAndResets()
    {
        EngineLoop.Reset();
        MainCamera();
        var layer = new GameObject("Layer");
        layer.transform.localPosition = new Vector3(1, 2, 0);
        var parallax = layer.AddComponent<ParallaxMouseEffect>();
        parallax.parallaxStrength = 2f;

        // The top-right corner is half a viewport right and up from center. Times strength 2 that
        // is (1, 1), applied against the mouse and halved vertically: (1 − 1, 2 − 0.5).
        Input.mousePosition = new Vector3(1920, 1080, 0);
        EngineLoop.Step();
        Near(new Vector3(0, 1.5f, 0), layer.transform.localPosition);
        // The left edge at mid height gives an x offset of -1, so x moves to 2 and y returns to 2.
        Input.mousePosition = new Vector3(0, 540, 0);
        EngineLoop.Step();
        Near(new Vector3(2, 2, 0), layer.transform.localPosition);
        // Resetting puts back the start position at once.
        parallax.ResetToStartPosition();
        Assert.Equal(new Vector3(1, 2, 0), layer.transform.localPosition);
    }

    [Fact]
    public void SmoothFollowCursorGlidesToTheMouseInsideItsPolygonTurningToTheTarget()
    {
        EngineLoop.Reset();
        MainCamera();
        var area = new GameObject("Area").AddComponent<PolygonCollider2D>();
        // The scaled area is expected to clamp the target to x = 1 on the horizontal line through
        // the center.
        area.transform.localScale = new Vector3(2, 2, 1);
        var enemy = new GameObject("Enemy");
        enemy.transform.position = new Vector3(1, 5, 0);
        var sword = new GameObject("Sword").AddComponent<SmoothFollowCursor>();
        sword.restrictToBounds = true;
        sword.boundaryCollider = area;
        sword.enableRotation = true;
        sword.rotationTarget = enemy.transform;
        sword.smoothSpeed = 10f;
        sword.rotationStrength = 20f;

        // The mouse point about 8.7 units right is clamped to x = 1. With smoothSpeed 10 the first
        // frame covers 10/60 of the way, which is 1/6.
        Input.mousePosition = new Vector3(1900, 540, 0);
        EngineLoop.Step();
        Near(new Vector3(1 / 6f, 0, 0), sword.transform.position);
        EngineLoop.Run(2f);
        Near(new Vector3(1, 0, 0), sword.transform.position);
        // Facing the enemy straight above at (1, 5) gives a z rotation of 90°.
        Assert.InRange(sword.transform.rotation.eulerAngles.z, 89f, 91f);

        // While stopped, the sword ignores the centered mouse; StartFollowing resumes the glide,
        // which ends at the origin.
        sword.StopFollowing();
        Input.mousePosition = new Vector3(960, 540, 0);
        EngineLoop.Run(0.5f);
        Near(new Vector3(1, 0, 0), sword.transform.position);
        sword.StartFollowing();
        EngineLoop.Run(2f);
        Near(Vector3.zero, sword.transform.position);
    }
}
