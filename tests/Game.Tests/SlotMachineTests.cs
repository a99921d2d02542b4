/*
 * Drives a full SlotMachine and its SlotMachineUI through whole spins: bets, reel stops, line,
 * wild and scatter pays, free spins, win-line highlighting, bonus games and win tiers. Build
 * assembles the scene object while it is inactive and fills the components' serialized fields by
 * reflection through EngineLoop.SetField. It then activates the object and steps one frame, so
 * start-up runs with everything wired. Tests click buttons or call machine methods, then RunUntil
 * steps frames until a condition holds. ExpectedWin recomputes the payout on its own from the
 * visible grid with the same five lines Build installs, and tests compare it with the balance
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SlotMachineMinigame;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class SlotMachineTests
{
    // The machine as a scene holds it: five reels of three rows (fast, so a spin settles in about a
    // second), five lines (three rows, two V shapes), texts, the leave button and the UI's buttons.
    internal class Rig
    {
        public SlotMachine M; public SlotMachineUI UI; public SlotReel[] Reels; public GameObject Root;
        public TMP_Text Balance, Bet, Win, FreeLeft; public GameObject FreePanel; public GameObject[] LineObjs;
        public Button SpinB, Up, Down, Max, Auto, Leave;
    }

    /// <summary>
    /// The flags set the wild, scatter and bonus roles the machine looks for, and each symbol gets
    /// its own small sprite so reels have something to render.
    /// </summary>
    internal static SymbolDefinition Sym(string id, int weight, bool wild = false, bool scatter = false, bool bonus = false)
    {
        var s = ScriptableObject.CreateInstance<SymbolDefinition>();
        s.symbolId = id; s.reelWeight = weight; s.isWild = wild; s.isScatter = scatter; s.isBonus = bonus;
        s.sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 100f);
        return s;
    }

    /// <summary>
    /// Parenting under the rig root means the component becomes active together with the root when
    /// Build activates it.
    /// </summary>
    internal static T Make<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    // A scene gives every serialized UnityEvent an empty event.
    internal static void Events(object o)
    {
        // Only null fields whose type lives in UnityEngine.Events are filled, so events already
        // set are kept; the UnityEvent types have parameterless constructors for Activator.
        foreach (var f in o.GetType().GetFields().Where(f => f.FieldType.Namespace == "UnityEngine.Events" && f.GetValue(o) == null))
            f.SetValue(o, Activator.CreateInstance(f.FieldType));
    }

    internal static Rig Build(int balance, int seed, Action<Rig> scene, params SymbolDefinition[] symbols)
    {
        EngineLoop.Reset();
        // Seeding Unity's random generator makes reel results repeat on every run; each test's
        // assertions depend on the seed it passes.
        UnityEngine.Random.InitState(seed);
        var r = new Rig();
        var db = ScriptableObject.CreateInstance<SymbolDatabase>();
        EngineLoop.SetField(db, "symbols", symbols.ToList());
        r.Root = new GameObject("Slots");
        // The root stays inactive while fields are set, so the added components' Awake and
        // OnEnable only run after wiring, when SetActive(true) is called below.
        r.Root.SetActive(false);
        var t = r.Root.transform;
        r.Reels = Enumerable.Range(0, 5).Select(i =>
        {
            var reel = Make<SlotReel>("Reel" + i, t);
            // A huge deceleration and a 0.05 s bounce make each reel settle within moments of
            // being told to stop.
            EngineLoop.SetField(reel, "spinDeceleration", 1000f);
            EngineLoop.SetField(reel, "stopBounceDuration", 0.05f);
            return reel;
        }).ToArray();
        r.Balance = Make<TextMeshProUGUI>("Balance", t); r.Balance.text = balance.ToString();
        r.Bet = Make<TextMeshProUGUI>("Bet", t); r.Win = Make<TextMeshProUGUI>("Win", t);
        r.FreePanel = new GameObject("FreeSpinsPanel"); r.FreePanel.transform.SetParent(t);
        r.FreeLeft = Make<TextMeshProUGUI>("FreeLeft", r.FreePanel.transform);
        r.LineObjs = Enumerable.Range(0, 5).Select(i => { var g = new GameObject("Line" + i); g.transform.SetParent(t); return g; }).ToArray();
        r.SpinB = Make<Button>("Spin", t); r.Up = Make<Button>("BetUp", t); r.Down = Make<Button>("BetDown", t);
        r.Max = Make<Button>("Max", t); r.Auto = Make<Button>("Auto", t); r.Leave = Make<Button>("Leave", t);
        var lines = new[] { new[] { 0, 0, 0, 0, 0 }, new[] { 1, 1, 1, 1, 1 }, new[] { 2, 2, 2, 2, 2 }, new[] { 0, 1, 2, 1, 0 }, new[] { 2, 1, 0, 1, 2 } }
            .Select((p, i) => { var l = ScriptableObject.CreateInstance<WinLine>(); l.positions = p; l.lineNumber = i + 1; return l; }).ToArray();
        r.M = r.Root.AddComponent<SlotMachine>();
        Events(r.M);
        // Zero stop and celebration delays keep spins short, auto spins are 0.2 s apart, free
        // spins award 2, and the material named Win lets tests spot highlighted symbols.
        foreach (var (f, v) in new (string, object)[] {
            ("reels", r.Reels), ("symbolDatabase", db), ("balanceText", r.Balance), ("betText", r.Bet), ("winText", r.Win),
            ("winLines", lines), ("winLineDisplayObjects", r.LineObjs), ("reelStopDelay", 0f), ("winCelebrationDelay", 0f),
            ("autoSpinDelay", 0.2f), ("freeSpinsAwarded", 2), ("freeSpinsPanel", r.FreePanel), ("freeSpinsRemainingText", r.FreeLeft),
            ("leaveButton", r.Leave), ("winningSymbolMaterial", new Material((Shader)null) { name = "Win" }) })
            EngineLoop.SetField(r.M, f, v);
        r.UI = r.Root.AddComponent<SlotMachineUI>();
        foreach (var (f, v) in new (string, object)[] { ("slotMachine", r.M), ("spinButton", r.SpinB), ("increaseBetButton", r.Up),
            ("decreaseBetButton", r.Down), ("maxBetButton", r.Max), ("autoSpinButton", r.Auto) })
            EngineLoop.SetField(r.UI, f, v);
        // The callback can add extra objects and set UI or feature fields before the root
        // activates.
        scene?.Invoke(r);
        r.Root.SetActive(true);
        EngineLoop.Step();
        return r;
    }

    /// <summary>
    /// Goes through the Button's own pointer handler, which invokes onClick the way a real click
    /// would.
    /// </summary>
    internal static void Click(Button b) => b.OnPointerClick(new PointerEventData(null));

    // Then one frame more: the UI polls the machine in Update, so it shows a settled spin a frame later.
    internal static void RunUntil(Func<bool> done, float maxSeconds = 10f)
    {
        // Stops when done() holds or after maxSeconds of game time, so a stuck condition fails the
        // later asserts rather than hanging; done() runs every frame, so callers can act inside
        // it, such as clicking Spin.
        for (float end = Time.time + maxSeconds; !done() && Time.time < end;) EngineLoop.Step();
        EngineLoop.Step();
    }

    /// <summary>
    /// One array per reel holding its three visible symbols, indexed [reel][row].
    /// </summary>
    internal static SymbolDefinition[][] Grid(Rig r) => r.Reels.Select(x => x.GetVisibleSymbols()).ToArray();

    // The payout rule: the first non-wild symbol sets the match, the run counts
    // from the left, wilds count and multiply the pay by the wild multiplier each.
    static int LineWin(SymbolDefinition[] s, int bet)
    {
        // Example: W W A A B with A needing three: m is A, the run W W A A counts 4, w is 2, so
        // the pay is A's four-match payout times bet times 4; a line of only wilds pays 0 here.
        var m = s.FirstOrDefault(x => !x.isWild);
        if (m == null) return 0;
        int n = s.TakeWhile(x => x.isWild || x == m).Count(), w = s.Take(n).Count(x => x.isWild);
        return n >= m.minMatchCount ? m.GetPayout(n) * bet * (int)Math.Pow(2, w) : 0;
    }

    static int ExpectedWin(Rig r, int bet)
    {
        var g = Grid(r);
        var lines = new[] { new[] { 0, 0, 0, 0, 0 }, new[] { 1, 1, 1, 1, 1 }, new[] { 2, 2, 2, 2, 2 }, new[] { 0, 1, 2, 1, 0 }, new[] { 2, 1, 0, 1, 2 } };
        // For each line, picks the symbol on that line's row in every reel and adds up the line
        // wins.
        int win = lines.Sum(p => LineWin(p.Select((row, reel) => g[reel][row]).ToArray(), bet));
        // Scatters pay by how many appear anywhere on the grid, not along lines, at that count's
        // payout times bet.
        foreach (var sc in g.SelectMany(x => x).Where(x => x.isScatter).GroupBy(x => x))
            if (sc.Count() >= sc.Key.minMatchCount) win += sc.Key.GetPayout(sc.Count()) * bet;
        return win;
    }

    [Fact]
    public void RiggedSpinStopsEveryReelOnItsPlannedSymbolsWithReelOneDifferentFromReelZero()
    {
        var r = Build(100, 7, null, Sym("A", 4), Sym("B", 4), Sym("C", 4));
        // noWinChance 1 makes every spin a planned losing spin, and the checks below cover that
        // each reel lands exactly on its plan and reel 1 never repeats reel 0 in the same row.
        EngineLoop.SetField(r.M, "noWinChance", 1f);
        for (int spin = 0; spin < 3; spin++)
        {
            Click(r.SpinB);
            RunUntil(() => !r.M.IsSpinning);
            foreach (var reel in r.Reels)
                Assert.Equal(reel.GetPlannedStopSymbols(), reel.GetVisibleSymbols());
            var g = Grid(r);
            for (int row = 0; row < 3; row++) Assert.NotEqual(g[0][row], g[1][row]);
        }
    }

    [Fact]
    public void FreeSpinWinsAreMultipliedExactlyWhenTheSpinWasFree()
    {
        var r = Build(100, 3, null, Sym("A", 8), Sym("B", 8), Sym("S", 3, scatter: true));
        var log = new List<(bool free, int delta, int expected, int left)>();
        int before = 0, start = 0; bool free = false;
        // free is read before this spin's count is known: a spin is free if free spins were left
        // when the previous spin ended; start is the balance after any bet was charged.
        r.M.OnSpinStarted.AddListener(() => { free = before > 0; start = r.M.PlayerBalance; });
        // ExpectedWin uses bet 1, the default bet; the assert below doubles it for free spins, so
        // free-spin wins must be exactly twice the normal pay.
        r.M.OnSpinEnded.AddListener(() => { before = r.M.FreeSpinsRemaining; log.Add((free, r.M.PlayerBalance - start, ExpectedWin(r, 1), before)); });
        // Clicks Spin only while no free spins are pending, since pending ones run without a
        // click, until a spin awards free spins.
        RunUntil(() => { if (!r.M.IsSpinning && before == 0) Click(r.SpinB); return log.Any(e => e.left > 0); }, 30f);
        RunUntil(() => !r.M.IsSpinning && r.M.FreeSpinsRemaining == 0, 30f);
        foreach (var e in log) Assert.Equal(e.expected * (e.free ? 2 : 1), e.delta);
        // Requires a winning paid spin that awarded free spins and a winning last free spin, so
        // both the plain and the doubled pay were checked.
        Assert.Contains(log, e => !e.free && e.left > 0 && e.expected > 0);
        Assert.Contains(log, e => e.free && e.left == 0 && e.expected > 0);
    }

    /// <summary>
    /// Sorts the reel's symbols top to bottom and skips the first, which sits above the visible
    /// window, so row 0 is the top visible row.
    /// </summary>
    static SpriteRenderer At(SlotReel reel, int row) =>
        reel.GetComponentsInChildren<SlotSymbol>().OrderByDescending(s => s.transform.localPosition.y).ElementAt(row + 1).GetComponent<SpriteRenderer>();

    [Fact]
    public void WinLinesShowInTurnWithTheirSymbolsPulsingInTheHighlightColourUntilCleared()
    {
        // One symbol fills every cell, so all five lines win and are shown in turn.
        var r = Build(100, 1, null, Sym("A", 1));
        Click(r.SpinB);
        RunUntil(() => !r.M.IsSpinning);
        EngineLoop.Run(0.3f);
        Assert.Equal(new[] { true, false, false, false, false }, r.LineObjs.Select(o => o.activeSelf));
        var lit = r.Reels.Select(x => At(x, 0)).ToArray();
        Color first = lit[0].color;
        // The highlight has full red and reduced blue, and lit renderers use the Win material
        // while unlit rows stay white.
        Assert.All(lit, s => { Assert.NotEqual(Color.white, s.color); Assert.True(s.color.r == 1f && s.color.b < 1f); Assert.Equal("Win", s.sharedMaterial.name); });
        Assert.All(r.Reels, x => Assert.Equal(Color.white, At(x, 1).color));
        EngineLoop.Run(0.3f);
        // The pulse keeps changing the colour over time.
        Assert.NotEqual(first, lit[0].color);
        EngineLoop.Run(1.2f);
        Assert.Equal(new[] { false, true, false, false, false }, r.LineObjs.Select(o => o.activeSelf));
        Assert.All(r.Reels, x => { Assert.Equal(Color.white, At(x, 0).color); Assert.NotEqual(Color.white, At(x, 1).color); });
        // A new spin clears every line display and highlight at once.
        Click(r.SpinB);
        Assert.All(r.LineObjs, o => Assert.False(o.activeSelf));
        Assert.All(r.Reels.SelectMany(x => x.GetComponentsInChildren<SpriteRenderer>()), s => Assert.Equal(Color.white, s.color));
    }

    [Fact]
    public void SpinButtonChargesTheBetStartsReelsTogetherStopsThemLeftToRightAndPaysLinesWithWilds()
    {
        var r = Build(100, 1, null, Sym("A", 4), Sym("B", 4), Sym("W", 3, wild: true));
        bool wildWin = false;
        for (int spin = 0; spin < 3; spin++)
        {
            int before = r.M.PlayerBalance;
            Click(r.SpinB);
            // All reels start in the same call as the click.
            Assert.True(r.Reels.All(x => x.IsSpinning));
            // The bet starts at 1 and the balance text updates as soon as the spin starts.
            Assert.Equal((before - 1).ToString(), r.Balance.text);
            Assert.False(r.M.CanLeave());
            Assert.False(r.Leave.interactable);
            var stops = new int[5];
            // Records the frame each reel first reports stopped; strictly rising frames show reels
            // stop one after another from the left even with reelStopDelay 0.
            RunUntil(() => { for (int i = 0; i < 5; i++) if (stops[i] == 0 && !r.Reels[i].IsSpinning) stops[i] = Time.frameCount; return !r.M.IsSpinning; });
            for (int i = 1; i < 5; i++) Assert.True(stops[i] > stops[i - 1]);
            int win = ExpectedWin(r, 1);
            Assert.Equal(before - 1 + win, r.M.PlayerBalance);
            Assert.Equal(win > 0 ? $"WIN: ${win}" : "", r.Win.text);
            Assert.True(r.M.CanLeave() && r.Leave.interactable);
            // Seed 1 must give a winning grid containing a wild within three spins, so the wild
            // rule in LineWin is exercised.
            wildWin |= win > 0 && Grid(r).Any(g => g.Any(x => x.isWild));
        }
        Assert.True(wildWin);
    }

    [Fact]
    public void BetButtonsSpaceKeyRefusalAutoSpinCreditsAndCashOut()
    {
        // A balance of 3 is below the top bet, so the spin attempt later is refused.
        var r = Build(3, 2, null, Sym("A", 4), Sym("B", 4), Sym("C", 4), Sym("D", 4));
        var logs = new List<string>();
        Application.logMessageReceived += (m, st, t) => logs.Add(m);
        int ended = 0;
        r.M.OnSpinEnded.AddListener(() => ended++);
        // Decreasing from 1 stays at 1, two increases reach 10, max reaches 100 and a further
        // increase stays there.
        Click(r.Down); Assert.Equal("Bet: $1", r.Bet.text);
        Click(r.Up); Click(r.Up); Assert.Equal("Bet: $10", r.Bet.text);
        Click(r.Max); Click(r.Up); Assert.Equal("Bet: $100", r.Bet.text);
        // One frame lets the UI's Update see that the bet exceeds the balance and disable Spin.
        EngineLoop.Step();
        Assert.False(r.SpinB.interactable);
        // Space held for one frame asks for a spin; with too little balance it's refused and
        // logged, and the balance is untouched.
        Input.SetKey(KeyCode.Space, true); EngineLoop.Step(); Input.SetKey(KeyCode.Space, false);
        Assert.False(r.M.IsSpinning);
        Assert.Contains("[SlotMachine] Not enough balance to spin!", logs);
        Assert.Equal("3", r.Balance.text);
        int changed = 0;
        r.M.OnBalanceChanged.AddListener(() => changed++);
        r.M.AddCredits(997);
        // AddCredits raises OnBalanceChanged exactly once and updates the text to the new total.
        Assert.Equal(("1000", 1), (r.Balance.text, changed));
        Input.SetKey(KeyCode.Space, true); EngineLoop.Step(); Input.SetKey(KeyCode.Space, false);
        Assert.True(r.M.IsSpinning);
        EngineLoop.Step();
        // While spinning the bet buttons are disabled, and DecreaseBet called directly leaves the
        // bet unchanged.
        Assert.False(r.Up.interactable);
        r.M.DecreaseBet();
        Assert.Equal(100, r.M.CurrentBet);
        RunUntil(() => !r.M.IsSpinning);
        // Auto spin starts a spin at once; ended reaching 3 counts the earlier manual spin plus
        // two auto spins.
        Click(r.Auto);
        Assert.True(r.M.AutoSpinEnabled && r.M.IsSpinning);
        RunUntil(() => ended == 3);
        // Turning auto off lets the current spin finish; the extra second then shows no further
        // spin starts.
        Click(r.Auto);
        RunUntil(() => !r.M.IsSpinning);
        EngineLoop.Run(1f);
        Assert.Equal(3, ended);
        Assert.False(r.M.IsSpinning);
        int balance = r.M.PlayerBalance;
        // CashOut returns the whole balance and sets it to zero.
        Assert.Equal(balance, r.M.CashOut());
        Assert.Equal("0", r.Balance.text);
    }

    [Fact]
    public void BonusSymbolsStartTheBonusGameOnlyWithAPersistentListenerAndBlockSpinsUntilItEnds()
    {
        // Every cell is a bonus symbol, so each spin qualifies, yet the first spin doesn't enter
        // the bonus game while OnBonusGameTriggered has no persistent listener.
        var r = Build(100, 1, null, Sym("X", 1, bonus: true));
        Click(r.SpinB);
        RunUntil(() => !r.M.IsSpinning);
        Assert.False(r.M.InBonusGame);
        int started = 0;
        r.M.OnBonusGameTriggered.AddPersistentListener(() => started++);
        Click(r.SpinB);
        RunUntil(() => !r.M.IsSpinning);
        Assert.True(r.M.InBonusGame);
        Assert.Equal(1, started);
        int balance = r.M.PlayerBalance;
        // During the bonus game Spin does nothing and takes no bet; after EndBonusGame it spins
        // and charges 1.
        r.M.Spin();
        Assert.False(r.M.IsSpinning);
        r.M.EndBonusGame();
        r.M.Spin();
        Assert.True(r.M.IsSpinning);
        Assert.Equal(balance - 1, r.M.PlayerBalance);
    }

    [Fact]
    public void WinTiersByMultipleOfBetRaiseEventsAndTheUIShowsBigWinsShakesAndRestores()
    {
        // A fills all five lines, so at bet 1 the win is 5 times payout5: 5, 10 and 1000 for pays
        // of 1, 2 and 200.
        var a = Sym("A", 1);
        GameObject panel = null;
        Transform shake = null;
        TMP_Text bigText = null, spinLabel = null, autoLabel = null;
        var r = Build(1000, 1, rig =>
        {
            panel = new GameObject("BigWin");
            bigText = Make<TextMeshProUGUI>("BigWinText", panel.transform);
            shake = new GameObject("Frame").transform;
            // A non-zero start position lets the test see the shake move it and then return
            // exactly there.
            shake.localPosition = new Vector3(3, 4, 0);
            spinLabel = Make<TextMeshProUGUI>("SpinLabel", rig.SpinB.transform);
            autoLabel = Make<TextMeshProUGUI>("AutoLabel", rig.Auto.transform);
            foreach (var (f, v) in new (string, object)[] { ("bigWinPanel", panel), ("bigWinText", bigText), ("shakeTarget", shake),
                ("spinButtonText", spinLabel), ("autoSpinButtonText", autoLabel), ("winParticles", Make<ParticleSystem>("P", rig.Root.transform)) })
                EngineLoop.SetField(rig.UI, f, v);
        }, a);
        Assert.False(panel.activeSelf);
        var events = new List<string>();
        r.M.OnWin.AddListener(x => events.Add("win " + x));
        r.M.OnBigWin.AddListener(x => events.Add("big " + x));
        r.M.OnJackpot.AddListener(x => events.Add("jackpot " + x));
        foreach (int pay in new[] { 1, 2, 200 })
        {
            a.payout5 = pay;
            Click(r.SpinB);
            // One frame lets the UI's Update relabel the spin button.
            EngineLoop.Step();
            Assert.Equal("SPINNING...", spinLabel.text);
            RunUntil(() => !r.M.IsSpinning);
            Assert.Equal("SPIN", spinLabel.text);
            if (pay == 1) { Assert.False(panel.activeSelf); continue; }
            Assert.True(panel.activeSelf);
            // The amount counts up under the banner's message along the ease-in-out curve over 1.5 s.
            string banner = pay == 2 ? "BIG WIN!\n$" : "🎰 JACKPOT! 🎰\n$";
            int Shown() { Assert.StartsWith(banner, bigText.text); return int.Parse(bigText.text.Substring(banner.Length).Replace(",", "")); }
            // The total is 5 times pay; right after settling the shown amount is at most pay, 0.7
            // s later it is between 2 and 3 times pay, and by 1.5 s the full amount shows.
            Assert.InRange(Shown(), 0, pay);
            Assert.NotEqual(new Vector3(3, 4, 0), shake.localPosition);
            EngineLoop.Run(0.7f);
            // The shake is over within 0.7 s and the starting position is restored exactly.
            Assert.Equal(new Vector3(3, 4, 0), shake.localPosition);
            Assert.InRange(Shown(), pay * 2, pay * 3);
            EngineLoop.Run(0.8f);
            Assert.Equal(pay == 2 ? "BIG WIN!\n$10" : "🎰 JACKPOT! 🎰\n$1,000", bigText.text);
            // The panel hides itself within 1.7 s after the count finishes.
            EngineLoop.Run(1.7f);
            Assert.False(panel.activeSelf);
        }
        Assert.Equal(new[] { "win 5", "big 10", "jackpot 1000" }, events);
        // The auto button's label changes once auto spin is on.
        Click(r.Auto);
        EngineLoop.Step();
        Assert.Equal("STOP AUTO", autoLabel.text);
    }
}
