/*
 * Writes and reads match state, unit state, ping, deploy and player messages field by field over
 * UNet's NetworkWriter and NetworkReader. The stream carries no field names, so each Read method
 * must take fields in exactly the order its Write counterpart puts them down, and changing one
 * side alone breaks the other. Arrays travel as a ushort count followed by the items. A null array
 * is written as count 0 and read back as an empty array, so null does not survive the round trip.
 * Most ints go through the packed unsigned 32-bit form. Enums are narrowed to a byte and then sent
 * as a full Int32.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

namespace Unity {
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class GeneratedNetworkCode {
        public static MatchStateMsg _ReadMatchStateMsg_None(NetworkReader reader)
        {
            // Object initializer assignments run top to bottom, so these reads consume the stream
            // in the same order that _WriteMatchStateMsg_None writes it.
            return new MatchStateMsg()
            {
                type = (short)reader.ReadPackedUInt32(),
                matchTime = reader.ReadSingle(),
                playerID = (int)reader.ReadPackedUInt32(),
                points = (int)reader.ReadPackedUInt32()
            };
        }

        public static void _WriteMatchStateMsg_None(NetworkWriter writer, MatchStateMsg value)
        {
            // Negative values still round-trip: a short of -1 becomes 0xFFFFFFFF when written and
            // is cast back to -1 on read, but the packed form spends more bytes on such large
            // values.
            writer.WritePackedUInt32((uint)value.type);
            writer.Write(value.matchTime);
            writer.WritePackedUInt32((uint)value.playerID);
            writer.WritePackedUInt32((uint)value.points);
        }


        /// <summary>
        /// Reads the ushort count written by any of the int-array writers, so at most 65535 items.
        /// A count of 0 gives a fresh empty array, never null.
        /// </summary>
        public static int[] _ReadArrayInt32_None(NetworkReader reader)
        {
            var length = reader.ReadUInt16();
            if (length == 0)
                return new int[0];

            var value = new int[length];
            for (var i = 0; i < length; ++i)
                value[i] = (int)reader.ReadPackedUInt32();
            return value;
        }

        public static UnitStateMsg _ReadUnitStateMsg_None(NetworkReader reader)
        {
            // The order here must match _WriteUnitStateMsg_None field for field, including where
            // the three int arrays fall.
            return new UnitStateMsg()
            {
                type = (UnitStateMsg.MsgType)(byte)reader.ReadInt32(),
                playerID = (int)reader.ReadPackedUInt32(),
                unitID = (int)reader.ReadPackedUInt32(),
                matchTime = reader.ReadSingle(),
                shipID = (int)reader.ReadPackedUInt32(),
                x = reader.ReadSingle(),
                laneID = (int)reader.ReadPackedUInt32(),
                isFacingBase = reader.ReadBoolean(),
                health = reader.ReadSingle(),
                targetID = (int)reader.ReadPackedUInt32(),
                targetIDs = _ReadArrayInt32_None(reader),
                doorID = (int)reader.ReadPackedUInt32(),
                unitType = (UnitType)(byte)reader.ReadInt32(),
                randomInts = _ReadArrayInt32_None(reader),
                cardID = (int)reader.ReadPackedUInt32(),
                newCardSortOrder = _ReadArrayInt32_None(reader),
                parentUnitID = (int)reader.ReadPackedUInt32()
            };
        }

        /// <summary>
        /// The count is the array length cast to ushort, so arrays must stay within 65535 items for
        /// the count to match what follows. Null is written as an empty array.
        /// </summary>
        public static void _WriteArrayInt32_None(NetworkWriter writer, int[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
                return;
            }
            ushort num = (ushort)value.Length;
            writer.Write(num);
            for (ushort i = 0; i < value.Length; i += 1)
                writer.WritePackedUInt32((uint)value[i]);
        }
        /// <summary>
        /// Produces the same bytes as _WriteArrayInt32_None, which is what lets randomInts be read
        /// back with _ReadArrayInt32_None.
        /// </summary>
        public static void _WriteRandomInts_None(NetworkWriter writer, int[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
                return;
            }
            ushort num = (ushort)value.Length;
            writer.Write(num);
            for (ushort i = 0; i < value.Length; i += 1)
                writer.WritePackedUInt32((uint)value[i]);
        }
        /// <summary>
        /// Same format again, so newCardSortOrder is also read by _ReadArrayInt32_None.
        /// </summary>
        public static void _WriteNewCardSortOrder_None(NetworkWriter writer, int[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
                return;
            }
            ushort num = (ushort)value.Length;
            writer.Write(num);
            for (ushort i = 0; i < value.Length; i += 1)
                writer.WritePackedUInt32((uint)value[i]);
        }
        public static void _WriteUnitStateMsg_None(NetworkWriter writer, UnitStateMsg value)
        {
            // The enum goes through a byte cast before widening to int, matching the
            // (byte)ReadInt32 read in _ReadUnitStateMsg_None.
            writer.Write((int)(byte)value.type);
            writer.WritePackedUInt32((uint)value.playerID);
            writer.WritePackedUInt32((uint)value.unitID);
            // matchTime is a raw float between the packed unitID and shipID; the reader relies on
            // this exact position.
            writer.Write(value.matchTime);
            writer.WritePackedUInt32((uint)value.shipID);
            writer.Write(value.x);
            writer.WritePackedUInt32((uint)value.laneID);
            writer.Write(value.isFacingBase);
            writer.Write(value.health);
            writer.WritePackedUInt32((uint)value.targetID);
            _WriteArrayInt32_None(writer, value.targetIDs);
            writer.WritePackedUInt32((uint)value.doorID);
            writer.Write((int)(byte)value.unitType);
            _WriteRandomInts_None(writer, value.randomInts);
            writer.WritePackedUInt32((uint)value.cardID);
            _WriteNewCardSortOrder_None(writer, value.newCardSortOrder);
            writer.WritePackedUInt32((uint)value.parentUnitID);
        }

        /// <summary>
        /// Same ushort count prefix as the int reader, but the items are packed uint32 values read
        /// without any cast.
        /// </summary>
        public static uint[] _ReadArrayUInt32_None(NetworkReader reader)
        {
            var length = reader.ReadUInt16();
            if (length == 0)
                return new uint[0];

            var value = new uint[length];
            for (var i = 0; i < length; ++i)
                value[i] = reader.ReadPackedUInt32();
            return value;
        }

        /// <summary>
        /// Floats are read raw with ReadSingle, with no packing, after the same ushort count.
        /// </summary>
        public static float[] _ReadArraySingle_None(NetworkReader reader)
        {
            var length = reader.ReadUInt16();
            if (length == 0)
                return new float[0];

            var value = new float[length];
            for (var i = 0; i < length; ++i)
                value[i] = reader.ReadSingle();
            return value;
        }

        /// <summary>
        /// Writes the counterpart format for _ReadArrayUInt32_None: a ushort count and then packed
        /// items. Null is written as count 0.
        /// </summary>
        public static void _WriteArrayUInt32_None(NetworkWriter writer, uint[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
                return;
            }
            ushort num = (ushort)value.Length;
            writer.Write(num);
            for (ushort i = 0; i < value.Length; i += 1)
                writer.WritePackedUInt32(value[i]);
        }

        /// <summary>
        /// Writes the counterpart format for _ReadArraySingle_None: a ushort count, then each float
        /// written raw.
        /// </summary>
        public static void _WriteArraySingle_None(NetworkWriter writer, float[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
                return;
            }
            ushort num = (ushort)value.Length;
            writer.Write(num);
            for (ushort i = 0; i < value.Length; i += 1)
                writer.Write(value[i]);
        }

        /// <summary>
        /// A bool followed by three floats. The read order mirrors _WritePingData_None.
        /// </summary>
        public static PingData _ReadPingData_None(NetworkReader reader)
        {
            return new PingData()
            {
                isFromServer = reader.ReadBoolean(),
                startTime = reader.ReadSingle(),
                receivedTime = reader.ReadSingle(),
                returnTime = reader.ReadSingle()
            };
        }

        public static void _WritePingData_None(NetworkWriter writer, PingData value)
        {
            writer.Write(value.isFromServer);
            writer.Write(value.startTime);
            writer.Write(value.receivedTime);
            writer.Write(value.returnTime);
        }

        /// <summary>
        /// Reads the format written by _WriteDeployData_None. The sort-order array comes just
        /// before the final Vector2, so its count must be read correctly for pos2D to line up.
        /// </summary>
        public static DeployData _ReadDeployData_None(NetworkReader reader)
        {
            return new DeployData()
            {
                shipID = (int)reader.ReadPackedUInt32(),
                playerID = (int)reader.ReadPackedUInt32(),
                origMatchTime = reader.ReadSingle(),
                cardID = (int)reader.ReadPackedUInt32(),
                unitType = (UnitType)(byte)reader.ReadInt32(),
                laneID = (int)reader.ReadPackedUInt32(),
                newCardSortOrder = _ReadArrayInt32_None(reader),
                pos2D = reader.ReadVector2()
            };
        }
        /// <summary>
        /// Uses the same byte format as _WriteArrayInt32_None, so _ReadArrayInt32_None decodes it.
        /// </summary>
        public static void _WriteDeployCardSortOrder_None(NetworkWriter writer, int[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
                return;
            }
            ushort num = (ushort)value.Length;
            writer.Write(num);
            for (ushort i = 0; i < value.Length; i += 1)
                writer.WritePackedUInt32((uint)value[i]);
        }
        /// <summary>
        /// The field order must stay in step with _ReadDeployData_None, and pos2D is written last.
        /// </summary>
        public static void _WriteDeployData_None(NetworkWriter writer, DeployData value)
        {
            writer.WritePackedUInt32((uint)value.shipID);
            writer.WritePackedUInt32((uint)value.playerID);
            writer.Write(value.origMatchTime);
            writer.WritePackedUInt32((uint)value.cardID);
            writer.Write((int)(byte)value.unitType);
            writer.WritePackedUInt32((uint)value.laneID);
            _WriteDeployCardSortOrder_None(writer, value.newCardSortOrder);
            writer.Write(value.pos2D);
        }
        /// <summary>
        /// The field order id, unitType, unitLevel must match _ReadCardData_None, and unitType is
        /// written through a byte cast as in the other messages.
        /// </summary>
        public static void _WriteCardData_None(NetworkWriter writer, CardData value)
        {
            writer.WritePackedUInt32((uint)value.id);
            writer.Write((int)(byte)value.unitType);
            writer.WritePackedUInt32((uint)value.unitLevel);
        }

        /// <summary>
        /// Writes a ushort count followed by each card in the CardData format.
        /// _ReadArrayCardData_None reads it back.
        /// </summary>
        public static void _WriteArrayCardData_None(NetworkWriter writer, CardData[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
                return;
            }
            ushort num = (ushort)value.Length;
            writer.Write(num);
            for (ushort i = 0; i < value.Length; i += 1)
                _WriteCardData_None(writer, value[i]);
        }

        /// <summary>
        /// The ship name string comes first, then its own counted card array. Each ship therefore
        /// nests a separate count.
        /// </summary>
        public static void _WriteShipData_None(NetworkWriter writer, ShipData value)
        {
            writer.Write(value.shipName);
            _WriteArrayCardData_None(writer, value.cardDatas);
        }

        /// <summary>
        /// Writes a ushort count and then each ship in turn. Since every ship carries its own card
        /// count, the bytes per ship vary.
        /// </summary>
        public static void _WriteArrayShipData_None(NetworkWriter writer, ShipData[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
                return;
            }
            ushort num = (ushort)value.Length;
            writer.Write(num);
            for (ushort i = 0; i < value.Length; i += 1)
                _WriteShipData_None(writer, value[i]);
        }
        /// <summary>
        /// Writes the whole player record: two strings, then ships, each holding cards. That gives
        /// a three-level nesting of counts that _ReadPlayerData_None unwinds in the same order.
        /// </summary>
        public static void _WritePlayerData_None(NetworkWriter writer, PlayerData value)
        {
            writer.Write(value.uuid);
            writer.Write(value.playerName);
            _WriteArrayShipData_None(writer, value.shipDatas);
        }
        /// <summary>
        /// Reads the three CardData fields in the order _WriteCardData_None writes them.
        /// </summary>
        public static CardData _ReadCardData_None(NetworkReader reader)
        {
            return new CardData()
            {
                id = (int)reader.ReadPackedUInt32(),
                unitType = (UnitType)(byte)reader.ReadInt32(),
                unitLevel = (int)reader.ReadPackedUInt32()
            };
        }

        /// <summary>
        /// Reads the card count, then each card. A count of 0 gives an empty array.
        /// </summary>
        public static CardData[] _ReadArrayCardData_None(NetworkReader reader)
        {
            var length = reader.ReadUInt16();
            if (length == 0)
                return new CardData[0];

            var value = new CardData[length];
            for (var i = 0; i < length; ++i)
                value[i] = _ReadCardData_None(reader);
            return value;
        }

        /// <summary>
        /// Reads the name before the card array, matching _WriteShipData_None.
        /// </summary>
        public static ShipData _ReadShipData_None(NetworkReader reader)
        {
            return new ShipData()
            {
                shipName = reader.ReadString(),
                cardDatas = _ReadArrayCardData_None(reader)
            };
        }

        /// <summary>
        /// Reads the ship count, then each ship together with its own nested card array.
        /// </summary>
        public static ShipData[] _ReadArrayShipData_None(NetworkReader reader)
        {
            var length = reader.ReadUInt16();
            if (length == 0)
                return new ShipData[0];

            var value = new ShipData[length];
            for (var i = 0; i < length; ++i)
                value[i] = _ReadShipData_None(reader);
            return value;
        }
        /// <summary>
        /// Reads uuid, then playerName, then the ships, the reverse path of _WritePlayerData_None.
        /// A null ship or card array written earlier comes back empty here.
        /// </summary>
        public static PlayerData _ReadPlayerData_None(NetworkReader reader)
        {
            return new PlayerData()
            {
                uuid = reader.ReadString(),
                playerName = reader.ReadString(),
                shipDatas = _ReadArrayShipData_None(reader)
            };
        }
    }
}
