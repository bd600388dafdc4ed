using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 10: each placement type snaps a point as SnapPos2D says.
/// </summary>
public class TouchRestrictionTests
{
    static Vector2 Snap(PlacementType type, Vector2 point)
    {
        EngineHost.Reset();
        var restriction = new GameObject("TouchRestriction").AddComponent<TouchRestrictionController>();
        typeof(TouchRestrictionController).GetField("_placementType", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(restriction, type);
        return restriction.SnapPos2D(point);
    }

    [Fact]
    public void EachPlacementTypeSnapsAsItSays()
    {
        // Square: the nearest column and the nearest lane.
        float column = GameConstants.COLUMN_X[5];
        Assert.Equal(new Vector2(column, 0.3f), Snap(PlacementType.Square, new Vector2(column + 0.2f, 0.9f)));
        Assert.Equal(new Vector2(GameConstants.COLUMN_X[0], 1.9f), Snap(PlacementType.Square, new Vector2(-20, 5)));
        // Lane: x goes to 0, y to the nearest lane.
        Assert.Equal(new Vector2(0, -1.31f), Snap(PlacementType.Lane, new Vector2(-3, -0.6f)));
        // Center: always the middle lane's centre.
        Assert.Equal(new Vector2(0, 0.3f), Snap(PlacementType.Center, new Vector2(4, -1.3f)));
    }
}
