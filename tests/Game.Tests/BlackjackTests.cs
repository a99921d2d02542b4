/*
 * Builds the tournament scene in code, with BlackjackTournament, BlackjackTournamentUI and
 * BlackjackAudio and every part wired into private fields by name, and plays it only through its
 * buttons and game time. Build returns a Table of handles. StackRound reaches the deck's private
 * card list by reflection so each round deals chosen ranks. Click and RunUntil move the loop
 * forward, and Shown, Faces and ShownButtons read what the screen shows. The helpers are internal
 * so BlackjackFaultTests can reuse them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Blackjack;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The blackjack table as a scene holds it, played through its buttons.
public class BlackjackTests
{
    /// <summary>
    /// Sfx is the same instance handed to BlackjackAudio, so its clips match by reference against
    /// Heard, which gathers every one-shot clip in the order played.
    /// </summary>
    internal class Table
    {
        public BlackjackTournament Game;
        public Button Start, Hit, Stand, Double, Split, Surrender;
        public Transform PlayerCards, DealerCards;
        public TMP_Text DealerScore, PlayerScore, Status, Winner;
        public ChipStack PlayerStack;
        public ChipStack[] NpcStacks = new ChipStack[2];
        public Image PlayerHighlight;
        public GameObject WinObject, LoseObject, WinPrefab;
        public BlackjackSFX Sfx = new BlackjackSFX();
        public List<AudioClip> Heard = new List<AudioClip>();
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    /// <summary>Builds the table with short delays, so a round takes about two seconds of game time.</summary>
    internal static Table Build(int chips = 10, int bet = 1, int roundsUntilDouble = 3)
    {
        EngineLoop.Reset();
        // A fixed seed for UnityEngine.Random makes whatever the game draws from it repeat. The
        // deck's System.Random shuffle is handled separately by SeedDeck.
        UnityEngine.Random.InitState(7);
        var t = new Table();
        EngineLoop.OneShotPlayed += t.Heard.Add;
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var canvas = new GameObject("Canvas").AddComponent<Canvas>().transform;
        TMP_Text Text(string name, string text = "") { var x = Add<TextMeshProUGUI>(name, canvas); x.text = text; return x; }
        // 100 is far above the dozen or so chips these tests reach, so Shown can be compared
        // directly with chip counts.
        ChipStack Stack(string name) { var s = Add<ChipStack>(name, canvas); EngineLoop.SetField(s, "_maxVisibleChips", 100); return s; }
        GameObject Prefab(string text) => Text(text, text).gameObject;

        // Every public field of BlackjackSFX gets its own clip, named after the field and made of
        // 441 samples at 44100 Hz (0.01 s), so each sound is a distinct object that can be found
        // in Heard.
        foreach (var f in typeof(BlackjackSFX).GetFields())
            f.SetValue(t.Sfx, AudioClip.Create(f.Name, 441, 1, 44100, false));
        var audioGo = new GameObject("Audio");
        // The audio, game and UI objects stay inactive until all their fields are set, and they
        // are switched on together at the end.
        audioGo.SetActive(false);
        EngineLoop.SetField(audioGo.AddComponent<BlackjackAudio>(), "_sfx", t.Sfx);

        var gameGo = new GameObject("Tournament");
        gameGo.SetActive(false);
        t.Game = gameGo.AddComponent<BlackjackTournament>();
        t.WinObject = Prefab("YOU WIN");
        t.LoseObject = Prefab("YOU LOSE");
        t.Winner = Text("Winner");
        // The NPC 1 name source is left empty, and the first round test expects "NPC 1" for it
        // beside "Ann" and "Bob". Delays of 0.05, 0.1, 0.5 and 1 s set the pace of a round.
        var fields = new Dictionary<string, object>
        {
            ["_playerNameText"] = Text("PlayerNameSource", "Ann"), ["_npc1NameText"] = Text("Npc1NameSource"),
            ["_npc2NameText"] = Text("Npc2NameSource", "Bob"), ["_startingChips"] = chips, ["_baseBetAmount"] = bet,
            ["_roundsUntilDouble"] = roundsUntilDouble, ["_dealDelay"] = 0.05f, ["_actionDelay"] = 0.1f,
            ["_resolveDelay"] = 0.5f, ["_roundEndDelay"] = 1f, ["_playerWinObject"] = t.WinObject,
            ["_playerLoseObject"] = t.LoseObject, ["_winnerNameText"] = t.Winner,
            ["_audio"] = audioGo.GetComponent<BlackjackAudio>(),
        };
        foreach (var kv in fields) EngineLoop.SetField(t.Game, kv.Key, kv.Value);

        var uiGo = new GameObject("TournamentUI");
        uiGo.SetActive(false);
        var ui = uiGo.AddComponent<BlackjackTournamentUI>();
        var slots = new List<BlackjackTournamentUI.ParticipantSlot>();
        for (int i = 0; i < 2; i++)
        {
            t.NpcStacks[i] = Stack("NpcChips" + i);
            slots.Add(new BlackjackTournamentUI.ParticipantSlot
            {
                CardContainer = Add<RectTransform>("NpcCards" + i, canvas), NameText = Text("NpcName" + i),
                ScoreText = Text("NpcScore" + i), ChipStack = t.NpcStacks[i], Highlight = Add<Image>("NpcHighlight" + i, canvas),
                Group = Add<CanvasGroup>("NpcGroup" + i, canvas),
            });
        }
        t.PlayerCards = Add<RectTransform>("PlayerCards", canvas);
        t.DealerCards = Add<RectTransform>("DealerCards", canvas);
        t.WinPrefab = Prefab("WIN");
        // Each assignment inside the initializer stores the part in t and also hands it to the UI,
        // so the test's handles are the same objects the UI drives.
        fields = new Dictionary<string, object>
        {
            ["_game"] = t.Game, ["_cardSprites"] = ScriptableObject.CreateInstance<CardSpriteSet>(),
            ["_deckPosition"] = Add<RectTransform>("Deck", canvas), ["_dealerCardContainer"] = t.DealerCards,
            ["_dealerScoreText"] = t.DealerScore = Text("DealerScore"), ["_playerCardContainer"] = t.PlayerCards,
            ["_playerNameText"] = Text("PlayerName"), ["_playerScoreText"] = t.PlayerScore = Text("PlayerScore"),
            ["_playerChipStack"] = t.PlayerStack = Stack("PlayerChips"),
            ["_playerHighlight"] = t.PlayerHighlight = Add<Image>("PlayerHighlight", canvas), ["_npcSlots"] = slots,
            ["_startButton"] = t.Start = Add<Button>("Start", canvas), ["_hitButton"] = t.Hit = Add<Button>("Hit", canvas),
            ["_standButton"] = t.Stand = Add<Button>("Stand", canvas), ["_doubleButton"] = t.Double = Add<Button>("Double", canvas),
            ["_splitButton"] = t.Split = Add<Button>("Split", canvas),
            ["_surrenderButton"] = t.Surrender = Add<Button>("Surrender", canvas),
            ["_controlsGroup"] = Add<CanvasGroup>("Controls", canvas), ["_roundText"] = Text("Round"), ["_betText"] = Text("Bet"),
            ["_statusText"] = t.Status = Text("Status"), ["_potPosition"] = Add<RectTransform>("Pot", canvas),
            ["_winPrefab"] = t.WinPrefab, ["_bustPrefab"] = Prefab("BUST"), ["_losePrefab"] = Prefab("LOSE"),
            ["_pushPrefab"] = Prefab("PUSH"), ["_surrenderedPrefab"] = Prefab("SURRENDERED"),
            ["_eliminatedPrefab"] = Prefab("OUT"),
        };
        foreach (var kv in fields) EngineLoop.SetField(ui, kv.Key, kv.Value);

        audioGo.SetActive(true);
        gameGo.SetActive(true);
        uiGo.SetActive(true);
        return t;
    }

    /// <summary>
    /// Steps one frame at a time until done holds or the given seconds of game time pass, then
    /// asserts done, so a state that never arrives fails the test instead of hanging.
    /// </summary>
    internal static void RunUntil(Func<bool> done, float seconds = 30f)
    {
        for (float end = Time.time + seconds; !done() && Time.time < end;) EngineLoop.Step();
        Assert.True(done());
    }

    /// <summary>The deck's cards, last drawn first. Its shuffle (System.Random) is out of a scene's reach,
    /// so tests set its private list to deal precise hands.</summary>
    static List<Card> DeckCards(BlackjackTournament g)
    {
        // Makes two reflection hops, first to _deck and then to that Deck's _cards. The List
        // itself is returned, so callers edit the live deck.
        var deck = typeof(BlackjackTournament).GetField("_deck", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(g);
        return (List<Card>)typeof(Deck).GetField("_cards", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(deck);
    }

    /// <summary>Shuffles the fresh deck by a seed, so the whole game repeats.</summary>
    static void SeedDeck(BlackjackTournament g, int seed)
    {
        var rng = new System.Random(seed);
        // Sorting by suit and rank first removes whatever order the deck's own shuffle left, so
        // rng.Next, called in that fixed order, alone decides the result. ToList runs the query
        // before Clear, which would otherwise empty the list the query reads.
        var order = DeckCards(g).OrderBy(c => c.Suit).ThenBy(c => c.Rank).OrderBy(_ => rng.Next()).ToList();
        DeckCards(g).Clear();
        DeckCards(g).AddRange(order);
    }

    /// <summary>Waits for round n's betting, then puts these cards on top of the deck, drawn in this order
    /// (deal order: player, NPC 1, NPC 2, dealer up, again with the dealer's hole card, then draws).</summary>
    internal static void StackRound(Table t, int n, params Rank[] ranks)
    {
        RunUntil(() => t.Game.CurrentRound == n && t.Game.State == TournamentState.Betting);
        // Only round 1 reseeds the whole deck; later rounds add cards on top of those left.
        if (n == 1) SeedDeck(t.Game, 5);
        // The list is drawn from its end, so the ranks are reversed: the first rank given goes
        // last in the list and is dealt first, to the player. All cards are spades, which is why
        // faces read like "9♠".
        DeckCards(t.Game).AddRange(ranks.Reverse().Select(rank => new Card(Suit.Spades, rank)));
        RunUntil(() => t.Game.State == TournamentState.PlayerTurn || t.Game.State == TournamentState.NPCTurns);
    }

    /// <summary>Clicks a shown button as the pointer would, then lets the game act on it.</summary>
    internal static void Click(Button button)
    {
        // A hidden button fails the test with its name instead of being clicked. The 0.4 s run
        // afterwards is four times Build's 0.1 s action delay, so the game has acted on the click.
        Assert.True(button.gameObject.activeInHierarchy, button.name + " is not shown");
        button.OnPointerClick(new PointerEventData(EventSystem.current));
        EngineLoop.Run(0.4f);
    }

    /// <summary>
    /// Counts only direct children whose names start with Chip_; other children of the stack are
    /// left out.
    /// </summary>
    internal static int Shown(ChipStack stack) => stack.transform.Cast<Transform>().Count(c => c.name.StartsWith("Chip_"));

    /// <summary>What a card shows: its corner label, or "##" for a back.</summary>
    static string Face(CardVisual card)
    {
        // The corner label with its line breaks removed reads like "9♠". A missing or inactive
        // Corner reads as "##", as the dealer's hole card does before it is turned.
        var corner = card.GetComponentsInChildren<TMP_Text>().FirstOrDefault(x => x.name == "Corner");
        return corner != null && corner.gameObject.activeSelf ? corner.text.Replace("\n", "") : "##";
    }

    static string[] Faces(Transform container) => container.GetComponentsInChildren<CardVisual>().Select(Face).ToArray();

    /// <summary>
    /// Buttons are checked with activeSelf in the fixed order Start, Hit, Stand, Double, Split,
    /// Surrender, which is the order the expected arrays use.
    /// </summary>
    static Button[] ShownButtons(Table t) => new[] { t.Start, t.Hit, t.Stand, t.Double, t.Split, t.Surrender }.Where(b => b.gameObject.activeSelf).ToArray();

    /// <summary>
    /// The deal gives the player 9 and 2, each NPC 10 and 10, and the dealer 10 up and 7 down; the
    /// Hit then draws a 10. 9 and 2 are not a pair, so Split is not offered. The 1-chip bet takes
    /// chips from 10 to 9, and all three end on 11, since the player's 21 and the NPCs' 20 beat 17.
    /// </summary>
    [Fact]
    public void ARoundDealsPlaysThePlayersHitAndPaysOnScreen()
    {
        var t = Build();
        StackRound(t, 1, Rank.Nine, Rank.Ten, Rank.Ten, Rank.Ten, Rank.Two, Rank.Ten, Rank.Ten, Rank.Seven, Rank.Ten);
        var g = t.Game;
        Assert.Equal(new[] { "Ann", "NPC 1", "Bob" }, g.AllParticipants.Select(p => p.Name));
        Assert.Equal(new[] { "9♠", "2♠" }, Faces(t.PlayerCards));
        Assert.Equal(new[] { "10♠", "##" }, Faces(t.DealerCards));
        Assert.Equal("?", t.DealerScore.text);
        Assert.Equal("11", t.PlayerScore.text);
        Assert.Equal(new[] { t.Hit, t.Stand, t.Double, t.Surrender }, ShownButtons(t));
        Assert.NotEqual(Color.clear, t.PlayerHighlight.color);
        Assert.Equal(9, g.Player.Chips);

        Click(t.Hit); // 21 stands at once; the NPCs stand on 20, the dealer on 17
        RunUntil(() => g.State == TournamentState.Resolving);
        EngineLoop.Run(0.3f);
        Assert.Equal(new[] { "9♠", "2♠", "10♠" }, Faces(t.PlayerCards));
        Assert.Equal(new[] { "10♠", "7♠" }, Faces(t.DealerCards));
        Assert.Equal("17", t.DealerScore.text);
        Assert.Equal(new[] { 11, 11, 11 }, g.AllParticipants.Select(p => p.Chips));
        Assert.Contains(t.PlayerCards.Cast<Transform>(), c => c.name.StartsWith(t.WinPrefab.name));
        Assert.Empty(ShownButtons(t));
        foreach (var clip in new[] { t.Sfx.RoundStart, t.Sfx.ChipPlace, t.Sfx.CardDeal, t.Sfx.ButtonClick, t.Sfx.CardFlip, t.Sfx.ChipsWin })
            Assert.Contains(clip, t.Heard);
        RunUntil(() => g.CurrentRound == 2 && g.State >= TournamentState.PlayerTurn);
        Assert.Equal(2, Faces(t.PlayerCards).Length);
    }

    /// <summary>
    /// The bet of 2 leaves 8 chips, and doubling stakes 2 more, so 6 are held and 4 staked while
    /// the stack still shows 10. Doubling deals exactly one card, the 10 for 21. The Two stacked
    /// after it never reaches the player, whose hand still has three cards at Resolving.
    /// </summary>
    [Fact]
    public void DoublingTheMainHandStakesTwiceDealsOneCardEndsTheTurnAndPaysTheDoubledStake()
    {
        var t = Build(chips: 10, bet: 2);
        var g = t.Game;
        EngineLoop.SetField(g, "_actionDelay", 1f); // turns long enough to watch the stack
        // Player 5,6; NPCs 20; dealer 10 + 7; the double draws a 10 for 21.
        StackRound(t, 1, Rank.Five, Rank.Ten, Rank.Ten, Rank.Ten, Rank.Six, Rank.Ten, Rank.Ten, Rank.Seven, Rank.Ten, Rank.Two);
        EngineLoop.Run(2f); // the stack fills chip by chip
        Click(t.Double);
        Assert.Equal(6, g.Player.Chips);
        Assert.Equal(4, g.Player.CurrentRoundBet);
        Assert.Equal(new[] { "5♠", "6♠", "10♠" }, Faces(t.PlayerCards));
        EngineLoop.Run(1f);
        Assert.Equal(TournamentState.NPCTurns, g.State);
        Assert.Empty(ShownButtons(t));
        Assert.Equal(10, Shown(t.PlayerStack));
        RunUntil(() => g.State == TournamentState.Resolving);
        Assert.Equal(new[] { "5♠", "6♠", "10♠" }, Faces(t.PlayerCards));
        Assert.Equal(11, g.Player.Chips); // the stake of 4 back plus the win bonus
        EngineLoop.Run(1f);
        Assert.Equal(11, Shown(t.PlayerStack));
    }

    /// <summary>
    /// With 3 chips and the bet rising every round, the loop only steps the game and clicks Stand
    /// whenever the player may act, for up to 300 s of game time. Bet increases must read 2, 3, 4
    /// and so on, in steps of one. allIn records a player turn where someone had put in all their
    /// chips and still less than the current bet.
    /// </summary>
    [Fact]
    public void ATournamentRisesBetsEliminatesEndsAndRestartsFromTheStartButton()
    {
        var t = Build(chips: 3, roundsUntilDouble: 1);
        var g = t.Game;
        var bets = new List<int>();
        var eliminated = new List<string>();
        g.OnBetIncreased += bets.Add;
        g.OnParticipantEliminated += p => eliminated.Add(p.Name);
        RunUntil(() => g.State == TournamentState.Betting);
        SeedDeck(g, 3);
        bool allIn = false;
        while (g.State != TournamentState.GameOver && Time.time < 300f)
        {
            EngineLoop.Step();
            allIn |= g.State == TournamentState.PlayerTurn && g.AllParticipants.Any(p => p.IsAllIn && p.Chips == 0 && p.CurrentRoundBet < g.CurrentBet);
            if (g.State == TournamentState.PlayerTurn && t.Stand.gameObject.activeSelf) Click(t.Stand);
        }
        Assert.Equal(TournamentState.GameOver, g.State);
        Assert.Equal(Enumerable.Range(2, bets.Count), bets);
        Assert.True(allIn);
        var winner = g.AllParticipants.Single(p => p.Name == t.Winner.text);
        Assert.True(eliminated.Count >= 2);
        Assert.Equal(winner.Name, t.Winner.text);
        Assert.Contains(winner.Name + " wins the tournament!", t.Status.text);
        Assert.Equal(winner == g.Player, t.WinObject.activeSelf);
        Assert.Equal(winner != g.Player, t.LoseObject.activeSelf);
        Assert.Equal(new[] { t.Start }, ShownButtons(t));

        // Start resets the game to round 1 with nobody eliminated, hides itself, and deals a new
        // round.
        Click(t.Start);
        Assert.False(t.WinObject.activeSelf || t.LoseObject.activeSelf);
        Assert.Equal(1, g.CurrentRound);
        Assert.All(g.AllParticipants, p => Assert.False(p.IsEliminated));
        Assert.DoesNotContain(t.Start, ShownButtons(t));
        RunUntil(() => g.State == TournamentState.PlayerTurn || g.State == TournamentState.NPCTurns);
        Assert.Equal(2, Faces(t.PlayerCards).Length);
        Assert.Equal(2, Faces(t.DealerCards).Length);
    }
}
