/// <summary>
/// Animation event names for skills and partner attacks in battle.
/// </summary>
public enum BattleAnimEvent
{
    SkillMultiple,
    SkillCheckMobDie,
    SkillEnd,
    PartnerAtkMultiple,
    PartnerAtkEnd,
}
