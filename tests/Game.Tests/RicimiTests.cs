/*
 * Checks the Ricimi UI helpers one component per test: button alpha feedback, tooltip fading,
 * popup opening, scene transitions, sprite swapping and link opening. Each test calls
 * EngineLoop.Reset first so objects and listeners from earlier tests don't carry over. It then
 * drives the component by calling its pointer handlers or public methods directly. Time moves on
 * through EngineLoop.Run or Step before the alpha, scale or state is checked.
 */
using System.Collections.Generic;
using System.Reflection;
using Ricimi;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class RicimiTests
{
    /// <summary>
    /// Builds pointer data with no event system; only the button field matters, so the tests can
    /// check that right and middle buttons are ignored.
    /// </summary>
    static PointerEventData Pointer(PointerEventData.InputButton button = PointerEventData.InputButton.Left) =>
        new PointerEventData(null) { button = button };

    [Fact]
    public void CleanButtonFadesOnHoverDimsOnPressAndStillClicks()
    {
        EngineLoop.Reset();
        var go = new GameObject("Button");
        var config = go.AddComponent<CleanButtonConfig>();
        config.onHoverAlpha = 0.6f;
        config.onClickAlpha = 0.3f;
        var button = go.AddComponent<CleanButton>();
        int clicks = 0;
        // The listener counts onClick invocations; the assert later expects exactly one, so
        // pointer down and up alone must not fire it.
        button.onClick.AddPersistentListener(() => clicks++);
        var group = go.GetComponent<CanvasGroup>();

        button.OnPointerEnter(Pointer());
        EngineLoop.Run(0.1f);
        // After 0.1 s the alpha is partway from 1 toward 0.6, so hover fades gradually; after 0.3
        // s in total it sits exactly on 0.6.
        Assert.InRange(group.alpha, 0.61f, 0.99f);
        EngineLoop.Run(0.2f);
        Assert.Equal(0.6f, group.alpha);
        button.OnPointerDown(Pointer());
        // Press sets the click alpha at once with no fade, and release restores full alpha
        // immediately even though the pointer is still over the button.
        Assert.Equal(0.3f, group.alpha);
        button.OnPointerUp(Pointer());
        Assert.Equal(1f, group.alpha);
        button.OnPointerClick(Pointer());
        Assert.Equal(1, clicks);
        button.OnPointerExit(Pointer());
        // Exiting after release leaves alpha at 1 once the 0.3 s have run, so leaving never fades
        // the button below full.
        EngineLoop.Run(0.3f);
        Assert.Equal(1f, group.alpha);
    }

    [Fact]
    public void TooltipFadesInOnEnterOutOnExitAndIgnoresOtherButtons()
    {
        EngineLoop.Reset();
        var tip = new GameObject("Tip");
        var group = tip.AddComponent<CanvasGroup>();
        group.alpha = 0f;
        var tooltip = new GameObject("Icon").AddComponent<Tooltip>();
        tooltip.tooltip = tip;

        // A right-button enter must leave the tip hidden; only the left button counts, and the
        // same holds for the middle-button exit below.
        tooltip.OnPointerEnter(Pointer(PointerEventData.InputButton.Right));
        EngineLoop.Run(0.2f);
        Assert.Equal(0f, group.alpha);
        tooltip.OnPointerEnter(Pointer());
        EngineLoop.Run(0.2f);
        Assert.Equal(1f, group.alpha);
        tooltip.OnPointerExit(Pointer(PointerEventData.InputButton.Middle));
        EngineLoop.Run(0.2f);
        Assert.Equal(1f, group.alpha);
        tooltip.OnPointerExit(Pointer());
        EngineLoop.Run(0.2f);
        Assert.Equal(0f, group.alpha);
    }

    [Fact]
    public void PopupOpenerPutsAPopupCloneUnderTheCanvasThatGrowsToFullSize()
    {
        EngineLoop.Reset();
        var canvas = new GameObject("Canvas").AddComponent<Canvas>();
        var prefab = new GameObject("PopupPrefab");
        // The prefab stays inactive, so the test can check that the clone, not the prefab, comes
        // out active.
        prefab.SetActive(false);
        prefab.AddComponent<Popup>();
        var opener = new GameObject("OpenButton", typeof(RectTransform));
        opener.transform.SetParent(canvas.transform, false);
        var popupOpener = opener.AddComponent<PopupOpener>();
        popupOpener.popupPrefab = prefab;
        // One frame runs the opener's start-up code before OpenPopup is called.
        EngineLoop.Step();

        popupOpener.OpenPopup();
        // Child 0 is the opener button, so the clone appended under the canvas is child 1.
        var popup = canvas.transform.GetChild(1);
        Assert.NotSame(prefab.transform, popup);
        Assert.True(popup.gameObject.activeInHierarchy);
        // The clone starts at zero scale and grows: partway after 0.1 s, exactly one after 0.3 s.
        Assert.Equal(Vector3.zero, popup.localScale);
        EngineLoop.Run(0.1f);
        Assert.InRange(popup.localScale.x, 0.2f, 0.8f);
        EngineLoop.Run(0.2f);
        Assert.Equal(Vector3.one, popup.localScale);
    }

    [Fact]
    public void SceneTransitionCoversTheScreenLoadsTheSceneAndClears()
    {
        EngineLoop.Reset();
        var transition = new GameObject("PlayButton").AddComponent<SceneTransition>();
        transition.scene = "Game";
        transition.color = Color.red;
        transition.PerformTransition();
        // PerformTransition creates a separate overlay object with a Transition component, found
        // here through EngineLoop's registry.
        var overlay = FindAll<Transition>()[0];
        var group = overlay.GetComponent<CanvasGroup>();
        var image = overlay.GetComponentInChildren<Image>();
        Assert.Equal(Color.red, image.color);
        // The overlay image must span the whole screen size.
        Assert.Equal(new Vector2(Screen.width, Screen.height), image.rectTransform.rect.size);
        float alphaAtLoad = -1f;
        // Records the overlay alpha at the moment the scene loads, to prove loading waits until
        // the screen is fully covered.
        SceneManager.sceneLoaded += (scene, mode) => alphaAtLoad = group.alpha;

        EngineLoop.Run(0.25f);
        // At 0.25 s the cover is about half faded in; the next 0.3 s includes full cover and the
        // load.
        Assert.InRange(group.alpha, 0.3f, 0.7f);
        EngineLoop.Run(0.3f);
        Assert.Equal(1f, alphaAtLoad);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.True(overlay != null);
        // Fade-out then runs and the overlay is destroyed; Unity's overloaded == makes a destroyed
        // object compare equal to null.
        EngineLoop.Run(0.6f);
        Assert.Equal(0f, group.alpha);
        Assert.True(overlay == null);
    }

    [Fact]
    public void SpriteSwapperAlternatesDisabledAndEnabledSprites()
    {
        EngineLoop.Reset();
        var texture = new Texture2D(4, 4);
        var on = Sprite.Create(texture, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 100f);
        var off = Sprite.Create(texture, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 100f);
        var go = new GameObject("Speaker");
        var image = go.AddComponent<Image>();
        var swapper = go.AddComponent<SpriteSwapper>();
        swapper.enabledSprite = on;
        swapper.disabledSprite = off;

        // The first swap shows the disabled sprite even though the image started with none, and
        // the second returns to the enabled one.
        swapper.SwapSprite();
        Assert.Same(off, image.sprite);
        swapper.SwapSprite();
        Assert.Same(on, image.sprite);
    }

    [Fact]
    public void UrlOpenerHandsItsUrlToOpenUrl()
    {
        EngineLoop.Reset();
        var logs = new List<string>();
        // OpenURL is checked through the log: any logged message containing the URL passes.
        Application.logMessageReceived += (message, stack, type) => logs.Add(message);
        var opener = new GameObject("Link").AddComponent<URLOpener>();
        opener.URL = "https://example.com/more";

        opener.OpenURL();
        Assert.Contains(logs, m => m.Contains("https://example.com/more"));
    }

    // The stand-in has no FindObjectOfType; its internal registry stands in for the scene's lookup.
    static List<T> FindAll<T>() where T : class =>
        (List<T>)typeof(EngineLoop).GetMethod("FindAll", BindingFlags.NonPublic | BindingFlags.Static)
            .MakeGenericMethod(typeof(T)).Invoke(null, new object[] { false });
}
