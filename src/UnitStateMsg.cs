/*
 * Carries one unit event and encodes it by hand for UNet. Serialize writes a fixed header and then
 * only the sections that the type selects. Deserialize reads the same header, uses the type to
 * decide which sections follow, and replaces absent arrays with empty ones. Both methods must list
 * fields in the same order, and ReadElementCount bounds every array length read from the wire.
 */
using UnityEngine;
using UnityEngine.Networking;

[System.Serializable]
public class UnitStateMsg : MessageBase
{
    /// <summary>
    /// Sent as one byte holding the member's position, so both ends need the same order; inserting
    /// a member shifts every later value.
    /// </summary>
    public enum MsgType : byte
    {
        UnitHealthChange,
        Attack,
        LockPicking,
        Location,
        BackStab,
        InitiateAttack,
        InitiateBackStab,
        MoveUnit,
        DeployUnit,
        DeployCard,
        UpdateCardSortOrder,
        SelfDestruct,
        DeployCardUnit,
    }

    public UnitStateMsg.MsgType type;
    public int playerID;
    public int unitID;
    public float matchTime;

    //Location
    public int shipID;
    public float x;
    public int laneID;
    public bool isFacingBase;

    //HealthChange
    public float health;

    //Attack
    public int targetID;
    public int[] targetIDs;

    //DeployUnit
    public int doorID;
    public UnitType unitType;
    public int[] randomInts;

    //DeployCard
    public int cardID;
    public int[] newCardSortOrder;

    public int parentUnitID;

    /// <summary>
    /// Every type writes these nine header fields, whether or not it uses them.
    /// </summary>
    public override void Serialize(NetworkWriter writer)
    {
        writer.Write((byte)type);
        writer.Write(playerID);
        writer.Write(unitID);
        writer.Write(matchTime);

        writer.Write(shipID);
        writer.Write(x);
        writer.Write(laneID);
        writer.Write(isFacingBase);

        writer.Write(health);

        // Arrays go out as an int count followed by the elements; for example, Attack with
        // targetID 4 and targetIDs {3, 9} appends 4, 2, 3, 9.
        if (type == UnitStateMsg.MsgType.Attack || type == UnitStateMsg.MsgType.InitiateAttack || type == UnitStateMsg.MsgType.BackStab || type == UnitStateMsg.MsgType.InitiateBackStab)
        {
            writer.Write(targetID);
            writer.Write(targetIDs.Length);
            for (int ii = 0; ii < targetIDs.Length; ii++)
            {
                writer.Write(targetIDs[ii]);
            }
        }
        if (type == UnitStateMsg.MsgType.LockPicking)
        {
            writer.Write(doorID);
        }

        // DeployCardUnit writes unitType, randomInts, cardID and then the sort order, while
        // DeployUnit writes unitType, randomInts and finally parentUnitID.
        if (type == UnitStateMsg.MsgType.DeployCardUnit || type == UnitStateMsg.MsgType.DeployUnit)
        {
            // Only the low byte of unitType is sent, and Deserialize casts that byte back.
            writer.Write((byte)unitType);
            writer.Write(randomInts.Length);
            for (int ii = 0; ii < randomInts.Length; ii++)
            {
                writer.Write(randomInts[ii]);
            }
        }

        if (type == UnitStateMsg.MsgType.DeployCardUnit || type == UnitStateMsg.MsgType.DeployCard)
        {
            writer.Write(cardID);
        }

        if (type == UnitStateMsg.MsgType.DeployCardUnit || type == UnitStateMsg.MsgType.DeployCard || type == UnitStateMsg.MsgType.UpdateCardSortOrder)
        {
            writer.Write(newCardSortOrder.Length);
            for (int ii = 0; ii < newCardSortOrder.Length; ii++)
            {
                writer.Write(newCardSortOrder[ii]);
            }
        }

        if (type == UnitStateMsg.MsgType.DeployUnit)
        {
            writer.Write(parentUnitID);
        }
    }

    public override void Deserialize(NetworkReader reader)
    {
        // Field order must mirror Serialize exactly; one mismatch misreads every later field.
        this.type = (UnitStateMsg.MsgType)reader.ReadByte();
        this.playerID = reader.ReadInt32();
        this.unitID = reader.ReadInt32();
        this.matchTime = reader.ReadSingle();

        this.shipID = reader.ReadInt32();
        this.x = reader.ReadSingle();
        this.laneID = reader.ReadInt32();
        this.isFacingBase = reader.ReadBoolean();

        this.health = reader.ReadSingle();

        if (type == UnitStateMsg.MsgType.Attack || type == UnitStateMsg.MsgType.InitiateAttack || type == UnitStateMsg.MsgType.BackStab || type == UnitStateMsg.MsgType.InitiateBackStab)
        {
            this.targetID = reader.ReadInt32();
            int targetIdsCount = ReadElementCount(reader);
            this.targetIDs = new int[targetIdsCount];
            for (int ii = 0; ii < targetIdsCount; ii++)
            {
                this.targetIDs[ii] = reader.ReadInt32();
            }
        }
        else
        {
            // Absent array sections become empty arrays. When their sections are absent, doorID,
            // cardID and parentUnitID keep whatever values this object already held.
            this.targetIDs = new int[0];
        }

        if (type == UnitStateMsg.MsgType.LockPicking)
        {
            this.doorID = reader.ReadInt32();
        }

        if (type == UnitStateMsg.MsgType.DeployCardUnit || type == UnitStateMsg.MsgType.DeployUnit)
        {
            this.unitType = (UnitType)reader.ReadByte();
            int randomIntsCount = ReadElementCount(reader);
            this.randomInts = new int[randomIntsCount];
            for (int ii = 0; ii < randomIntsCount; ii++)
            {
                this.randomInts[ii] = reader.ReadInt32();
            }
        }
        else
        {
            this.randomInts = new int[0];
        }

        if (type == UnitStateMsg.MsgType.DeployCardUnit || type == UnitStateMsg.MsgType.DeployCard)
        {
            this.cardID = reader.ReadInt32();
        }

        if (type == UnitStateMsg.MsgType.DeployCardUnit || type == UnitStateMsg.MsgType.DeployCard || type == UnitStateMsg.MsgType.UpdateCardSortOrder)
        {
            int newCardSortOrderCount = ReadElementCount(reader);
            this.newCardSortOrder = new int[newCardSortOrderCount];
            for (int ii = 0; ii < newCardSortOrderCount; ii++)
            {
                this.newCardSortOrder[ii] = reader.ReadInt32();
            }
        }
        else
        {
            this.newCardSortOrder = new int[0];
        }

        if (type == UnitStateMsg.MsgType.DeployUnit)
        {
            this.parentUnitID = reader.ReadInt32();
        }
    }

    /// <summary>
    /// Reads a length prefix and throws if it is negative or larger than the ints left in the
    /// buffer could hold, before any array is allocated. Example: with 10 bytes left after the
    /// count, at most 2 ints fit, so a count of 3 throws.
    /// </summary>
    private static int ReadElementCount(NetworkReader reader)
    {
        int count = reader.ReadInt32();
        long remainingInts = ((long)reader.Length - (long)reader.Position) / sizeof(int);
        if (count < 0 || count > remainingInts)
        {
            throw new System.IndexOutOfRangeException("UnitStateMsg: element count out of range: " + count);
        }
        return count;
    }
}
