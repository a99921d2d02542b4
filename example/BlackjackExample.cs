/*
 * Plays a blackjack tournament on the console. Build makes the tournament, its UI component and
 * the texts, card rows, chip stacks and buttons they are wired to, filling serialized fields by
 * reflection while their objects are inactive. Play reads commands from standard input and sends
 * each known one as a click to the matching button. It then calls RunUntilWaiting, which steps
 * frames until the game rests on the player's turn or game over. Print reads the screen back from
 * the texts and card objects rather than from the game's state, so Build must fill the static
 * fields before anything else uses them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Blackjack;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneParts;

// The blackjack tournament: builds the table as a scene holds it, runs the frame loop, turns typed
// commands into button clicks and prints what the screen shows.
public static class BlackjackExample
{
    /// <summary>
    /// One table row as Row prints it; Build fills one for the player and one per NPC seat and
    /// hands these same objects to the UI component.
    /// </summary>
    class Seat { public TMP_Text Name, Score; public Transform Cards; public ChipStack Chips; }

    /// <summary>
    /// These are the buttons built, left to right in this order, and the only words Play accepts
    /// besides quit; Print lists the shown buttons in this order too.
    /// </summary>
    static readonly string[] Commands = { "hit", "stand", "double", "split", "surrender", "start" };
    static readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();
    static readonly List<Seat> seats = new List<Seat>();
    static BlackjackTournament game;
    static TMP_Text roundText, betText, statusText, dealerScore, winnerText;
    static Transform canvas, dealerCards;
    static GameObject winObject, loseObject;
    static TextWriter screen;
    /// <summary>
    /// Time of the game's last OnStateChanged, set by the handler in Play; RunUntilWaiting waits
    /// until 1.2 s have passed since it.
    /// </summary>
    static float lastChange;

    public static void Run()
    {
        // The game's Debug.Log lines are not on the screen: the console is kept for what the screen shows.
        screen = Console.Out;
        // The finally below restores the console even when Play throws, so the console writes
        // normally after Run.
        Console.SetOut(TextWriter.Null);
        try { Play(); }
        finally { screen.Flush(); Console.SetOut(screen); }
    }

    static void Play()
    {
        EngineLoop.Reset();
        // Only errors and exceptions reach the screen; other log types are dropped along with the
        // rest of the discarded console output.
        Application.logMessageReceived += (message, stack, type) =>
        {
            if (type == LogType.Error || type == LogType.Exception) screen.WriteLine($"  [{type}] {message}");
        };
        Build();
        game.OnStateChanged += () => lastChange = Time.time;
        screen.WriteLine("Blackjack tournament. Commands: hit, stand, double, split, surrender, start, quit.");
        RunUntilWaiting();
        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            // Case and surrounding blanks are ignored, so "  Hit " becomes hit.
            string command = line.Trim().ToLowerInvariant();
            if (command == "") continue;
            screen.WriteLine("> " + command);
            if (command == "quit") break;
            // quit has already been handled, so any word not in Commands ends up here.
            if (!buttons.TryGetValue(command, out var button))
                screen.WriteLine("Unknown command. Commands: hit, stand, double, split, surrender, start, quit.");
            else if (!button.gameObject.activeInHierarchy || !button.interactable)
                screen.WriteLine($"The {command} button is not shown now.");
            else
            {
                // The click is sent only after the button was found active and interactable;
                // frames then run until the game waits again.
                button.OnPointerClick(new PointerEventData(EventSystem.current));
                RunUntilWaiting();
            }
        }
    }

    // ---- the scene ----

    static ChipStack Chips(string name, Transform parent, float x, float y)
    {
        var stack = Add<ChipStack>(name, parent, x, y);
        EngineLoop.SetField(stack, "_maxVisibleChips", 100); // the whole stack is drawn, so it can be counted
        return stack;
    }

    static void Build()
    {
        // It is created first so that EventSystem.current is set when Play builds its pointer
        // events.
        new GameObject("EventSystem").AddComponent<EventSystem>();
        canvas = new GameObject("Canvas").AddComponent<Canvas>().transform;

        // Feedback prefabs: kept under an inactive holder; their clones are active.
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject Prefab(string text) => Text(text, prefabs.transform, text).gameObject;

        var sfx = new BlackjackSFX();
        foreach (var field in typeof(BlackjackSFX).GetFields())
            field.SetValue(sfx, AudioClip.Create(field.Name, 4410, 1, 44100, false)); // blank placeholders
        var audioGo = new GameObject("Audio");
        // The holder stays inactive until _sfx is set, so the audio component's Awake and OnEnable
        // already see the clips; the game and UI objects below follow the same order.
        audioGo.SetActive(false);
        var audio = audioGo.AddComponent<BlackjackAudio>();
        EngineLoop.SetField(audio, "_sfx", sfx);
        audioGo.SetActive(true);

        var names = Add<RectTransform>("NameEntry", canvas, 0, -600);
        winObject = Text("PlayerWin", canvas, "YOU WIN THE TOURNAMENT!", 0, 100).gameObject;
        loseObject = Text("PlayerLose", canvas, "YOU LOSE THE TOURNAMENT", 0, 100).gameObject;
        winnerText = Text("WinnerName", canvas, "", 0, 60);

        var gameGo = new GameObject("BlackjackTournament");
        gameGo.SetActive(false);
        game = gameGo.AddComponent<BlackjackTournament>();
        // The three names are given as texts under NameEntry, which sits below the table at y
        // -600.
        EngineLoop.SetField(game, "_playerNameText", Text("PlayerName", names, "Alex"));
        EngineLoop.SetField(game, "_npc1NameText", Text("Npc1Name", names, "Ada"));
        EngineLoop.SetField(game, "_npc2NameText", Text("Npc2Name", names, "Max"));
        EngineLoop.SetField(game, "_playerWinObject", winObject);
        EngineLoop.SetField(game, "_playerLoseObject", loseObject);
        EngineLoop.SetField(game, "_winnerNameText", winnerText);
        EngineLoop.SetField(game, "_audio", audio);

        var uiGo = new GameObject("BlackjackTournamentUI");
        uiGo.SetActive(false);
        var ui = uiGo.AddComponent<BlackjackTournamentUI>();
        void Set(string field, object value) => EngineLoop.SetField(ui, field, value);
        Set("_game", game);
        Set("_cardSprites", ScriptableObject.CreateInstance<CardSpriteSet>());
        Set("_deckPosition", Add<RectTransform>("Deck", canvas, 700, 300).transform);
        Set("_dealerCardContainer", dealerCards = Add<RectTransform>("DealerCards", canvas, 0, 300).transform);
        Set("_dealerScoreText", dealerScore = Text("DealerScore", canvas, "", 0, 380));

        var player = new Seat
        {
            Cards = Add<RectTransform>("PlayerCards", canvas, 0, -250).transform, Name = Text("PlayerSeatName", canvas, "", 0, -180),
            Score = Text("PlayerScore", canvas, "", 0, -330), Chips = Chips("PlayerChips", canvas, 150, -250),
        };
        // The player is seats[0] and the NPCs follow, which sets the order of Print's rows.
        seats.Add(player);
        Set("_playerCardContainer", player.Cards);
        Set("_playerNameText", player.Name);
        Set("_playerScoreText", player.Score);
        Set("_playerChipStack", player.Chips);
        Set("_playerHighlight", Add<Image>("PlayerHighlight", canvas, 0, -250));

        var slots = new List<BlackjackTournamentUI.ParticipantSlot>();
        // Two NPC seats, at x -600 and 600; each root carries the CanvasGroup the slot's Group
        // points at, and its children are placed relative to it.
        for (int i = 0; i < 2; i++)
        {
            float x = i == 0 ? -600 : 600;
            var root = Add<CanvasGroup>("NpcSeat" + (i + 1), canvas, x, -50).transform;
            var seat = new Seat
            {
                Cards = Add<RectTransform>("Cards", root).transform, Name = Text("Name", root, "", 0, 70),
                Score = Text("Score", root, "", 0, -80), Chips = Chips("Chips", root, 150, 0),
            };
            seats.Add(seat);
            slots.Add(new BlackjackTournamentUI.ParticipantSlot
            {
                CardContainer = seat.Cards, NameText = seat.Name, ScoreText = seat.Score, ChipStack = seat.Chips,
                Highlight = Add<Image>("Highlight", root), Group = root.GetComponent<CanvasGroup>(),
            });
        }
        Set("_npcSlots", slots);

        var controls = Add<CanvasGroup>("Controls", canvas, 0, -450).transform;
        for (int i = 0; i < Commands.Length; i++)
        {
            // Buttons step 200 apart from -500: hit sits at -500, stand at -300, and so on up to
            // start at 500.
            var button = Add<Button>(Commands[i], controls, -500 + 200 * i, 0);
            button.targetGraphic = Add<Image>("Background", button.transform);
            Text("Label", button.transform, Commands[i]);
            buttons[Commands[i]] = button;
            // The UI field name is built from the command, so each entry of Commands has to name a
            // button field of the UI; for example, hit sets _hitButton.
            Set("_" + Commands[i] + "Button", button);
        }
        Set("_controlsGroup", controls.GetComponent<CanvasGroup>());
        Set("_roundText", roundText = Text("Round", canvas, "", -800, 500));
        Set("_betText", betText = Text("Bet", canvas, "", -800, 460));
        Set("_statusText", statusText = Text("Status", canvas, "", 0, 460));
        Set("_potPosition", Add<RectTransform>("Pot", canvas, 0, 100).transform);
        foreach (var outcome in new[] { "bust", "win", "blackjack", "eliminated", "lose", "push", "surrendered" })
            Set("_" + outcome + "Prefab", Prefab(outcome.ToUpperInvariant()));

        // These objects are activated last, game before UI, so both start with every field above
        // in place.
        gameGo.SetActive(true);
        uiGo.SetActive(true);
    }

    // ---- the frame loop ----

    /// <summary>Runs frames until the game has been waiting for the player (or over) for a while; prints
    /// each round's results on the way and the screen at the end.</summary>
    static void RunUntilWaiting()
    {
        float resolvedAt = -1;
        // The loop is bounded to one hour of game time, so a game that never waits still returns
        // and prints.
        for (float end = Time.time + 3600; Time.time < end;)
        {
            // The state is captured before the step, so entering Resolving is noticed once, on the
            // frame it happens.
            var state = game.State;
            EngineLoop.Step();
            if (game.State == TournamentState.Resolving && state != TournamentState.Resolving) resolvedAt = Time.time;
            // A round's results print 1.4 s after Resolving began; for example, if it began at
            // 20.0 s, they print on the first frame at or past 21.4 s.
            if (resolvedAt >= 0 && Time.time - resolvedAt >= 1.4f)
            {
                resolvedAt = -1;
                Print("Round result");
            }
            bool waiting = game.State == TournamentState.PlayerTurn || game.State == TournamentState.GameOver;
            // The loop stops only when no round print is pending and 1.2 s have passed since the
            // last state change; a change at 10.0 s lets it end at 11.2 s or later.
            if (waiting && resolvedAt < 0 && Time.time - lastChange >= 1.2f) break;
        }
        Print(game.State == TournamentState.GameOver ? "Game over" : "Your turn");
    }

    // ---- the screen ----

    static string Plain(string text) => Regex.Replace(text ?? "", "<.*?>", "").Replace("\n", "");

    static string Face(CardVisual card)
    {
        // A card's face is read from its child text named Corner; a missing or inactive corner
        // prints as ##.
        var corner = card.GetComponentsInChildren<TMP_Text>().FirstOrDefault(t => t.name == "Corner");
        return corner != null && corner.gameObject.activeSelf ? Plain(corner.text) : "##";
    }

    static string Row(string name, Transform cards, TMP_Text score, ChipStack chips)
    {
        // Children with a CardVisual are the cards, in sibling order; other children that carry a
        // text are appended after the score.
        var faces = cards.Cast<Transform>().Select(c => c.GetComponent<CardVisual>()).Where(c => c != null).Select(c => $"[{Face(c)}]");
        var feedback = cards.Cast<Transform>().Where(c => c.GetComponent<CardVisual>() == null)
            .Select(c => c.GetComponent<TMP_Text>()).Where(t => t != null).Select(t => " " + t.text);
        // The chip count is the number of children whose names start with Chip_, which is why
        // Chips raises the visible limit.
        string stack = chips == null ? "" : $"  chips {chips.transform.Cast<Transform>().Count(c => c.name.StartsWith("Chip_"))}";
        // Fixed widths of 12, 34 and 9 keep the rows aligned; the dealer row has no chips part.
        return $"  {Plain(name),-12} {string.Join(" ", faces),-34} score {Plain(score.text),-9}{stack}{string.Concat(feedback)}";
    }

    static void Print(string title)
    {
        // The header reads round, bet and status from their texts, with tags and line breaks
        // removed by Plain.
        screen.WriteLine($"-- {title} -- {Plain(roundText.text)} | {Plain(betText.text)} | {Plain(statusText.text)}");
        screen.WriteLine(Row("Dealer", dealerCards, dealerScore, null));
        foreach (var seat in seats) screen.WriteLine(Row(seat.Name.text, seat.Cards, seat.Score, seat.Chips));
        // A winner line appears only while the win or lose object is active.
        foreach (var shown in new[] { winObject, loseObject }.Where(o => o.activeInHierarchy))
            screen.WriteLine($"  {Plain(shown.GetComponent<TMP_Text>().text)}  Winner: {Plain(winnerText.text)}");
        // A round result stops here, so only the final print lists the buttons.
        if (title == "Round result") return;
        // Only buttons that are both active and interactable are listed, which is the same test
        // Play applies before clicking.
        var shownButtons = Commands.Where(c => buttons[c].gameObject.activeInHierarchy && buttons[c].interactable);
        screen.WriteLine("  Buttons: " + string.Join(" ", shownButtons));
    }
}
