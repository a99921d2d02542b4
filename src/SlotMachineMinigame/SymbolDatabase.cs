/*
 * Asset holding the list of symbol definitions and the wild multiplier, with lookups by id and by
 * wild, scatter or bonus flag. Each lookup uses List.Find, which returns the first match or null
 * when nothing matches, so any duplicates after the first are never returned.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SlotMachineMinigame
{
    /// <summary>
    /// ScriptableObject containing all symbol definitions for the slot machine
    /// Assets > Create > Slot Machine > Symbol Database
    /// </summary>
    [CreateAssetMenu(fileName = "SymbolDatabase", menuName = "Slot Machine/Symbol Database")]
    public class SymbolDatabase : ScriptableObject
    {
        [Header("=== SYMBOLS ===")]
        [Tooltip("All symbols available in this slot machine")]
        [SerializeField] private List<SymbolDefinition> symbols = new List<SymbolDefinition>();

        [Header("=== WILD SETTINGS ===")]
        [Tooltip("Multiplier applied for each wild in a winning line (e.g., 2 = 2x per wild)")]
        [Range(1, 5)]
        [SerializeField] private int wildMultiplier = 2;

        /// <summary>
        /// Exposes the backing list itself, not a copy, through a read-only interface.
        /// </summary>
        public IReadOnlyList<SymbolDefinition> Symbols => symbols;
        public int WildMultiplier => wildMultiplier;

        public SymbolDefinition GetSymbol(string id)
        {
            return symbols.Find(s => s.symbolId == id);
        }

        public SymbolDefinition GetWildSymbol()
        {
            return symbols.Find(s => s.isWild);
        }

        public SymbolDefinition GetScatterSymbol()
        {
            return symbols.Find(s => s.isScatter);
        }

        public SymbolDefinition GetBonusSymbol()
        {
            return symbols.Find(s => s.isBonus);
        }

        public List<SymbolDefinition> GetRegularSymbols()
        {
            // Builds a new list on each call; symbols carrying any of the three special flags are
            // left out.
            return symbols.FindAll(s => !s.isWild && !s.isScatter && !s.isBonus);
        }
    }
}
