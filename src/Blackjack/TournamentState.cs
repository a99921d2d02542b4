/*
 * Names the tournament's phases, from Idle through betting, turns and resolving to GameOver.
 */
namespace Blackjack
{
    public enum TournamentState
    {
        Idle,
        Betting,
        Dealing,
        PlayerTurn,
        NPCTurns,
        DealerTurn,
        Resolving,
        GameOver
    }
}
