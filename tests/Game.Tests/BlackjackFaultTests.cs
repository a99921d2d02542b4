/*
 * Plays the table from BlackjackTests.Build, brought in with using static, through StackRound,
 * Click and RunUntil, and also calls Hand, Participant and ChipStack directly. Chips are checked
 * in two ways: through Participant.Chips, and through Shown, the Chip_ children a stack displays.
 * Shown is compared only after EngineLoop.Run has given the stack time to update.
 */
using System.Linq;
using Blackjack;
using UnityEngine;
using Xunit;
using static BlackjackTests;

// Soft hands, split stakes and their sounds, chip stacks and elimination, each through the table or
// the part of it they are in.
public class BlackjackFaultTests
{
    static Hand HandOf(params Rank[] ranks)
    {
        var hand = new Hand();
        foreach (var rank in ranks) hand.Add(new Card(Suit.Clubs, rank));
        return hand;
    }

    /// <summary>
    /// Ace 6 is soft 17 and Ace Ace 9 is soft 21, with one ace counted as 11. Ace 6 9 and 10 5 Ace
    /// are hard 16, since an ace counted as 11 would make 26. The NPC on soft 17 must hit.
    /// </summary>
    [Fact]
    public void ASoftHandCountsAnAceAsElevenSoNpcsHitSoftSeventeen()
    {
        Assert.True(HandOf(Rank.Ace, Rank.Six).IsSoft);
        Assert.True(HandOf(Rank.Ace, Rank.Ace, Rank.Nine).IsSoft);
        Assert.False(HandOf(Rank.Ace, Rank.Six, Rank.Nine).IsSoft);
        Assert.False(HandOf(Rank.Ten, Rank.Five, Rank.Ace).IsSoft);
        var npc = new Participant("NPC", ParticipantType.NPC, 10, 0.5f);
        npc.Hand.Add(new Card(Suit.Clubs, Rank.Ace));
        npc.Hand.Add(new Card(Suit.Clubs, Rank.Six));
        Assert.True(npc.ShouldHit(10));
    }

    /// <summary>
    /// The bet of 2 leaves 8 chips. The split stakes 2 more, and doubling the first hand (8 + 3,
    /// then a 10 for 21) stakes another 2, so 4 chips are held and 6 staked, and the stack keeps
    /// showing 10. The other hand is 8 + 10 = 18. Both hands beat 17; 4 held plus 6 returned is 10,
    /// so the final 12 means 2 more for the two wins.
    /// </summary>
    [Fact]
    public void DoublingASplitHandStakesOnlyThatHandAndTheStackCountsEveryStakeOnTheTable()
    {
        var t = Build(chips: 10, bet: 2);
        // Player 8,8; NPCs 20; dealer 10 + 7; split hands draw 3 then double a 10, and 10.
        StackRound(t, 1, Rank.Eight, Rank.Ten, Rank.Ten, Rank.Ten, Rank.Eight, Rank.Ten, Rank.Ten, Rank.Seven,
            Rank.Three, Rank.Ten, Rank.Ten);
        EngineLoop.Run(2f); // the stack fills chip by chip
        Assert.Equal(10, Shown(t.PlayerStack));
        Click(t.Split);
        Assert.Equal(10, Shown(t.PlayerStack));
        Click(t.Double);
        Assert.Equal(4, t.Game.Player.Chips);
        Assert.Equal(10, Shown(t.PlayerStack));
        Assert.Equal("21 | [18]", t.PlayerScore.text);
        Click(t.Stand);
        RunUntil(() => t.Game.State == TournamentState.Resolving);
        Assert.Equal(12, t.Game.Player.Chips);
        EngineLoop.Run(1f);
        Assert.Equal(12, Shown(t.PlayerStack));
    }

    /// <summary>
    /// Build's default bet is 1 per hand. In round 1, 18 and 18 both lose to 19. In round 2, the
    /// push returns 1 of the 2 chips staked, and the single sound expected is still ChipsLose, not
    /// Push.
    /// </summary>
    [Fact]
    public void SplitHandsSoundByWhatTheyReturnAgainstTheirStake()
    {
        var t = Build();
        void PlaySplitRound(int round, Rank dealerHole, Rank second, AudioClip expected)
        {
            StackRound(t, round, Rank.Eight, Rank.Ten, Rank.Ten, Rank.Ten, Rank.Eight, Rank.Ten, Rank.Ten, dealerHole,
                Rank.Ten, second);
            Click(t.Split);
            Click(t.Stand);
            t.Heard.Clear();
            Click(t.Stand);
            RunUntil(() => t.Game.State == TournamentState.Resolving);
            var results = new[] { t.Sfx.ChipsWin, t.Sfx.ChipsLose, t.Sfx.Push };
            Assert.Equal(new[] { expected }, t.Heard.Where(results.Contains));
        }
        PlaySplitRound(1, Rank.Nine, Rank.Ten, t.Sfx.ChipsLose);  // 18 and 18 lose to 19
        PlaySplitRound(2, Rank.Eight, Rank.Nine, t.Sfx.ChipsLose); // 18 pushes, 17 loses to 18
    }

