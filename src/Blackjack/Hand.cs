using System.Collections.Generic;
using System.Linq;

namespace Blackjack
{
    /// <summary>
    /// Represents a blackjack hand with value calculation and bust detection.
    /// </summary>
    public class Hand
    {
        /// <summary>
        /// Calculates the best hand value of the face-up cards, accounting for soft aces.
        /// Returns values over 21 as actual value.
        /// </summary>
        public int Value
        {
            // Only face-up cards count, so an opponent's visible total leaves out the hole card.
            get
            {
                int value = 0;
                int aces = 0;
                
                foreach (var card in Cards)
                {
                    if (!card.IsFaceUp) continue;
                    
                    value += card.Value;
                    if (card.Rank == Rank.Ace) aces++;
                }
                
                // Convert aces from 11 to 1 while over 21
                while (value > 21 && aces > 0)
                {
                    // Card.Value is taken to count an ace as 11; each reduction turns one ace into
                    // a 1. For A, A, 9: 31 becomes 21.
                    value -= 10;
                    aces--;
                }
                
                return value;
            }
        }

        /// <summary>
        /// Gets the true value including face-down cards.
        /// </summary>
        public int TrueValue
        {
            get
            {
                // Same reduction as Value, but every card counts whether face-up or not, so this
                // is what outcomes use.
                int value = Cards.Sum(c => c.Value);
                int aces = Cards.Count(c => c.Rank == Rank.Ace);
                
                while (value > 21 && aces > 0)
                {
                    value -= 10;
                    aces--;
                }
                
                return value;
            }
        }

        public bool IsBusted => TrueValue > 21;
        /// <summary>
        /// Any two-card 21 counts, including a two-card 21 on a hand that came from a split.
        /// </summary>
        public bool IsBlackjack => Cards.Count == 2 && TrueValue == 21;
        public bool IsSoft
        {
            get
            {
                // Check if any ace exists and value doesn't bust
                if (Cards.Any(c => c.Rank == Rank.Ace) && TrueValue <= 21)
                {
                    // It's soft if value could be counted with an ace as 11
                    int rawValue = Cards.Sum(c => c.Value);
                    // Each reduction cuts one ace to 1, so the hand is soft while fewer aces were
                    // cut than it holds: A, 6 and A, A, 9 are soft, A, 6, 9 is hard.
                    return rawValue - TrueValue < 10 * Cards.Count(c => c.Rank == Rank.Ace);
                }
                return false;
            }
        }
        public List<Card> Cards { get; } = new List<Card>();

        public void Add(Card card)
        {
            Cards.Add(card);
        }

        public void Clear()
        {
            Cards.Clear();
        }

        public void RevealAll()
        {
            foreach (var card in Cards)
            {
                card.IsFaceUp = true;
            }
        }
    }
}
