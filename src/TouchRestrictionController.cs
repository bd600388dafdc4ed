/*
 * Snaps a 2D position to the placement grid for the serialized placement type, using the nearest
 * entries of GameConstants.COLUMN_X and LANE_Y_OFFSETS.
 */
using UnityEngine;

public class TouchRestrictionController : MonoBehaviour
{
    [SerializeField]
    private PlacementType _placementType;

    public PlacementType placementType {
        get {
            return _placementType;
        }
    }

    public Vector2 SnapPos2D(Vector2 pos2D)
    {
        float x;
        float y;
        // Square snaps both axes. Center ignores the input and always returns lane index 1, so
        // LANE_Y_OFFSETS needs at least two entries. Any other type keeps x at 0 and snaps only y.
        if(placementType == PlacementType.Square) {
            x = GameConstants.COLUMN_X[FindClosestColumn(pos2D.x)];
            y = GameConstants.LANE_Y_OFFSETS[FindClosestLane(pos2D.y)];
        }
        else if (placementType == PlacementType.Center) {
            x = 0;
            y =  GameConstants.LANE_Y_OFFSETS[1];
        }
        else {
            x = 0;
            y = GameConstants.LANE_Y_OFFSETS[FindClosestLane(pos2D.y)];
        }
        return new Vector2(x, y);
    }

    /// <summary>
    /// Linear search for the offset at the smallest absolute distance, with a score of -1 meaning
    /// nothing has been chosen yet. Ties keep the lower index because the test is strict. With
    /// offsets {-2, 0, 2} and posY 1 the distances are 3, 1, 1, so the result is lane 1. An empty
    /// array gives 0.
    /// </summary>
    int FindClosestLane(float posY) {
        int lane = 0;
        float score = -1;
        for(int i = 0; i < GameConstants.LANE_Y_OFFSETS.Length; i++) {
            float startPosY = GameConstants.LANE_Y_OFFSETS[i];
            float laneScore = Mathf.Abs(startPosY - posY);
            if(score < 0 || laneScore < score) {
                score = laneScore;
                lane = i;
            }
        }
        return lane;
    }

    /// <summary>
    /// Same nearest-match search as FindClosestLane, run over COLUMN_X.
    /// </summary>
    int FindClosestColumn(float posX) {
        int column = 0;
        float score = -1;
        for(int i = 0; i < GameConstants.COLUMN_X.Length; i++) {
            float startPosX = GameConstants.COLUMN_X[i];
            float columnScore = Mathf.Abs(startPosX - posX);
            if(score < 0 || columnScore < score) {
                score = columnScore;
                column = i;
            }
        }
        return column;
    }
}
