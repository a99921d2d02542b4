using SlotMachineMinigame;

namespace SlotMachineMinigame
{
    /// <summary>
    /// Represents the result of evaluating a win line.
    /// </summary>
    public class WinResult
    {
        /// <summary>
        /// Always one of the machine's winLines entries, used to find its display object.
        /// </summary>
        public WinLine Line;
        public SymbolDefinition Symbol;
        /// <summary>
        /// Leftmost consecutive matches, wilds included.
        /// </summary>
        public int MatchCount;
        public int WildCount;
        public int BaseWin;
        /// <summary>
        /// Wild multiplier only; the free-spin multiplier is applied to the spin total instead.
        /// </summary>
        public int Multiplier;
        public int WinAmount;
    }
}
