/*
 * Network form of an InputNode. The constructor packs a node into fixed-width fields, and
 * GetInputNode unpacks them and attaches a battle side, which is not part of the packet. Serialize
 * and Deserialize move the fields as 12 bytes through Photon's Protocol helpers, and the equality
 * members compare all five fields.
 */
using ExitGames.Client.Photon;
using LineWars.Model;

namespace LineWars.Network
{
	[System.Serializable]
	public struct InputPacket
	{
		public short Type;
		public short Frame;
		public short LineIndex;
		public int Id;
		public short IsVisualOnly;
		/// <summary>
		/// 12 bytes: Type, Frame, LineIndex and IsVisualOnly as 2-byte shorts, plus Id as a 4-byte
		/// int (2+2+2+4+2).
		/// </summary>
		private const short Size = 4 * 3;

		public InputPacket(InputNode inputNode)
		{
			Type = (short) inputNode.Type;
			Frame = inputNode.Frame;
			Id = inputNode.Id;
			LineIndex = inputNode.LineIndex;
			// The bool travels as a short, 1 for true and 0 for false.
			IsVisualOnly = (short) (inputNode.IsVisualOnly ? 1 : 0);
		}

		/// <summary>
		/// The receiver supplies Side, and IsVisualOnly reads as true only for exactly 1.
		/// </summary>
		public InputNode GetInputNode(BattleSide side)
		{
			return new InputNode
			{
				Id = Id,
				Frame = Frame,
				LineIndex = LineIndex,
				IsVisualOnly = IsVisualOnly == 1,
				Type = (InputType) Type,
				Side = side
			};
		}

		public static bool operator ==(InputPacket a, InputPacket b)
		{
			return a.Type == b.Type && a.Frame == b.Frame && a.LineIndex == b.LineIndex && a.Id == b.Id &&
			       a.IsVisualOnly == b.IsVisualOnly;
		}

		public static bool operator !=(InputPacket a, InputPacket b)
		{
			return a.Type != b.Type || a.Frame != b.Frame || a.LineIndex != b.LineIndex || a.Id != b.Id ||
				a.IsVisualOnly != b.IsVisualOnly;
		}

		/// <summary>
		/// One static buffer is shared by Serialize and Deserialize, and each call locks it so two
		/// calls cannot write into it at the same time.
		/// </summary>
		private static readonly byte[] Mem = new byte[Size];

		public static short Serialize(StreamBuffer outStream, object customobject)
		{
			var packet = (InputPacket) customobject;

			lock (Mem)
			{
				byte[] bytes = Mem;
				int index = 0;
				// The bytes carry no field tags, so this order must match the reads in Deserialize
				// exactly.
				Protocol.Serialize(packet.Type, bytes, ref index);
				Protocol.Serialize(packet.Frame, bytes, ref index);
				Protocol.Serialize(packet.LineIndex, bytes, ref index);
				Protocol.Serialize(packet.Id, bytes, ref index);
				Protocol.Serialize(packet.IsVisualOnly, bytes, ref index);
				outStream.Write(bytes, 0, Size);
			}

			return Size;
		}

		public static object Deserialize(StreamBuffer inStream, short length)
		{
			var packet = new InputPacket();

			lock (Mem)
			{
				// Reads exactly Size bytes, whatever length is passed in.
				inStream.Read(Mem, 0, Size);
				int index = 0;
				Protocol.Deserialize(out packet.Type, Mem, ref index);
				Protocol.Deserialize(out packet.Frame, Mem, ref index);
				Protocol.Deserialize(out packet.LineIndex, Mem, ref index);
				Protocol.Deserialize(out packet.Id, Mem, ref index);
				Protocol.Deserialize(out packet.IsVisualOnly, Mem, ref index);
			}

			return packet;
		}

		public override bool Equals(object o)
		{
			return o is InputPacket other && Equals(other);
		}
		
		public override int GetHashCode()
		{
			int hashCode = Type.GetHashCode();
			// Each step multiplies and then xors, because * binds tighter than ^; for Type 1 and
			// Frame 2 the first step gives 1*397 ^ 2 = 399.
			hashCode = hashCode * 397 ^ Frame.GetHashCode();
			hashCode = hashCode * 397 ^ LineIndex.GetHashCode();
			hashCode = hashCode * 397 ^ Id;
			hashCode = hashCode * 397 ^ IsVisualOnly;
			return hashCode;
		}
		
		public bool Equals(InputPacket other) {
			return
				Type == other.Type && 
				Frame == other.Frame &&
				Id == other.Id &&
				LineIndex == other.LineIndex && 
				IsVisualOnly == other.IsVisualOnly;
		}
	}
}
