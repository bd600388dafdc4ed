/*
 * Checks, through DataLoader, which unit types a player may deploy, that each load of a unit's
 * data is a separate object, and which labelled attributes the info panel gets for a unit of each
 * kind.
 */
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
        // The playable list must hold Grunt and Radar and leave out Door, RaccoonBomb and SpyDog,
        // and each type in it must load with a non-null touchRestriction.
        var playable = DataLoader.GetUserPlayableUnits();
        Assert.Contains(UnitType.Grunt, playable);
        Assert.Contains(UnitType.Radar, playable);
        Assert.DoesNotContain(UnitType.Door, playable);
        Assert.DoesNotContain(UnitType.RaccoonBomb, playable);
        Assert.DoesNotContain(UnitType.SpyDog, playable);
        Assert.All(playable, type => Assert.NotNull(DataLoader.LoadUnitData(type).touchRestriction));
    }

    [Fact]
    public void EachLoadGivesAFreshCopy()
    {
        // Changing one loaded copy must not reach the next load: Bear still reads 900 afterwards,
        // which would fail if both loads returned one shared object.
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

        // A fog shows a rate and a lifetime with its "s" suffix in place of a one-off Damage and
        // Hit Points.
        var fog = DataLoader.LoadUnitData(UnitType.PoisonFog).GetDisplayableAttributes().ToDictionary(p => p.Key, p => p.Value);
        Assert.Equal("30", fog["Damage/Sec"]);
        Assert.Equal("10s", fog["Lifetime"]);
        Assert.False(fog.ContainsKey("Damage"));
        Assert.False(fog.ContainsKey("Hit Points"));
    }
}
