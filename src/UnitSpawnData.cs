/// <summary>
/// A unit that another unit spawns, and when it does so.
/// </summary>
public class UnitSpawnData
{
    public UnitSpawnType unitSpawnType;
    public UnitType unitType;

    public UnitSpawnData(UnitSpawnType _unitSpawnType, UnitType _unitType)
    {
        unitSpawnType = _unitSpawnType;
        unitType = _unitType;
    }
}
