/*
 * Tests the slot machine's supporting parts alone or on a rig from SlotMachineTests.Build: the
 * free-spins feature panels, visual effects, audio manager, a single reel, the payout, win-line
 * and database data, and the bonus prize item. Set hands each field name and value to
 * EngineLoop.SetField. Parts that need a live machine get their fields during Build's callback, so
 * they are wired before the root activates.
 */
using System.Collections.Generic;
using System.Linq;
using SlotMachineMinigame;
using TMPro;
using UnityEngine;
using Xunit;
using static SlotMachineTests;

public class SlotPartsTests
{
    static void Set(object target, params (string, object)[] fields)
    {
        foreach (var (f, v) in fields) EngineLoop.SetField(target, f, v);
    }

    /// <summary>
    /// A mono clip at 1000 samples per second, so Clip(0.1f) holds 100 samples and lasts 0.1 s.
    /// </summary>
    static AudioClip Clip(float seconds) => AudioClip.Create("clip", (int)(1000 * seconds), 1, 1000, false);

    [Fact]
    public void FreeSpinsFeatureShowsIntroCountsTotalRetriggerAndOutroAndTheUIIndicator()
    {
        GameObject intro = null, outro = null, indicator = null;
        TMP_Text introText = null, total = null, outroText = null, uiCount = null;
        // The test relies on seed 7 with a weight-4 scatter producing a trigger and later a
        // retrigger within the 30 s limits.
        var r = Build(100, 7, rig =>
        {
            intro = new GameObject("Intro"); outro = new GameObject("Outro"); indicator = new GameObject("Indicator");
            introText = Make<TextMeshProUGUI>("IntroText", intro.transform); outroText = Make<TextMeshProUGUI>("OutroText", outro.transform);
            total = Make<TextMeshProUGUI>("Total", rig.Root.transform); uiCount = Make<TextMeshProUGUI>("Count", indicator.transform);
            var f = rig.Root.AddComponent<FreeSpinsFeature>();
            Events(f);
            Set(f, ("slotMachine", rig.M), ("introPanel", intro), ("introText", introText), ("outroPanel", outro),
                ("outroTotalWinText", outroText), ("freeSpinsTotalWinText", total));
            Set(rig.UI, ("freeSpinsIndicator", indicator), ("freeSpinsCountText", uiCount));
        }, Sym("A", 8), Sym("B", 8), Sym("S", 4, scatter: true));
        var intros = new HashSet<string>();
        int atTrigger = -1;
        // Keeps the balance from the first trigger only, so retriggers don't move the baseline for
        // the total won.
        r.M.OnFreeSpinsTriggered.AddListener(() => { if (atTrigger < 0) atTrigger = r.M.PlayerBalance; });
        // Keeps clicking Spin while idle until free spins are first awarded.
        RunUntil(() => { if (!r.M.IsSpinning && atTrigger < 0) Click(r.SpinB); return atTrigger >= 0; }, 30f);
        Assert.True(intro.activeSelf);
        // Build set freeSpinsAwarded to 2.
        Assert.Contains("2 Free Spins", introText.text);
        Assert.True(indicator.activeSelf);
        Assert.Equal("Free Spins: 2", uiCount.text);
        // Gathers every intro text seen while free spins play out, so a retrigger's brief intro is
        // still caught.
        RunUntil(() => { intros.Add(introText.text); return !r.M.IsSpinning && r.M.FreeSpinsRemaining == 0; }, 30f);
        Assert.Contains(intros, t => t.Contains("RETRIGGER"));
        Assert.False(indicator.activeSelf);
        Assert.True(outro.activeSelf);
        // The total won is everything gained since the trigger, formatted with thousands
        // separators, and both totals must show it.
        string won = $"${r.M.PlayerBalance - atTrigger:N0}";
        Assert.Equal("Won: " + won, total.text);
        Assert.EndsWith("Total Won:\n" + won, outroText.text);
        // Within 4 s both panels have closed on their own.
        EngineLoop.Run(4f);
        Assert.False(outro.activeSelf || intro.activeSelf);
    }

    [Fact]
    public void VfxShowersCoinsByWinTierGlowsAndFadesTheReelBlurOverlay()
    {
        var a = Sym("A", 1);
        SlotMachineVFX vfx = null;
        SpriteRenderer glow = null, blur = null;
        var r = Build(1000, 1, rig =>
        {
            vfx = Make<SlotMachineVFX>("VFX", rig.Root.transform);
            glow = Make<SpriteRenderer>("Glow", rig.Root.transform); blur = Make<SpriteRenderer>("Blur", rig.Root.transform);
            Set(vfx, ("slotMachine", rig.M), ("coinSprites", new[] { a.sprite }), ("celebrationGlow", glow), ("reelBlurOverlay", blur));
        }, a);
        // Five lines of A each pay payout5, so pays of 1, 2 and 10 give wins of 5, 10 and 50 at
        // bet 1, expected to shower 20, 50 and 100 coins.
        foreach (var (pay, coins) in new[] { (1, 20), (2, 50), (10, 100) })
        {
            a.payout5 = pay;
            Click(r.SpinB);
            EngineLoop.Run(0.2f);
            // The blur overlay shows, mostly opaque, while the reels spin.
            Assert.True(blur.enabled && blur.color.a > 0.4f);
            RunUntil(() => !r.M.IsSpinning);
            EngineLoop.Run(0.3f);
            Assert.False(blur.enabled);
            Assert.True(glow.color.a >= 0.3f);
            // All coins for the win exist 1.9 s after settling, and 4 s later they are gone and
            // the glow has faded.
            EngineLoop.Run(1.6f);
            Assert.Equal(coins, vfx.GetComponentsInChildren<SpriteRenderer>().Count(s => s.name == "Coin"));
            EngineLoop.Run(4f);
            Assert.DoesNotContain(vfx.GetComponentsInChildren<SpriteRenderer>(), s => s.name == "Coin");
            Assert.True(glow.color.a < 0.05f);
        }
    }

