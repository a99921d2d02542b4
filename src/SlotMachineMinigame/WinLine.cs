/*
 * Describes one payline as a Unity asset with a name, number, color and one row index per reel.
 * IsValidForReelCount checks only that enough entries exist.
 */
using UnityEngine;

namespace SlotMachineMinigame
{
    [CreateAssetMenu(fileName = "NewWinLine", menuName = "Slot Machine/Win Line")]
    public class WinLine : ScriptableObject
    {
        [Header("=== LINE INFO ===")]
        [Tooltip("Display name for this line")]
        public string lineName;
        
        [Tooltip("Line number (for display)")]
        public int lineNumber;
        
        [Header("=== PATTERN ===")]
        [Tooltip("Row index for each reel (0 = top, 1 = middle, 2 = bottom for 3-row setup)")]
        public int[] positions = new int[] { 1, 1, 1, 1, 1 };
        
        [Header("=== VISUALS ===")]
        [Tooltip("Color of this win line when displayed")]
        public Color lineColor = Color.red;
        
        // Check if this line is valid for a given reel count
        public bool IsValidForReelCount(int reelCount)
        {
            // Null positions fail the check. Extra entries pass, so 5 positions suit 3 reels, and
            // the row values themselves are not range-checked.
            return positions != null && positions.Length >= reelCount;
        }
    }
}
