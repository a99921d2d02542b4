/*
 * Runs the slot machine on the console. Build creates the machine, its UI, the free-spins feature,
 * effects and audio, sets their serialized fields while the scene is inactive, then activates it.
 * Run seeds Unity's random generator with a fixed value before building. It turns each typed
 * command into a button click, a one-frame key press or a credit top-up. After each accepted
 * command, Settle steps frames until the machine rests, and Print shows the reels and texts. Spin
 * ends are counted through a listener added in Build, which is how Settle tells which screens are
 * worth showing.
 */
using System;
using System.Linq;
using SlotMachineMinigame;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneParts;

// The slots host: builds the slot machine as a scene would hold it, reads a player's commands from
// standard input, runs frames until the machine is idle and prints what the screen shows.
public static class SlotsExample
{
    static SlotMachine machine;
    /// <summary>
    /// Five reels, left to right; Screen reads their visible symbols as the columns of the grid.
    /// </summary>
    static SlotReel[] reels;
    static TMP_Text balanceText, betText, winText, freeSpinsText, spinText, autoText, freeTotalText;
    static Button spinButton, betUpButton, betDownButton, maxBetButton, autoButton, leaveButton;
    /// <summary>
    /// Number of spins ended so far, raised by the OnSpinEnded listener added at the end of Build;
    /// Settle compares it across frames.
    /// </summary>
    static int spinsEnded;

