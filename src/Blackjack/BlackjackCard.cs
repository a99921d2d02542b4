/*
 * Holds the card model, a draw pile built from one or more full decks, and an asset that maps
 * cards to sprites. Deck adds one Card for every Suit and Rank value per requested deck, shuffles
 * once when built, and hands cards out from the end of its list. CardSpriteSet finds a card's
 * image by suit and rank, but only when all 52 images are assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Blackjack
{
    /// <summary>
    /// Card data structure
    /// </summary>
    [Serializable]
    public class Card
    {
        public Suit Suit;
        public Rank Rank;
        /// <summary>
        /// Face-down cards print as "???" in ToString; CardVisual.Reveal turns this flag on.
        /// </summary>
        public bool IsFaceUp = true;

        public Card(Suit suit, Rank rank)
        {
            Suit = suit;
            Rank = rank;
        }

        /// <summary>
        /// Gets the card value. Ace returns 11 (can be adjusted by hand logic)
        /// </summary>
        public int Value
        {
            get
            {
                // Aces count 11 here, so lowering one to 1 is left to the caller. Jack, Queen and
                // King give 10, and every other rank gives its enum's integer value.
                switch (Rank)
                {
                    case Rank.Ace: return 11;
                    case Rank.Jack:
                    case Rank.Queen:
                    case Rank.King: return 10;
                    default: return (int)Rank;
                }
            }
        }

        public string DisplayName => $"{Rank} of {Suit}";

        public override string ToString()
        {
            return IsFaceUp ? DisplayName : "???";
        }
    }

    /// <summary>
    /// Deck of 52 cards that can be shuffled
    /// </summary>
    public class Deck
    {
        private List<Card> _cards = new List<Card>();
        private System.Random _rng;

        public int CardsRemaining => _cards.Count;

        /// <summary>
        /// deckCount sets how many full suit-by-rank sets go into the pile. Zero or less leaves it
        /// empty, so Draw returns null at once.
        /// </summary>
        public Deck(int deckCount = 1)
        {
            _rng = new System.Random();
            
            for (int i = 0; i < deckCount; i++)
            {
                foreach (Suit suit in System.Enum.GetValues(typeof(Suit)))
                {
                    foreach (Rank rank in System.Enum.GetValues(typeof(Rank)))
                    {
                        _cards.Add(new Card(suit, rank));
                    }
                }
            }
            
            Shuffle();
        }

        /// <summary>
        /// Fisher–Yates shuffle: walking n down from the last index, each slot swaps with a random
        /// index from 0 to n inclusive. Only cards still in the pile are reshuffled.
        /// </summary>
        public void Shuffle()
        {
            int n = _cards.Count;
            while (n > 1)
            {
                n--;
                int k = _rng.Next(n + 1);
                (_cards[k], _cards[n]) = (_cards[n], _cards[k]);
            }
        }

        /// <summary>
        /// Taking from the end means no other elements shift. An empty pile returns null instead of
        /// throwing.
        /// </summary>
        public Card Draw()
        {
            if (_cards.Count == 0) return null;
            
            var card = _cards[_cards.Count - 1];
            _cards.RemoveAt(_cards.Count - 1);
            return card;
        }
    }

    /// <summary>
    /// ScriptableObject for card sprites and back design
    /// </summary>
    [CreateAssetMenu(fileName = "CardSpriteSet", menuName = "Blackjack/Card Sprite Set")]
    public class CardSpriteSet : ScriptableObject
    {
        [Header("Card Base (optional)")]
        [Tooltip("Base card sprite for procedural cards")]
        public Sprite CardBase;
        
        [Tooltip("Card back design")]
        public Sprite CardBack;

        [Header("Full Card Sprites (optional)")]
        [Tooltip("52 card sprites in order: Hearts A-K, Diamonds A-K, Clubs A-K, Spades A-K")]
        public Sprite[] CardSprites; // 52 sprites if using full card images

        [Header("Suit Sprites (optional)")]
        public Sprite Hearts;
        public Sprite Diamonds;
        public Sprite Clubs;
        public Sprite Spades;

        /// <summary>
        /// Full card images are used only when exactly 52 are assigned; any other length falls back
        /// to base or procedural drawing.
        /// </summary>
        public bool HasSprites => CardSprites != null && CardSprites.Length == 52;

        /// <summary>
        /// Gets sprite for a specific card
        /// </summary>
        public bool TryGetCardSprite(Card card, out Sprite sprite)
        {
            sprite = null;
            if (!HasSprites) return false;
            
            // Index is suit value times 13 plus rank value minus 1: a suit whose integer is 2 and
            // a rank of 5 give 26 + 4 = 30. Out-of-range results and null slots both return false.
            int suitOffset = (int)card.Suit * 13;
            int rankIndex = (int)card.Rank - 1; // Rank starts at Ace=1
            int index = suitOffset + rankIndex;
            
            if (index >= 0 && index < CardSprites.Length)
            {
                sprite = CardSprites[index];
                return sprite != null;
            }
            return false;
        }

        public Sprite GetSuitSprite(Suit suit)
        {
            return suit switch
            {
                Suit.Hearts => Hearts,
                Suit.Diamonds => Diamonds,
                Suit.Clubs => Clubs,
                Suit.Spades => Spades,
                _ => null
            };
        }
    }
}
