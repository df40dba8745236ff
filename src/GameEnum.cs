// The game's own battle enums (missing from the first commit).

public class GameEnum
{
    public enum BattleType
    {
        Unkonwn,
        HeroBattle,
        LordBattle,
    }
}