    /// <summary>
    /// Surrendering 10 + 6 returns 1 of the 2-chip bet, so chips go 10, 8, 9, and the stack shows 9
    /// while the NPCs still act. In round 2, the bet takes 9 down by 2 and the win brings it to 10.
    /// </summary>
    [Fact]
    public void ChipStacksShowTheRealChipsOnceARoundIsSettled()
    {
        var t = Build(chips: 10, bet: 2);
        EngineLoop.SetField(t.Game, "_actionDelay", 1f); // NPC turns long enough to watch the stack
        StackRound(t, 1, Rank.Ten, Rank.Ten, Rank.Ten, Rank.Ten, Rank.Six, Rank.Ten, Rank.Ten, Rank.Seven);
        Click(t.Surrender);
        EngineLoop.Run(0.4f);
        Assert.Equal(TournamentState.NPCTurns, t.Game.State);
        Assert.Equal(9, t.Game.Player.Chips);
        Assert.Equal(9, Shown(t.PlayerStack));

        StackRound(t, 2, Rank.Ten, Rank.Ten, Rank.Ten, Rank.Ten, Rank.Nine, Rank.Ten, Rank.Ten, Rank.Seven);
        Click(t.Stand); // 19 beats 17
        RunUntil(() => t.Game.State == TournamentState.Resolving);
        EngineLoop.Run(1f);
        Assert.Equal(10, t.Game.Player.Chips);
        Assert.Equal(10, Shown(t.PlayerStack));
    }

    /// <summary>
    /// Betting the only chip and then surrendering leaves the player eliminated when the round
    /// ends. No more clicks follow, and seed 2 fixes how the simulated rounds go.
    /// </summary>
    [Fact]
    public void SurrenderingDownToNothingEliminatesAtRoundEndAndTheRestIsSimulated()
    {
        var t = Build(chips: 1, bet: 1);
        bool outAtRoundEnd = false;
        t.Game.OnRoundEnd += () => outAtRoundEnd = t.Game.Player.IsEliminated;
        StackRound(t, 1, Rank.Ten, Rank.Ten, Rank.Ten, Rank.Ten, Rank.Six, Rank.Ten, Rank.Ten, Rank.Seven);
        Click(t.Surrender);
        RunUntil(() => t.Game.CurrentRound > 1);
        Assert.True(outAtRoundEnd);
        UnityEngine.Random.InitState(2); // the simulated rounds then leave NPC 2 standing
        RunUntil(() => t.Game.State == TournamentState.GameOver, 120f);
        EngineLoop.Run(3f);
        Assert.Equal(new[] { 0, 3 }, t.Game.NPCs.Select(n => n.Chips));
        Assert.Equal(new[] { 0, 3 }, t.NpcStacks.Select(Shown));
        Assert.True(t.LoseObject.activeSelf);
    }

    /// <summary>
    /// The stack is disabled 0.1 s into both a shrink from five chips to two and a flight of three.
    /// One Step later, the callback has run and only Chip_0 to Chip_3 remain.
    /// </summary>
    [Fact]
    public void DisablingAChipStackMidAnimationFinishesItsFlightsAndFadesLeavingOnlyItsChips()
    {
        EngineLoop.Reset();
        var stack = new GameObject("Stack").AddComponent<ChipStack>();
        stack.transform.SetParent(new GameObject("Canvas").AddComponent<Canvas>().transform, false);
        stack.SetCount(5, false);
        stack.SetCount(2); // the top chip fades out first
        bool landed = false;
        stack.AnimateChipsFrom(new Vector2(300, 0), 3, () => landed = true);
        EngineLoop.Run(0.1f);
        stack.gameObject.SetActive(false);
        EngineLoop.Step();
        Assert.True(landed);
        Assert.Equal(new[] { "Chip_0", "Chip_1", "Chip_2", "Chip_3" }, stack.transform.Cast<Transform>().Select(c => c.name));
    }
}
