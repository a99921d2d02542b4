/*
 * Enums for a card's suit and rank and for how a round ended. Rank numbers Ace as 1 through King
 * as 13, and RoundOutcome.Pending is the value Participant resets to.
 */
namespace Blackjack
{
    public enum Suit
    {
        Hearts,
        Diamonds,
        Clubs,
        Spades
    }

    public enum Rank
    {
        Ace = 1,
        Two = 2,
        Three = 3,
        Four = 4,
        Five = 5,
        Six = 6,
        Seven = 7,
        Eight = 8,
        Nine = 9,
        Ten = 10,
        Jack = 11,
        Queen = 12,
        King = 13
    }

    public enum RoundOutcome
    {
        Pending,
        Win,
        Lose,
        Push,
        Blackjack,
        Bust,
        Surrendered
    }
}