    [Fact]
    public void AudioKeepsOneInstancePlaysAndCrossfadesMusicAndReturnsPooledSourcesWhenDone()
    {
        EngineLoop.Reset();
        var go = new GameObject("Audio");
        // Inactive while fields are set, so Awake sees the music source, clips and pool size.
        go.SetActive(false);
        var audio = go.AddComponent<SlotMachineAudio>();
        var music = Make<AudioSource>("Music", go.transform);
        AudioClip background = Clip(10), free = Clip(10);
        Set(audio, ("musicSource", music), ("backgroundMusic", background), ("freeSpinsMusic", free), ("sfxPoolSize", 2),
            ("spinStartSound", Clip(0.1f)), ("reelSpinningSound", Clip(0.1f)));
        go.SetActive(true);
        EngineLoop.Step();
        // The first instance becomes Instance and starts the background music at volume 0.5.
        Assert.Same(audio, SlotMachineAudio.Instance);
        Assert.True(music.isPlaying && music.clip == background && music.volume == 0.5f);
        var dup = new GameObject("Duplicate").AddComponent<SlotMachineAudio>();
        EngineLoop.Step();
        // A second SlotMachineAudio is destroyed rather than replacing Instance; Unity's ==
        // reports the destroyed component as null.
        Assert.True(dup == null && SlotMachineAudio.Instance == audio);
        // Lists the pooled sources other than music; GetComponentsInChildren without true skips
        // inactive ones, so sources returned to the pool don't count.
        AudioSource[] Busy() => go.GetComponentsInChildren<AudioSource>().Where(s => s != music).ToArray();
        audio.PlaySpinStart();
        Assert.True(Busy().Single().isPlaying);
        EngineLoop.Run(0.2f);
        // A one-shot's source goes back to the pool once its 0.1 s clip ends.
        Assert.Empty(Busy());
        audio.StartReelSpinSound();
        // Starting the reel loop twice still uses only one looping source.
        audio.StartReelSpinSound();
        EngineLoop.Run(0.5f);
        Assert.True(Busy().Single().isPlaying && Busy()[0].loop);
        audio.StopReelSpinSound();
        EngineLoop.Step();
        Assert.Empty(Busy());
        // Counting inactive sources too, exactly sfxPoolSize 2 pooled sources exist, so none were
        // created beyond the pool.
        Assert.Equal(2, go.GetComponentsInChildren<AudioSource>(true).Length - 1);
        audio.PlayFreeSpinsMusic();
        EngineLoop.Run(0.25f);
        // Crossfade: at 0.25 s the old clip is still fading out, and by 1.05 s the free-spins clip
        // plays at the full 0.5.
        Assert.True(music.clip == background && music.volume < 0.4f);
        EngineLoop.Run(0.8f);
        Assert.True(music.clip == free && music.isPlaying && music.volume == 0.5f);
    }

    [Fact]
    public void ReelSpinsBlurredThenSnapsBouncesAndShowsItsPlannedSymbolsInItsMaterial()
    {
        EngineLoop.Reset();
        Random.InitState(5);
        var db = ScriptableObject.CreateInstance<SymbolDatabase>();
        // Weights 3 and 1 with seed 5 decide which symbols the reel shows.
        EngineLoop.SetField(db, "symbols", new List<SymbolDefinition> { Sym("A", 3), Sym("B", 1) });
        var blurSprite = Sym("Blur", 1).sprite;
        var reel = new GameObject("Reel").AddComponent<SlotReel>();
        EngineLoop.SetField(reel, "blurSprite", blurSprite);
        reel.Initialize(db);
        float[] Ys() => reel.GetComponentsInChildren<SlotSymbol>().Select(s => s.transform.localPosition.y).OrderByDescending(y => y).ToArray();
        // Five symbols 1.5 apart: one above and one below the three visible rows at 1.5, 0 and
        // -1.5.
        Assert.Equal(new[] { 3f, 1.5f, 0f, -1.5f, -3f }, Ys());
        reel.StartSpin();
        EngineLoop.Run(1f);
        // Mid-spin every renderer shows the blur sprite.
        Assert.All(reel.GetComponentsInChildren<SpriteRenderer>(), s => Assert.Same(blurSprite, s.sprite));
        reel.StopSpin();
        bool bounced = false;
        // A bounce shows as the top symbol dipping briefly just below its rest height of 3, by
        // less than 0.11.
        RunUntil(() => { bounced |= Ys()[0] < 3f - 1e-3f && Ys()[0] > 2.89f; return !reel.IsSpinning; });
        Assert.True(bounced);
        Assert.Equal(new[] { 3f, 1.5f, 0f, -1.5f, -3f }, Ys());
        Assert.Equal(reel.GetPlannedStopSymbols(), reel.GetVisibleSymbols());
        // Once stopped, each renderer shows its own symbol's sprite again.
        Assert.All(reel.GetComponentsInChildren<SlotSymbol>(), s => Assert.Same(s.CurrentSymbol.sprite, s.GetComponent<SpriteRenderer>().sprite));
        var mat = new Material((Shader)null);
        reel.SetMaterial(mat);
        Assert.All(reel.GetComponentsInChildren<SpriteRenderer>(), s => Assert.Same(mat, s.sharedMaterial));
        // The reel still has five children, so spinning reuses its symbols rather than adding new
        // ones.
        Assert.Equal(5, reel.transform.childCount);
    }