    public static void Run()
    {
        EngineLoop.Reset();
        // The seed is fixed and set before Build, so runs with the same commands start from the
        // same generator state.
        UnityEngine.Random.InitState(2);
        Build();
        // One frame runs before the first screen, so anything the components set up on that frame
        // is shown.
        EngineLoop.Step();
        Console.WriteLine("Slot machine. Commands: spin, space, bet+, bet-, max, auto, add N, cashout, quit");
        Print();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // The input is lowercased and split on spaces with empty entries dropped, so "ADD
            // 50" gives add and 50.
            string[] words = line.Trim().ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            Console.WriteLine("> " + string.Join(" ", words));
            switch (words[0])
            {
                case "spin": Click(spinButton); break;
                case "space":
                    // The key is held for exactly one frame and then released, so it reads as a
                    // single press.
                    Input.SetKey(KeyCode.Space, true);
                    EngineLoop.Step();
                    Input.SetKey(KeyCode.Space, false);
                    break;
                case "bet+": Click(betUpButton); break;
                case "bet-": Click(betDownButton); break;
                case "max": Click(maxBetButton); break;
                case "auto": Click(autoButton); break;
                case "add":
                    // A missing or non-numeric amount only prints the usage; continue skips Settle
                    // and Print, as for unknown commands.
                    if (words.Length < 2 || !int.TryParse(words[1], out int amount)) { Console.WriteLine("usage: add N"); continue; }
                    machine.AddCredits(amount);
                    break;
                case "cashout": Click(leaveButton); break;
                // quit leaves at once, without printing a last screen.
                case "quit": return;
                default: Console.WriteLine("unknown command; try spin, space, bet+, bet-, max, auto, add N, cashout, quit"); continue;
            }
            Settle();
            Print();
        }
    }

    // A left click on the button, as the event system delivers it.
    static void Click(Button button)
    {
        // The click is still delivered, but a Unity Button that is not interactable ignores it, so
        // only this notice shows.
        if (!button.interactable) Console.WriteLine($"  the {button.name} button is disabled");
        button.OnPointerClick(new PointerEventData(EventSystem.current));
    }

    // Runs frames until no spin runs or is due (free spins chain after a pause); with auto spin on,
    // until a spin has ended and no next one started. The UI polls the machine in Update, so a
    // screen is read a frame after its spin ended; an auto spin followed at once by the next one is
    // shown as it ended, without the buttons.
    static void Settle()
    {
        // seen trails spinsEnded by one frame, so justEnded reports spins that ended during the
        // previous step.
        int seen = spinsEnded;
        // quiet adds up idle game time; limit stops the wait after 600 s of game time if the
        // machine never idles.
        float quiet = 0f, limit = Time.time + 600f;
        string ended = null;
        while (Time.time < limit)
        {
            bool justEnded = spinsEnded > seen;
            seen = spinsEnded;
            EngineLoop.Step();
            // Pending free spins count as busy, so the pause between chained free spins does not
            // end the wait.
            bool busy = machine.IsSpinning || machine.FreeSpinsRemaining > 0;
            quiet = busy ? 0f : quiet + Time.deltaTime;
            // The wait ends after more than 1.5 s idle; for example, idle from 4.0 s ends it on
            // the first frame past 5.5 s. With auto spin on, it ends on the frame after a spin
            // ended, provided no next spin has started.
            if (quiet > 1.5f || (justEnded && !busy && machine.AutoSpinEnabled)) return;
            // A spin ended last frame but the machine is busy again. If a new spin already runs,
            // the snapshot taken when the last one ended is printed; if only free spins are
            // waiting, the current screen is printed with its buttons.
            if (justEnded && busy) Console.Write(machine.IsSpinning ? ended : Screen(true));
            // The snapshot is taken right after the step in which a spin ended, so it shows the
            // reels as that spin left them.
            if (spinsEnded > seen) ended = Screen(false);
        }
    }

    static void Print() => Console.Write(Screen(true));

    static string Screen(bool withButtons)
    {
        // Each reel gives one column, and the row count comes from the first reel, so every reel
        // must show at least that many symbols.
        var grid = reels.Select(r => r.GetVisibleSymbols()).ToArray();
        var text = new System.Text.StringBuilder();
        for (int row = 0; row < grid[0].Length; row++)
            text.AppendLine("  " + string.Join(" ", grid.Select(g => (g[row] != null ? g[row].symbolId : "-").PadRight(8))));
        // An empty win text prints as no win; the free-spins total appears only while its panel is
        // active.
        text.AppendLine($"  balance {balanceText.text} | {betText.text} | {(winText.text == "" ? "no win" : winText.text)} | free spins left: {machine.FreeSpinsRemaining}" +
            (freeTotalText.gameObject.activeInHierarchy ? $" ({freeTotalText.text})" : ""));
        if (withButtons)
            text.AppendLine($"  spin button: {spinText.text} ({(spinButton.interactable ? "enabled" : "disabled")}) | {autoText.text} | leave {(leaveButton.interactable ? "enabled" : "disabled")}");
        return text.ToString();
    }

    static Button ButtonWithLabel(string name, Transform parent, out TMP_Text label)
    {
        var b = Add<Button>(name, parent);
        // The button's own Image serves as its target graphic; for the spin button, the UI also
        // receives it as spinButtonImage.
        b.targetGraphic = b.gameObject.AddComponent<Image>();
        label = Text(name + "Label", b.transform, name);
        return b;
    }

    static GameObject Panel(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// A 64 by 64 texture at 64 pixels per unit gives a sprite one unit square, pivoted at its
    /// centre.
    /// </summary>
    static Sprite BlankSprite() => Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f), 64f);

    /// <summary>
    /// A silent mono clip at 44100 samples per second; for example, 0.5 s gives 22050 samples.
    /// </summary>
    static AudioClip BlankClip(string name, float seconds) => AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);

    static SymbolDefinition Symbol(string id, int weight, int pay3, int pay4, int pay5, bool wild = false, bool scatter = false, bool bonus = false)
    {
        var s = ScriptableObject.CreateInstance<SymbolDefinition>();
        // The id doubles as the asset name and the display name; Screen prints symbolId.
        s.name = s.symbolId = s.displayName = id;
        s.sprite = BlankSprite();
        s.reelWeight = weight;
        s.payout3 = pay3; s.payout4 = pay4; s.payout5 = pay5;
        s.isWild = wild; s.isScatter = scatter; s.isBonus = bonus;
        return s;
    }

    static WinLine Line(string name, int number, params int[] rows)
    {
        var l = ScriptableObject.CreateInstance<WinLine>();
        l.name = l.lineName = name;
        l.lineNumber = number;
        // One row index per reel, left to right: V's 0,1,2,1,0 runs from the top row down to the
        // bottom row on the middle reel and back up.
        l.positions = rows;
        return l;
    }

    // A scene gives every serialized UnityEvent an empty event.
    static void Events(object o)
    {
        // Only public fields are searched; each null one whose type lies in UnityEngine.Events
        // gets a new instance, and fields already set are kept.
        foreach (var f in o.GetType().GetFields().Where(f => f.FieldType.Namespace == "UnityEngine.Events" && f.GetValue(o) == null))
            f.SetValue(o, Activator.CreateInstance(f.FieldType));
    }

    static void Set(object target, params (string field, object value)[] fields)
    {
        // The pairs are applied in order through EngineLoop.SetField.
        foreach (var (field, value) in fields) EngineLoop.SetField(target, field, value);
    }

    static void Build()
    {
        var db = ScriptableObject.CreateInstance<SymbolDatabase>();
        // Seven symbols whose weights sum to 45; wild, scatter and bonus are flagged through the
        // optional arguments.
        Set(db, ("symbols", new[] {
            Symbol("cherry", 12, 5, 15, 50), Symbol("lemon", 12, 5, 15, 50), Symbol("bell", 8, 10, 25, 100), Symbol("seven", 5, 20, 50, 200),
            Symbol("wild", 3, 0, 0, 0, wild: true), Symbol("scatter", 2, 2, 10, 25, scatter: true), Symbol("bonus", 3, 0, 0, 0, bonus: true) }.ToList()));
        // Five lines over the five reels: three straight rows, a V and an inverted V.
        var lines = new[] { Line("Top", 1, 0, 0, 0, 0, 0), Line("Middle", 2, 1, 1, 1, 1, 1), Line("Bottom", 3, 2, 2, 2, 2, 2),
            Line("V", 4, 0, 1, 2, 1, 0), Line("Inverted V", 5, 2, 1, 0, 1, 2) };

        // Everything is built inactive so the serialized fields are in place before Awake.
        var scene = new GameObject("SlotMachineScene");
        scene.SetActive(false);
        var canvas = Add<Canvas>("Canvas", scene.transform).transform;
        var frame = Panel("MachineFrame", canvas).transform;
        var reelsRoot = new GameObject("Reels").transform;
        reelsRoot.SetParent(scene.transform, false);
        var spinMaterial = new Material(Shader.Find("Sprites/Default")) { name = "SymbolSpinning" };
        reels = Enumerable.Range(0, 5).Select(i =>
        {
            var reel = Add<SlotReel>("Reel" + (i + 1), reelsRoot);
            // The reels sit under the scene rather than the canvas, spaced 2 units apart at x -4,
            // -2, 0, 2 and 4.
            reel.transform.localPosition = new Vector3((i - 2) * 2f, 0f, 0f);
            Set(reel, ("blurSprite", BlankSprite()));
            return reel;
        }).ToArray();
        // One LineRenderer object per win line, in the same order as lines.
        var lineObjects = lines.Select(l => Add<LineRenderer>("WinLine " + l.lineName, frame).gameObject).ToArray();

        // The balance text starts at 1000 before the machine runs.
        balanceText = Text("Balance", frame, "1000");
        betText = Text("Bet", frame);
        winText = Text("Win", frame);
        var freePanel = Panel("FreeSpinsPanel", frame);
        freeSpinsText = Text("FreeSpinsRemaining", freePanel.transform);
        var freeBackground = Panel("FreeSpinsBackground", frame);
        leaveButton = ButtonWithLabel("Leave", frame, out _);
        spinButton = ButtonWithLabel("Spin", frame, out spinText);
        betUpButton = ButtonWithLabel("BetUp", frame, out _);
        betDownButton = ButtonWithLabel("BetDown", frame, out _);
        maxBetButton = ButtonWithLabel("MaxBet", frame, out _);
        autoButton = ButtonWithLabel("AutoSpin", frame, out autoText);

        // Components added to the inactive scene wait for the SetActive at the end before their
        // Awake runs.
        machine = scene.AddComponent<SlotMachine>();
        // The events are filled here because listeners are added to them at the end of Build,
        // where null events would throw.
        Events(machine);
        Set(machine, ("reels", reels), ("symbolDatabase", db), ("balanceText", balanceText), ("betText", betText), ("winText", winText),
            ("winLines", lines), ("winLineDisplayObjects", lineObjects),
            ("defaultSymbolMaterial", new Material(Shader.Find("Sprites/Default")) { name = "SymbolDefault" }),
            ("spinningSymbolMaterial", spinMaterial), ("winningSymbolMaterial", new Material(Shader.Find("Sprites/Default")) { name = "SymbolWin" }),
            ("freeSpinsPanel", freePanel), ("freeSpinsRemainingText", freeSpinsText), ("freeSpinsBackground", freeBackground), ("leaveButton", leaveButton));

        var ui = scene.AddComponent<SlotMachineUI>();
        var bigWinPanel = Panel("BigWinPanel", canvas);
        var indicator = Panel("FreeSpinsIndicator", frame);
        Set(ui, ("slotMachine", machine), ("spinButton", spinButton), ("maxBetButton", maxBetButton), ("increaseBetButton", betUpButton),
            ("decreaseBetButton", betDownButton), ("autoSpinButton", autoButton), ("spinButtonText", spinText), ("autoSpinButtonText", autoText),
            ("spinButtonImage", spinButton.targetGraphic), ("bigWinText", Text("BigWinText", bigWinPanel.transform)), ("bigWinPanel", bigWinPanel),
            ("winParticles", Add<ParticleSystem>("WinParticles", frame)), ("bigWinParticles", Add<ParticleSystem>("BigWinParticles", frame)),
            ("jackpotParticles", Add<ParticleSystem>("JackpotParticles", frame)), ("shakeTarget", frame),
            ("freeSpinsIndicator", indicator), ("freeSpinsCountText", Text("FreeSpinsCount", indicator.transform)));

        var feature = scene.AddComponent<FreeSpinsFeature>();
        // The feature's events are filled for the same reason, since OnFreeSpinsStart and
        // OnFreeSpinsEnd get listeners below.
        Events(feature);
        var featurePanel = Panel("FreeSpinsFeaturePanel", canvas);
        var intro = Panel("FreeSpinsIntro", canvas);
        var outro = Panel("FreeSpinsOutro", canvas);
        freeTotalText = Text("FreeSpinsTotalWin", featurePanel.transform);
        Set(feature, ("slotMachine", machine), ("freeSpinsPanel", featurePanel), ("freeSpinsCountText", Text("FreeSpinsCount", featurePanel.transform)),
            ("freeSpinsTotalWinText", freeTotalText), ("multiplierText", Text("Multiplier", featurePanel.transform)),
            ("introPanel", intro), ("introText", Text("IntroText", intro.transform)), ("outroPanel", outro),
            ("outroTotalWinText", Text("OutroText", outro.transform)));

        var vfx = Add<SlotMachineVFX>("VFX", scene.transform);
        Set(vfx, ("slotMachine", machine), ("coinSprites", new[] { BlankSprite(), BlankSprite() }),
            ("coinSpawnArea", new GameObject("CoinSpawn").transform), ("celebrationGlow", Add<SpriteRenderer>("CelebrationGlow", scene.transform)),
            ("reelBlurOverlay", Add<SpriteRenderer>("ReelBlurOverlay", reelsRoot)));

        var audio = Add<SlotMachineAudio>("Audio", scene.transform);
        // Music clips last 30 s, and each sound effect set in the loop below lasts 0.5 s.
        Set(audio, ("musicSource", Add<AudioSource>("Music", audio.transform)), ("sfxSource", Add<AudioSource>("Sfx", audio.transform)),
            ("backgroundMusic", BlankClip("BackgroundMusic", 30f)), ("bonusMusic", BlankClip("BonusMusic", 30f)),
            ("freeSpinsMusic", BlankClip("FreeSpinsMusic", 30f)));
        foreach (var clip in new[] { "spinStartSound", "reelSpinningSound", "reelStopSound", "winSound", "bigWinSound", "jackpotSound",
            "bonusTriggerSound", "coinSound", "buttonSound" })
            Set(audio, (clip, BlankClip(clip, 0.5f)));

        // The listeners the scene persists: the machine's and the feature's events to the audio.
        machine.OnSpinStarted.AddPersistentListener(audio.PlaySpinStart);
        machine.OnSpinStarted.AddPersistentListener(audio.StartReelSpinSound);
        machine.OnSpinEnded.AddPersistentListener(audio.StopReelSpinSound);
        machine.OnWin.AddPersistentListener(audio.PlayWin);
        machine.OnBigWin.AddPersistentListener(audio.PlayBigWin);
        machine.OnJackpot.AddPersistentListener(audio.PlayJackpot);
        machine.OnFreeSpinsTriggered.AddPersistentListener(audio.PlayBonusTrigger);
        machine.OnBalanceChanged.AddPersistentListener(audio.PlayCoin);
        feature.OnFreeSpinsStart.AddPersistentListener(audio.PlayFreeSpinsMusic);
        feature.OnFreeSpinsEnd.AddPersistentListener(audio.PlayNormalMusic);
        // Clicking Leave prints the amount CashOut returns.
        leaveButton.onClick.AddPersistentListener(() => Console.WriteLine($"  cashed out {machine.CashOut()}"));
        // The host watches the spins end to know when the screen has settled.
        machine.OnSpinEnded.AddListener(() => spinsEnded++);

        // Activating the scene starts every component under it, with all the fields above already
        // in place.
        scene.SetActive(true);
    }
}
