/*
 * Shows an element arrow over an interior room that bobs up and down outside battle. Initialize
 * must run before ShowInterior, because ShowInterior reads the ItemData that Initialize loads. The
 * arrow animates only when the room directly above is an armed tower top; otherwise it is rewound
 * and drawn as faint white.
 */
using DG.Tweening;
using UnityEngine;

namespace SiegeCastles
{
    public class ElementInterior : InteriorBase
    {
        public ElementItemData ItemData { get; private set; }

        [Header("Element Interior")]
        [SerializeField]
        protected SpriteRenderer _elementEffectArrow;

        private Sequence _elementArrowAnimation;

        protected override void Awake()
        {
            base.Awake();

            // An endless yoyo loop moves the arrow 0.5 units up from its current local position
            // over one second, then back.
            _elementArrowAnimation = DOTween.Sequence();
            _elementArrowAnimation
                .Join(_elementEffectArrow.transform.DOLocalMoveY(0.5f, 1.0f).SetRelative());
            _elementArrowAnimation
                .SetLoops(-1, LoopType.Yoyo);
        }

        public override void ShowInterior(bool showInterior)
        {
            bool inBattle = StateManager.Instance.CurrentState.InBattle();
            bool displayArrow = showInterior && !inBattle;
            _elementEffectArrow.gameObject.SetActive(displayArrow);
            if (!displayArrow)
            {
                return;
            }

            _elementEffectArrow.color = ItemData.InteriorArrowColor;
            // Looks up the room one row up in the same column.
            RoomData upperRoomData = Castle.GetRoomData(CastleRoom.RoomData.Y + 1, CastleRoom.RoomData.X);
            if (upperRoomData == null || upperRoomData.ArmStatus == TowerTopArmStatus.NotArmed)
            {
                _elementArrowAnimation.Rewind(true);
                _elementEffectArrow.color = new Color(1, 1, 1, 0.25f);
                return;
            }


            _elementArrowAnimation.Play();
        }

        public override void CheckEffects()
        {
        }

        public override void Initialize(CastleRoom room)
        {
            base.Initialize(room);
            ItemData = (ElementItemData) ItemDataStore.Reference.InteriorData(InteriorType, Tier);
        }
    }
}
