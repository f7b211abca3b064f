/*
 * Clickable toggle on a room that merges it with, or splits it from, the room to its right, and
 * shows the matching sprite.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class MergeButton : MonoBehaviour
    {
        [SerializeField]
        private CastleRoom _castleRoom;

        [SerializeField]
        private SpriteList _spriteList;

        private SpriteRenderer _spriteRenderer;

        /// <summary>
        /// Unity calls this only when the object has a collider. The current join flag chooses
        /// merge or unmerge.
        /// </summary>
        void OnMouseDown()
        {
            if (_castleRoom.RoomData.JoinedToRight)
            {
                _castleRoom.UnMergeRooms();
            }
            else
            {
                _castleRoom.MergeRooms();
            }
        }

        /// <summary>
        /// Caches the renderer on first use and resets scale and position on every call.
        /// </summary>
        public void SetSprite(int index)
        {
            if (_spriteRenderer == null)
            {
                _spriteRenderer = GetComponent<SpriteRenderer>();
            }

            transform.localScale = Vector3.one * 1.75f;
            transform.localPosition = new Vector3(3f, -0.35f, 0f);
            _spriteRenderer.sprite = _spriteList.GetByIndex(index);
        }
    }
}
