/*
 * Checks card scoring, the contents of a deck built from several sets, what a deck returns once it
 * is empty, and the lookup from a card to its sprite in a 52-entry sprite set.
 */
using System.Linq;
using Blackjack;
using UnityEngine;
using Xunit;

public class CardTests
{
    [Fact]
    public void CardValueScoresAceElevenCourtTenAndPipsByRank()
    {
        Assert.Equal(11, new Card(Suit.Hearts, Rank.Ace).Value);
        Assert.Equal(10, new Card(Suit.Clubs, Rank.King).Value);
        Assert.Equal(7, new Card(Suit.Spades, Rank.Seven).Value);
    }

    [Fact]
    public void DeckHoldsFiftyTwoCardsPerSetAndDrawsNullWhenEmpty()
    {
        // Two sets give 2 × 52 = 104 cards, with each card once per set, so exactly two aces of
        // hearts are among the 104 draws.
        var deck = new Deck(2);
        Assert.Equal(104, deck.CardsRemaining);
        var drawn = Enumerable.Range(0, 104).Select(_ => deck.Draw()).ToList();
        Assert.DoesNotContain(null, drawn);
        Assert.Equal(2, drawn.Count(c => c.Suit == Suit.Hearts && c.Rank == Rank.Ace));
        // An emptied deck returns null from Draw; it does not throw.
        Assert.Null(deck.Draw());
    }

    [Fact]
    public void CardSpriteSetIndexesSuitTimesThirteenPlusRank()
    {
        EngineLoop.Reset();
        var set = ScriptableObject.CreateInstance<CardSpriteSet>();
        var texture = new Texture2D(4, 4);
        set.CardSprites = Enumerable.Range(0, 52).Select(i => Sprite.Create(texture, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 100f)).ToArray();
        Assert.True(set.TryGetCardSprite(new Card(Suit.Diamonds, Rank.Queen), out var sprite));
        // Index 24 = 1 × 13 + 11 under the suit-times-thirteen formula the test name describes.
        Assert.Same(set.CardSprites[24], sprite);

        // Index 24 would still fit in 51 sprites, so the false result shows that a set shorter
        // than 52 fails even for indexes that exist.
        set.CardSprites = set.CardSprites.Take(51).ToArray();
        Assert.False(set.TryGetCardSprite(new Card(Suit.Diamonds, Rank.Queen), out _));
    }
}
