using System.Linq;
using Xunit;

/// <summary>
/// Job 9: the units a player can deploy, their stats by type, and the info panel's attributes.
/// </summary>
public class UnitDataTests
{
    [Fact]
    public void PlayableUnitsAreThoseWithATouchRestriction()
    {
        var playable = DataLoader.GetUserPlayableUnits();
        Assert.Contains(UnitType.Grunt, playable);
        Assert.Contains(UnitType.Radar, playable);
        Assert.DoesNotContain(UnitType.Door, playable);
        Assert.DoesNotContain(UnitType.RaccoonBomb, playable);
        Assert.DoesNotContain(UnitType.SpyDog, playable);
        Assert.All(playable, type => Assert.NotNull(DataLoader.LoadUnitData(type).touchRestriction));
    }

    [Fact]
    public void StatsFollowTheUnitType()
    {
        var engineer = DataLoader.LoadUnitData(UnitType.Engineer);
        Assert.Equal(67.5f, engineer.damage.doorDamage);
        Assert.Equal(1, engineer.numUnits);
        Assert.Equal(7, DataLoader.LoadUnitData(UnitType.LemmingSwarm).numUnits);
        var raccoon = DataLoader.LoadUnitData(UnitType.Raccoon).spawnUnits.Single();
        Assert.Equal((UnitSpawnType.DeathRattle, UnitType.RaccoonBomb), (raccoon.unitSpawnType, raccoon.unitType));
        var fog = DataLoader.LoadUnitData(UnitType.PoisonFog);
        Assert.Null(fog.damage);
        Assert.Equal(15f, fog.continuousDamage.doorDamagePerSec);
        // Each call gives a fresh copy.
        DataLoader.LoadUnitData(UnitType.Bear).hitPoint = 1;
        Assert.Equal(900f, DataLoader.LoadUnitData(UnitType.Bear).hitPoint);
    }

    [Fact]
    public void InfoPanelShowsOnlyTheStatsThatApply()
    {
        var lemmings = DataLoader.LoadUnitData(UnitType.Lemmings).GetDisplayableAttributes().ToDictionary(p => p.Key, p => p.Value);
        Assert.Equal("1", lemmings["Energy"]);
        Assert.Equal("2", lemmings["Units"]);
        Assert.Equal("30", lemmings["Damage"]);
        Assert.False(lemmings.ContainsKey("Range"));

        var sniper = DataLoader.LoadUnitData(UnitType.SniperMice).GetDisplayableAttributes().ToDictionary(p => p.Key, p => p.Value);
        Assert.Equal("2.5", sniper["Range"]);

        var fog = DataLoader.LoadUnitData(UnitType.PoisonFog).GetDisplayableAttributes().ToDictionary(p => p.Key, p => p.Value);
        Assert.Equal("30", fog["Damage/Sec"]);
        Assert.Equal("10s", fog["Lifetime"]);
        Assert.False(fog.ContainsKey("Damage"));
        Assert.False(fog.ContainsKey("Hit Points"));
    }
}
