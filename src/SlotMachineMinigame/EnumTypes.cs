/*
 * Lists the kinds of prize for wheel results and for bonus picks, separately.
 */
namespace SlotMachineMinigame
{
    public enum WheelPrizeType
    {
        Credits,
        ExtraSpin,
        Multiplier,
        Jackpot
    }
    
    public enum BonusPrizeType
    {
        Credits,
        ExtraPick,
        GameOver,
        Multiplier,
        FreeSpins
    }
}
