// The fight enums: actor states, effect attach points and move-skill phases.
public enum ActionState
{
    Unknown,
    Stand,
    Move,
    Hurt,
    Skill0,
    Skill1,
    Skill2,
    Skill3,
    Skill4,
    Dead,
    Win,
    Appear,
    Relive,
    BigOnePre,
    BigOneLoop,
    Show,
    Stun,
}

/// <summary>
/// Lua passes these as plain numbers (ActorRendererBase.AddEffect(int, Effect)), so the values are
/// fixed: Head = 0 up to SelfPos = 14.
/// </summary>
public enum ActorEffectPos
{
    Head = 0,
    Body = 1,
    Foot = 2,
    Pos = 3,
    FlyBegin = 4,
    LeftHand = 5,
    RightHand = 6,
    PrimaryWeapon = 7,
    SceondWeapon = 8,
    PrefabChest = 9,
    WorldHead = 10,
    Hurt = 11,
    WorldHurt = 12,
    PrefabHurt = 13,
    SelfPos = 14,
}

public class SkillEnum
{
    /// <summary>
    /// Phases of a move skill: ready, moving, arrived, going back.
    /// </summary>
    public enum MoveOrder
    {
        Ready,
        Beign,
        Arrive,
        Back,
    }
}