    [Fact]
    public void PayoutTableLineLengthAndDatabaseQueries()
    {
        var a = Sym("A", 1);
        a.payout3 = 2; a.payout4 = 4; a.payout5 = 8;
        // GetPayout pays 0 below three, uses the table for 3 to 5, and pays counts above five as
        // five.
        Assert.Equal(new[] { 0, 2, 4, 8, 8 }, new[] { 2, 3, 4, 5, 6 }.Select(a.GetPayout));
        var line = ScriptableObject.CreateInstance<WinLine>();
        // A new WinLine is valid for five reels but not six.
        Assert.True(line.IsValidForReelCount(5));
        Assert.False(line.IsValidForReelCount(6));
        var w = Sym("W", 1, wild: true); var s = Sym("S", 1, scatter: true); var b = Sym("X", 1, bonus: true);
        var db = ScriptableObject.CreateInstance<SymbolDatabase>();
        EngineLoop.SetField(db, "symbols", new List<SymbolDefinition> { a, w, s, b });
        // Each lookup returns the symbol with that role, an unknown id gives null, and
        // GetRegularSymbols leaves out wild, scatter and bonus symbols.
        Assert.Equal((a, w, s, b, (SymbolDefinition)null), (db.GetSymbol("A"), db.GetWildSymbol(), db.GetScatterSymbol(), db.GetBonusSymbol(), db.GetSymbol("Z")));
        Assert.Equal(new[] { a }, db.GetRegularSymbols());
    }

    [Fact]
    public void BonusPrizeItemHoversClicksOnlyWhileHiddenRevealsByTypePunchesAndResets()
    {
        EngineLoop.Reset();
        var go = new GameObject("Box");
        // Inactive during wiring; scale 2 is the base that hover and punch return to.
        go.SetActive(false);
        go.transform.localScale = Vector3.one * 2f;
        var item = go.AddComponent<BonusPrizeItem>();
        var sr = go.AddComponent<SpriteRenderer>();
        var glow = Make<SpriteRenderer>("Glow", go.transform);
        var text = Make<TextMeshProUGUI>("Text", go.transform);
        Sprite hidden = Sym("H", 1).sprite, credit = Sym("C", 1).sprite;
        Set(item, ("spriteRenderer", sr), ("glowRenderer", glow), ("prizeText", text), ("hiddenSprite", hidden), ("creditSprite", credit));
        go.SetActive(true);
        // Reset first puts the item in its hidden state.
        item.Reset();
        // Null event data is accepted; hovering scales to 1.1 times the base, 2.2, and tints blue
        // down to 0.8.
        item.OnPointerEnter(null);
        EngineLoop.Run(1f);
        Assert.Equal(2.2f, go.transform.localScale.x, 2);
        Assert.Equal(0.8f, sr.color.b, 2);
        int clicks = 0;
        item.OnClicked += _ => clicks++;
        // This click while hidden raises OnClicked; the click after Reveal doesn't, so the count
        // stays at 1.
        item.OnPointerClick(null);
        // A credits prize of 2500 reveals as $2,500 in green with the credit sprite and the glow
        // on.
        item.AssignPrize(new BonusPrizeData { Type = BonusPrizeType.Credits, Value = 2500 });
        item.Reveal();
        EngineLoop.Run(0.1f);
        // The reveal punch briefly scales above 2.5 and settles back to 2 within a second.
        Assert.True(go.transform.localScale.x > 2.5f);
        Assert.Equal(("$2,500", Color.green, credit, true), (text.text, text.color, sr.sprite, glow.enabled));
        item.OnPointerClick(null);
        Assert.Equal(1, clicks);
        EngineLoop.Run(1f);
        Assert.Equal(2f, go.transform.localScale.x, 2);
        item.Reset();
        // Reset restores the question mark, the hidden sprite, no glow and the unrevealed state.
        Assert.Equal(("?", hidden, false, false), (text.text, sr.sprite, glow.enabled, item.IsRevealed));
    }
}
