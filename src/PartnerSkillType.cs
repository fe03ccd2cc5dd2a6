// PartnerAuto is the partner that fights on its own (SettingsUI turns it on when such a partner is restored).
public enum PartnerSkillType
{
    none,
    PartnerAtk,
    PartnerCd,
    PartnerAuto,
}
