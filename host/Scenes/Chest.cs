using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace SiegeCastles.Host
{
    /// <summary>
    /// The Kingdom's chest view (Chest with its TreasureSelection, three RewardSlots, the chest to open and the
    /// Accept/Reroll buttons), and on the kingdom canvas the chest button's pulse, the chest-points bar and the
    /// RedeemCodeButton.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>Builds the chest view's parts into chest, and the kingdom parts beside the chest button.</summary>
        private static void BuildChestsAndCoupons(Chest chest, Transform chestButton)
        {
            Transform view = chest.transform;
            GameObject chestToOpen = GameHost.MakeButton("OpenChest", view, chest.OpenChest).gameObject;
            GameHost.Set(chest, "_chestButton", chestToOpen);
            GameHost.Set(chest, "_chestAnimator", GameHost.Make("ChestAnimator", view, ui: true).AddComponent<Animator>());
            GameHost.Set(chest, "_rewardSlotsAnimator", GameHost.Make("RewardSlotsAnimator", view, ui: true).AddComponent<Animator>());
            GameHost.Set(chest, "_chestPointsBarText", Text("ChestPointsBarText", view));
            GameHost.Set(chest, "_infoText", Text("InfoText", view));
            GameHost.Set(chest, "_graphicRaycaster", view.gameObject.AddComponent<GraphicRaycaster>());

            // The tier selection: its glow's parent is what SetGlowActive switches.
            GameObject selectionObject = GameHost.Make("TreasureSelection", view, ui: true);
            TreasureSelection selection = selectionObject.AddComponent<TreasureSelection>();
            GameHost.Set(selection, "_chest", chest);
            GameHost.Set(selection, "_label", Text("Label", selectionObject.transform));
            GameHost.Set(selection, "_costs", Text("Costs", selectionObject.transform));
            GameHost.Set(selection, "_glow", GameHost.Make("Glow", GameHost.Make("GlowRoot", selectionObject.transform).transform).AddComponent<SpriteRenderer>());
            GameHost.MakeButton("Prev", selectionObject.transform, selection.Prev);
            GameHost.MakeButton("Next", selectionObject.transform, selection.Next);
            GameHost.Fill(selection);
            GameHost.Set(chest, "_treasureSelection", selection);

            GameObject buttonsPanel = GameHost.Make("ButtonsPanel", view, ui: true);
            chest._buttonsPanel = buttonsPanel;
            chest.AcceptRewardsButton = GameHost.MakeButton("AcceptRewards", buttonsPanel.transform, chest.AcceptRewards);
            chest.RerollRewardsButton = GameHost.MakeButton("RerollRewards", buttonsPanel.transform, chest.RerollRewards);
            GameHost.Set(chest, "_rerollButtonText", Text("Text", chest.RerollRewardsButton.transform));

            // Three reward slots: the slot itself (a free pick), and for a locked slot its ad and gem buttons. They are awake
            // before the chest view first opens (Chest.OnEnable unlocks them), as in the scene: each wakes beside the view with the
            // scene and moves into it on the first frame.
            chest.RewardSlots = new List<RewardSlot>();
            for (int i = 0; i < 3; i++)
            {
                Button slotButton = GameHost.MakeButton("SlotClick" + i, view.parent, () => { });
                slotButton.gameObject.SetActive(false);
                RewardSlot slot = slotButton.gameObject.AddComponent<RewardSlot>();
                slotButton.onClick.AddListener(() => chest.SlotClick(slot));
                slot.SlotIndex = i;
                slot._rewardNameText = Text("RewardName", slotButton.transform).gameObject;
                GameHost.Set(slot, "_lockImage", GameHost.Make("Lock", slotButton.transform, ui: true).AddComponent<Image>());

                Button gems = GameHost.MakeButton("HardCurrencySpendingComponent" + i, slotButton.transform, () => { });
                gems.gameObject.SetActive(false);
                HardCurrencySpendingComponent spending = gems.gameObject.AddComponent<HardCurrencySpendingComponent>();
                GameHost.Set(spending, "_purchaseButton", gems);
                GameHost.Set(spending, "_buttonText", Text("Cost", gems.transform));
                GameHost.Set(slot, "_hardCurrencySpendingComponent", spending);
                slot.HCButton = gems.gameObject;

                Button ad = GameHost.MakeButton("PlayAdOnChestRewardSlot" + i, slotButton.transform, () => { });
                ad.gameObject.SetActive(false);
                PlayAdOnChestRewardSlot playAd = ad.gameObject.AddComponent<PlayAdOnChestRewardSlot>();
                ad.onClick.AddListener(playAd.OnButtonClicked);
                GameHost.Set(playAd, "RewardSlot", slot);
                GameHost.Set(playAd, "_rewardedAdSource", RewardedAdSource.ChestRewardSlot);
                slot.AdButton = ad.gameObject;

                slotButton.gameObject.SetActive(true);
                Engine.Post(() => slotButton.transform.SetParent(view, false));
                chest.RewardSlots.Add(slot);
            }

            // The kingdom's chest button pulses while a chest can be opened; the bar beside it shows the chest points.
            // Both wake once their references are set, as in the scene.
            GameObject icon = GameHost.Make("ChestIcon", chestButton, ui: true);
            icon.SetActive(false);
            GameHost.Set(icon.AddComponent<ChestButton>(), "rectTransform", (RectTransform)icon.transform);
            icon.SetActive(true);
            GameObject barObject = GameHost.Make("ChestPointsBar", chestButton.parent, ui: true);
            barObject.SetActive(false);
            ChestPointsBarControl bar = barObject.AddComponent<ChestPointsBarControl>();
            GameHost.Set(bar, "_fillBar", GameHost.Make("Fill", bar.transform, ui: true).AddComponent<Image>());
            GameHost.Set(bar, "_chestPointsText", Text("Text", bar.transform));
            GameHost.Fill(bar);
            barObject.SetActive(true);

            GameHost.MakeButton("RedeemCodeButton", chestButton.parent, () => { }).gameObject.AddComponent<RedeemCodeButton>();
        }
    }
}
