/*
 * Drives motion and sprite-effect components through the EngineLoop frame simulation and checks
 * positions, rotations, colors and shader values against numbers worked out from their settings.
 * Each test resets EngineLoop first, so time, random state and objects from earlier tests do not
 * carry over. Some components need their serialized fields set before their enable or start
 * callbacks run; these are attached through Add, which sets the fields while the object is
 * inactive. Time advances by Run for a span of seconds or by Step for one frame. Several tests
 * toggle SetActive to check that an effect restarts on every enable.
 */
using UnityEngine;
using Xunit;

public class MotionSpriteTests
{
    /// <summary>
    /// Tolerance check for floats that come from sines, easing or frame-quantized time, where exact
    /// equality would fail by rounding.
    /// </summary>
    static void Near(float expected, float actual, float tolerance = 0.01f) => Assert.InRange(actual, expected - tolerance, expected + tolerance);

    /// <summary>
    /// Reads the local z rotation as a signed angle. eulerAngles reports 0 to 360, so 350 becomes
    /// -10, which lets tilts on either side of zero be compared with ranges such as -45 to 45.
    /// </summary>
    static float Z(Transform t) { float z = t.localRotation.eulerAngles.z; return z > 180f ? z - 360f : z; }

    /// <summary>
    /// Attaches T with its private fields set before any lifecycle callback sees them. The object
    /// is deactivated, the component added and filled through EngineLoop.SetField, then the
    /// object's earlier active state restored. Awake and OnEnable therefore run with the final
    /// values. Fields are given as name and value pairs.
    /// </summary>
    static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        bool was = go.activeSelf;
        go.SetActive(false);
        T c = go.AddComponent<T>();
        foreach (var (field, value) in fields) EngineLoop.SetField(c, field, value);
        go.SetActive(was);
        return c;
    }

    [Fact]
    public void AutoMover2DFloatsOnSinePathRoundStartShakesWithFadeOutAndTakesSetters()
    {
        EngineLoop.Reset();
        var go = new GameObject("Mover");
        go.transform.position = new Vector3(2f, 3f, 5f);
        var mover = Add<AutoMover2D>(go, ("xSpeed", 2f), ("yStrength", 0.5f));
        // With no x strength given, the expected x is start plus sin(time × xSpeed), and y is
        // start plus sin(time) scaled by yStrength; z must stay put.
        EngineLoop.Run(0.5f);
        float t = Time.time;
        Near(2f + Mathf.Sin(t * 2f), go.transform.position.x);
        Near(3f + Mathf.Sin(t) * 0.5f, go.transform.position.y);
        Assert.Equal(5f, go.transform.position.z);

        // Zero speed removes the sine term, so each axis rests at its start plus the last
        // argument: x at 2 + 1 and y at 3 − 1, giving the rest point (3, 2, 5) checked below.
        mover.SetXMovement(0f, 1f, 1f);
        mover.SetYMovement(0f, 1f, -1f);
        mover.StartShake(1f, 1f, 1f);
        EngineLoop.Run(0.2f);
        Assert.True(mover.IsShaking);
        Assert.NotEqual(new Vector3(3f, 2f, 5f), go.transform.position);
        // After 1.2 s in total the one-second shake is over; one more Step is needed before the
        // transform is exactly on the rest point.
        EngineLoop.Run(1f);
        Assert.False(mover.IsShaking);
        EngineLoop.Step();
        Assert.Equal(new Vector3(3f, 2f, 5f), go.transform.position);

        mover.StartShake(1f, 1f, 5f);
        EngineLoop.Run(0.2f);
        // StopShake does not end the shake at once. It is still running 0.1 s later and ends by
        // 0.25 s, fading out onto the exact rest point.
        mover.StopShake();
        EngineLoop.Run(0.1f);
        Assert.True(mover.IsShaking);
        EngineLoop.Run(0.15f);
        Assert.False(mover.IsShaking);
        Assert.Equal(new Vector3(3f, 2f, 5f), go.transform.position);
    }

    [Fact]
    public void CarInteriorShakeShakesRoundRestByIntensityOrSpeedAndStopRestores()
    {
        EngineLoop.Reset();
        var go = new GameObject("Car");
        go.transform.localPosition = new Vector3(1f, 1f, 0f);
        var shake = Add<CarInteriorShake>(go, ("shakeOnStart", true));
        // The upper bound 0.1 × 1.4143 matches an offset of up to 30/60 × 0.2 = 0.1 on each of two
        // axes, measured over 60 frames.
        shake.SetShakeFromSpeed(30f, 60f, 0.2f);
        float maxOffset = 0f;
        for (int i = 0; i < 60; i++)
        {
            EngineLoop.Step();
            maxOffset = Mathf.Max(maxOffset, (go.transform.localPosition - new Vector3(1f, 1f, 0f)).magnitude);
        }
        Assert.InRange(maxOffset, 0.001f, 0.1f * 1.4143f);
        // Stopping must put the object back on its rest local position by the next frame.
        shake.StopShake();
        EngineLoop.Step();
        Assert.Equal(new Vector3(1f, 1f, 0f), go.transform.localPosition);
    }

    [Fact]
    public void CarInteriorShakeDisabledMidShakeReturnsToRestAtOrigin()
    {
        EngineLoop.Reset();
        var parent = new GameObject("Car");
        var child = new GameObject("Interior");
        child.transform.SetParent(parent.transform, false);
        // Seeding makes the non-Perlin random offsets repeatable, so the first 0.1 s surely moves
        // the child off its origin.
        Random.InitState(1);
        var shake = Add<CarInteriorShake>(child, ("shakeOnStart", true), ("usePerlinNoise", false));
        EngineLoop.Run(0.1f);
        Assert.NotEqual(Vector3.zero, child.transform.localPosition);
        // Checked without a further Step: the return to the origin must happen in the disable
        // callback itself.
        shake.enabled = false;
        Assert.Equal(Vector3.zero, child.transform.localPosition);
    }

    [Fact]
    public void ConcertLightSwingSwingsBetweenAnglesEasedWithSpeedVariedPerCycle()
    {
        EngineLoop.Reset();
        var go = new GameObject("Light");
        Add<ConcertLightSwing>(go, ("randomizeStartPhase", false), ("speedVariation", 0f));
        EngineLoop.Run(0.15f);
        // 0.15 s into a 0.5 s half swing is a fraction of 0.3. Smoothstep gives 3·0.3² − 2·0.3³ =
        // 0.216 of the 90° span, so the angle is -45 + 19.44.
        Near(-45f + 90f * 0.216f, Z(go.transform), 0.1f);
        EngineLoop.Run(0.35f);
        Near(45f, Z(go.transform), 0.1f);
        EngineLoop.Run(0.5f);
        Near(-45f, Z(go.transform), 0.1f);

        // The second light keeps the default speed variation. After the seed its per-cycle speed
        // drifts from the first light's, while every angle still stays within ±45°.
        Random.InitState(3);
        var varied = new GameObject("Varied");
        Add<ConcertLightSwing>(varied, ("randomizeStartPhase", false));
        bool differs = false;
        for (int i = 0; i < 180; i++)
        {
            EngineLoop.Step();
            Assert.InRange(Z(varied.transform), -45.01f, 45.01f);
            differs |= Mathf.Abs(Z(varied.transform) - Z(go.transform)) > 1f;
        }
        Assert.True(differs);
    }

    [Fact]
    public void CharacterIntroFadeShowsSilhouetteThenBodyOnEachEnable()
    {
        EngineLoop.Reset();
        var go = new GameObject("Character");
        var body = go.AddComponent<SpriteRenderer>();
        body.color = new Color(1f, 0.5f, 0.25f, 1f);
        var blink = new GameObject("Blink");
        blink.transform.SetParent(go.transform);
        var features = new GameObject("Expressions");
        features.transform.SetParent(go.transform);
        // The component creates a ShadowSprite child, which is looked up by name only after the
        // first Run.
        go.AddComponent<CharacterIntroFade>();

        for (int cycle = 0; cycle < 2; cycle++)
        {
            // Half a second in, the body is fully transparent, the blink and expression children
            // are hidden and the black silhouette is partly faded in.
            EngineLoop.Run(0.5f);
            var shadow = go.transform.Find("ShadowSprite").GetComponent<SpriteRenderer>();
            Assert.Equal(0f, body.color.a);
            Assert.False(blink.activeSelf || features.activeSelf);
            Assert.Equal(Color.black.r, shadow.color.r);
            Assert.InRange(shadow.color.a, 0.3f, 0.6f);
            // By 1.5 s the body's own color is back with full alpha and the hidden children
            // reappear while the silhouette keeps fading. By 4.5 s the silhouette is switched off.
            EngineLoop.Run(1f);
            Assert.Equal(new Color(1f, 0.5f, 0.25f, 1f), body.color);
            Assert.True(blink.activeSelf && features.activeSelf);
            Assert.InRange(shadow.color.a, 0.75f, 0.95f);
            EngineLoop.Run(3f);
            Assert.False(shadow.gameObject.activeSelf);
            // Toggling the object must replay the whole sequence, which the second pass of the
            // loop checks.
            go.SetActive(false);
            go.SetActive(true);
        }
    }

    [Fact]
    public void FadeInAlphaRaisesMaterialAlphaOverASecondOnEachEnable()
    {
        EngineLoop.Reset();
        var go = new GameObject("Fade");
        var sr = go.AddComponent<SpriteRenderer>();
        go.AddComponent<FadeInAlpha>();
        for (int cycle = 0; cycle < 2; cycle++)
        {
            // The material's _Alpha starts at 0 on every enable and rises linearly: 0.5 at half a
            // second, clamped at 1 by 1.1 s.
            Assert.Equal(0f, sr.material.GetFloat("_Alpha"));
            EngineLoop.Run(0.5f);
            Near(0.5f, sr.material.GetFloat("_Alpha"));
            EngineLoop.Run(0.6f);
            Assert.Equal(1f, sr.material.GetFloat("_Alpha"));
            go.SetActive(false);
            go.SetActive(true);
        }
    }

    [Fact]
    public void SpriteFadeOutFadesFromHalfToNothingOverDurationOnEachEnable()
    {
        EngineLoop.Reset();
        var go = new GameObject("Fade");
        var sr = go.AddComponent<SpriteRenderer>();
        go.AddComponent<ValvoFen.SpriteFadeOut>();
        for (int cycle = 0; cycle < 2; cycle++)
        {
            // The fade starts at 125/255 alpha and is halfway at 1 s, so it lasts 2 s and ends at
            // exactly 0.
            Near(125f / 255f, sr.color.a);
            EngineLoop.Run(1f);
            Near(125f / 255f / 2f, sr.color.a);
            EngineLoop.Run(1.1f);
            Assert.Equal(0f, sr.color.a);
            go.SetActive(false);
            go.SetActive(true);
        }
    }

    [Fact]
    public void RandomSpriteBlenderBlendsChildrenToRandomAlphasAtRandomIntervals()
    {
        EngineLoop.Reset();
        var go = new GameObject("Blender");
        var a = new GameObject("A").AddComponent<SpriteRenderer>();
        var b = new GameObject("B").AddComponent<SpriteRenderer>();
        a.transform.SetParent(go.transform);
        b.transform.SetParent(go.transform);
        // Reseeding with the same value replays the component's own draws in order: alpha for A,
        // alpha for B, the delay, then the next pair. The test therefore knows every target in
        // advance.
        Random.InitState(11);
        float a1 = Random.Range(0f, 1f), b1 = Random.Range(0f, 1f), delay = Random.Range(1.5f, 2f);
        float a2 = Random.Range(0f, 1f), b2 = Random.Range(0f, 1f);
        Random.InitState(11);
        Add<RandomSpriteBlender>(go, ("minDelay", 1.5f), ("maxDelay", 2f));
        EngineLoop.Run(0.5f);
        // Mid-blend, A's alpha lies between its starting value of 1 and its first target.
        Assert.InRange(a.color.a, Mathf.Min(a1, 1f), Mathf.Max(a1, 1f));
        EngineLoop.Run(0.55f);
        Near(a1, a.color.a);
        Near(b1, b.color.a);
        // After the random delay plus a margin, the second pair of targets has been reached.
        EngineLoop.Run(delay + 0.05f);
        Near(a2, a.color.a);
        Near(b2, b.color.a);
    }

    [Fact]
    public void OffsetScrollingScrollsSharedMainTextureWrappingAtOne()
    {
        EngineLoop.Reset();
        var shared = new Material(Shader.Find("Sprites/Default"));
        var go = new GameObject("Scroll");
        go.AddComponent<SpriteRenderer>().sharedMaterial = shared;
        new GameObject("Other").AddComponent<SpriteRenderer>().sharedMaterial = shared;
        // The offset is written to the shared material, so the other renderer using it scrolls
        // too.
        go.AddComponent<OffsetScrolling>().scrollSpeed = 0.5f;
        EngineLoop.Run(2.5f);
        // 2.5 s at 0.5 a second is 1.25, which wraps to 0.25 inside the checked range.
        Near(Mathf.Repeat(Time.time * 0.5f, 1f), shared.GetTextureOffset("_MainTex").x);
        Assert.InRange(shared.GetTextureOffset("_MainTex").x, 0.2f, 0.3f);
    }

    [Fact]
    public void FakeGIManagerPushesGlobalShaderValuesAndRefreshes()
    {
        EngineLoop.Reset();
        var gi = new GameObject("GI").AddComponent<FakeGIManager>();
        // Adding the manager pushes its default values to global shader properties at once, with
        // no Step.
        Assert.Equal(1f, Shader.GetGlobalFloat("_Global_GIEnabled"));
        Assert.Equal(0.25f, Shader.GetGlobalFloat("_Global_GIBlurRadius"));
        Assert.Equal(1.2f, Shader.GetGlobalFloat("_Global_GIBlurAmount"));
        Assert.Equal(Color.white, Shader.GetGlobalColor("_Global_GITint"));
        gi.enableGI = false;
        gi.rimSoftness = 4f;
        gi.giTint = Color.red;
        // Field changes alone do not reach the shaders; RefreshGI pushes them.
        gi.RefreshGI();
        Assert.Equal(0f, Shader.GetGlobalFloat("_Global_GIEnabled"));
        Assert.Equal(4f, Shader.GetGlobalFloat("_Global_RimSoftness"));
        Assert.Equal(Color.red, Shader.GetGlobalColor("_Global_GITint"));
    }

    [Fact]
    public void All1DemoRandomZMovesARandomDepthAlongItsOwnZ()
    {
        EngineLoop.Reset();
        Random.InitState(5);
        float depth = Random.Range(1f, 3f);
        Random.InitState(5);
        var go = new GameObject("Sprite");
        // Turning 90° about y points the object's own forward along world +x, so the random depth
        // shows up in x while world z stays 0.
        go.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        // Reseeding to 5 makes the component draw the same depth in 1 to 3 as the test did.
        Add<AllIn1SpriteShader.All1DemoRandomZ>(go, ("randomZRange", new Vector2(1f, 3f)));
        EngineLoop.Step();
        Near(depth, go.transform.position.x);
        Near(0f, go.transform.position.z);
    }

    [Fact]
    public void All1DemoUrpCamMoveMovesRigidbodyByInputAxes()
    {
        EngineLoop.Reset();
        var go = new GameObject("Cam");
        var rb = go.AddComponent<Rigidbody2D>();
        go.AddComponent<AllIn1SpriteShader.All1DemoUrpCamMove>();
        Input.SetAxis("Horizontal", 1f);
        Input.SetAxis("Vertical", -0.5f);
        // Velocity is the input axes times 0.1, and one second at that velocity moves the
        // transform by the same amounts.
        EngineLoop.Run(1f);
        Near(0.1f, rb.linearVelocity.x, 1e-5f);
        Near(-0.05f, rb.linearVelocity.y, 1e-5f);
        Near(0.1f, go.transform.position.x);
        Near(-0.05f, go.transform.position.y);
    }

    [Fact]
    public void SimpleCharacterController2DMovesByInputKeepingYAndTiltsTowardMove()
    {
        EngineLoop.Reset();
        var go = new GameObject("Hero");
        var controller = go.AddComponent<SimpleCharacterController2D>();
        var rb = go.GetComponent<Rigidbody2D>();
        // The preset vertical velocity must survive, because only x is driven by input, at 5 units
        // a second.
        rb.linearVelocity = new Vector2(0f, 2f);
        Input.SetAxis("Horizontal", -1f);
        EngineLoop.Run(0.1f);
        Assert.True(rb.freezeRotation);
        Assert.Equal(new Vector2(-5f, 2f), rb.linearVelocity);
        // A leftward move tilts toward positive z, partway after 0.1 s and settling at 15° after
        // two more seconds. With no input, x velocity drops to 0 and the tilt eases back to 0.
        Assert.InRange(Z(go.transform), 0.5f, 14f);
        EngineLoop.Run(2f);
        Near(15f, Z(go.transform), 0.05f);
        Input.SetAxis("Horizontal", 0f);
        EngineLoop.Run(2f);
        Assert.Equal(0f, rb.linearVelocity.x);
        Near(0f, Z(go.transform), 0.05f);
    }
}
