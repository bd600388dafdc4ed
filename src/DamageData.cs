/// <summary>
/// One hit: plain damage, the category damages that replace it when positive, and the durations of
/// the effects it leaves on the unit it hits.
/// </summary>
public class DamageData
{
    public float damage;
    public float buildingDamage;
    public float guardDamage;
    public float doorDamage;
    public float freezeDuration;
    public float stunnedDuration;
    public float confusedDuration;
    public float cloakDuration;
    public float obscuredDuration;
    public float blindDuration;
    public float trackedDuration;

    public DamageData()
    {
    }

    public DamageData(float _damage)
    {
        damage = _damage;
    }
}
