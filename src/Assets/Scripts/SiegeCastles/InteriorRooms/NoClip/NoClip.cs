/*
 * Makes its room a phantom. Initialize reads the tier's alpha colour and passes it to the room's
 * SetPhantom, and Update reapplies it from CastleRoom whenever the serialized room reference is
 * empty.
 */
using UnityEngine;

namespace SiegeCastles
{
	public class NoClip : InteriorBase
	{
		private Color _phantomRoomAlpha;
		private NoClipItemData _noClipItemData;

		[SerializeField] 
		private CastleRoom _castleRoom;

		public override void Initialize(CastleRoom room)
		{
			base.Initialize(room);

			_noClipItemData = (NoClipItemData)ItemDataStore.Reference.InteriorData(RoomInterior.NoClip, Tier);
			_phantomRoomAlpha = _noClipItemData.SetRoomAlpha;

			_castleRoom = CastleRoom;
			_castleRoom.SetPhantom(_phantomRoomAlpha);

			CheckEffects();
		}

		public override void CheckEffects()
		{
		}

		private void Update()
		{
			if (_castleRoom == null)
			{
				_castleRoom = CastleRoom;
				_castleRoom.SetPhantom(_phantomRoomAlpha);
			}
		}
	}
}
