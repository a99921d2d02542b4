/*
 * Defines one reel symbol as a Unity asset created from the editor's asset menu, holding its
 * sprite, role flags, payout table, reel weight and win effects. GetPayout turns a count of
 * matching symbols into credits using the three payout fields.
 */
using UnityEngine;

namespace SlotMachineMinigame
{
    [CreateAssetMenu(fileName = "NewSymbol", menuName = "Slot Machine/Symbol Definition")]
    public class SymbolDefinition : ScriptableObject
    {
        [Header("=== BASIC INFO ===")]
        [Tooltip("Unique identifier for this symbol")]
        public string symbolId;
        
        [Tooltip("Display name for UI")]
        public string displayName;
        
        [Tooltip("The sprite to display - use your custom graphics here!")]
        public Sprite sprite;
        
        [Header("=== SYMBOL TYPE ===")]
        [Tooltip("Wild symbols substitute for any other symbol")]
        public bool isWild;
        
        [Tooltip("Scatter symbols pay anywhere on the reels")]
        public bool isScatter;
        
        [Tooltip("Bonus symbols trigger bonus games when enough appear")]
        public bool isBonus;
        
        [Header("=== PAYOUTS ===")]
        [Tooltip("Minimum matching symbols needed for a win")]
        [Range(2, 5)]
        public int minMatchCount = 3;
        
        [Tooltip("Payout for 3 matching symbols")]
        public int payout3 = 5;
        
        [Tooltip("Payout for 4 matching symbols")]
        public int payout4 = 15;
        
        [Tooltip("Payout for 5 matching symbols")]
        public int payout5 = 50;
        
        [Header("=== REEL WEIGHT ===")]
        [Tooltip("How often this symbol appears on reels (higher = more common)")]
        [Range(1, 100)]
        public int reelWeight = 10;
        
        [Header("=== VISUALS ===")]
        [Tooltip("Optional glow color for wins")]
        public Color glowColor = Color.yellow;
        
        [Tooltip("Optional animation clip for winning")]
        public AnimationClip winAnimation;
        
        [Header("=== AUDIO ===")]
        [Tooltip("Sound when this symbol is part of a win")]
        public AudioClip winSound;
        
        // Calculate payout based on match count
        public int GetPayout(int matchCount)
        {
            // Counts of 3, 4 and 5 return their own fields, and larger counts are capped at
            // payout5, so 7 matches pays payout5 (50 by default). A count of 2 or fewer, including
            // zero or negative values, returns 0.
            switch (matchCount)
            {
                case 3: return payout3;
                case 4: return payout4;
                case 5: return payout5;
                default: return matchCount > 5 ? payout5 : 0;
            }
        }
    }
}
