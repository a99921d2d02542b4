namespace SlotMachineMinigame
{
    /// <summary>
    /// A prize hidden in a bonus box: its kind and, for credits, the amount.
    /// </summary>
    [System.Serializable]
    public class BonusPrizeData
    {
        public BonusPrizeType Type;
        public int Value;
    }
}
