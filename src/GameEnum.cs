// The battle enums: which kind of battle is being fought.

public class GameEnum
{
    public enum BattleType
    {
        Unkonwn,
        HeroBattle,
        LordBattle,
    }
}
