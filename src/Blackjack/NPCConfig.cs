/*
 * Holds the setup and per-round state of one seat at the table, with a threshold rule for deciding
 * whether to hit. Participant keeps chips, bet, main and split hands and outcome flags;
 * ResetForRound clears the round state while chips and elimination carry over.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Blackjack
{
    public enum ParticipantType
    {
        Player,
        NPC
    }

    [System.Serializable]
    public class NPCConfig
    {
        public string Name = "NPC";
        [Range(0f, 1f), Tooltip("0 = reckless gambler, 1 = card counting genius")]
        public float Intelligence = 0.5f;
    }

    [System.Serializable]
    public class Participant
    {
        public string Name;
        public ParticipantType Type;
        public int Chips;
        public int CurrentRoundBet;
        public bool IsEliminated;
        public bool HasActedThisRound;
        public bool HasDoubled;
        public bool HasSurrendered;
        public bool IsAllIn;
        public RoundOutcome LastOutcome;
        /// <summary>
        /// Derived from SplitHands, so clearing that list is what undoes a split.
        /// </summary>
        public bool HasSplit => SplitHands.Count > 0;
        
        public Hand Hand = new Hand();
        public List<Hand> SplitHands = new List<Hand>();
        
        public List<bool> SplitHandDoubled = new List<bool>(); // Track which split hands are doubled
        public List<RoundOutcome> SplitOutcomes = new List<RoundOutcome>();
        /// <summary>
        /// −1 before any split; ActiveHand clamps it, so −1 still selects the first split hand once
        /// one exists.
        /// </summary>
        public int CurrentSplitHandIndex = -1;
        
        [NonSerialized]
        public ChipStack ChipStackVisual;
        [NonSerialized]
        public Transform CardContainer;

        [Range(0f, 1f), Tooltip("0 = reckless (hits until 19+), 1 = cautious (stands at 12+)")]
        public float Intelligence = 0.5f;

        public Participant(string name, ParticipantType type, int startingChips, float intelligence = 0.5f)
        {
            Name = name;
            Type = type;
            Chips = startingChips;
            Intelligence = Mathf.Clamp01(intelligence);
            IsEliminated = false;
            LastOutcome = RoundOutcome.Pending;
        }

        public Hand ActiveHand
            {
                get
                {
                    if (HasSplit && SplitHands.Count > 0)
                    {
                        int index = Mathf.Clamp(CurrentSplitHandIndex, 0, SplitHands.Count - 1);
                        return SplitHands[index];
                    }
                    return Hand;
                }
            }

        public bool CanSplit()
        {
            if (HasSplit) return false;
            if (Hand.Cards.Count != 2) return false;
            // Compares Rank, not points, so a Ten and a King cannot be split; a second split is
            // refused by the HasSplit check.
            return Hand.Cards[0].Rank == Hand.Cards[1].Rank;
        }

        public bool ShouldHit(int dealerUpCard)
        {
            Hand current = ActiveHand;
            if (current.IsBusted) return false;

            int handValue = current.TrueValue;
            // Intelligence 0 stands at 19 and 1 at 12; at 0.5 the lerp gives 15.5, which
            // RoundToInt takes to the even 16.
            int standThreshold = Mathf.RoundToInt(Mathf.Lerp(19f, 12f, Intelligence));

            // Only above 0.6 does the dealer's card move the threshold: with Intelligence 1 and a
            // 5 showing it drops to 10, with 7 or more it rises to 13.
            if (Intelligence > 0.6f)
            {
                if (dealerUpCard >= 2 && dealerUpCard <= 6)
                    standThreshold -= 2;
                else if (dealerUpCard >= 7)
                    standThreshold += 1;
            }

            // Uses TrueValue, so face-down cards count too; for Intelligence above 0.4 a soft 17
            // or less hits whatever the threshold.
            if (Intelligence > 0.4f && current.IsSoft && handValue <= 17)
                return true;

            return handValue < standThreshold;
        }

        /// <summary>
        /// Name, Type, Chips, Intelligence, IsEliminated and the visual references are left as they
        /// are.
        /// </summary>
        public void ResetForRound()
        {
            Hand.Clear();
            SplitHands.Clear();
            SplitHandDoubled.Clear();
            SplitOutcomes.Clear();
            CurrentSplitHandIndex = -1;
            CurrentRoundBet = 0;
            HasActedThisRound = false;
            HasDoubled = false;
            HasSurrendered = false;
            IsAllIn = false;
            LastOutcome = RoundOutcome.Pending;
        }
    }
}
