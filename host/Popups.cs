using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SiegeCastles.Host
{
    /// <summary>
    /// The buttons of the game's popups as their prefabs hold them: each named after the method it calls and wired to
    /// it, so that a host line taps it. A button the popup holds in a field is that button, renamed; the others are
    /// made under the popup. Input fields get the name a host `type` line uses.
    /// </summary>
    public static class Popups
    {
        private static readonly Dictionary<Type, (string field, string name, Action<Component> call)[]> s_buttons =
            new Dictionary<Type, (string, string, Action<Component>)[]>
            {
                [typeof(PaymentConfirmationPopup)] = new (string, string, Action<Component>)[]
                {
                    ("ConfirmButton", "Confirm", popup => ((PaymentConfirmationPopup)popup).Confirm()),
                    (null, "Cancel", popup => ((PaymentConfirmationPopup)popup).Cancel()),
                    (null, "Close", popup => ((PaymentConfirmationPopup)popup).Close()),
                },
                [typeof(ErrorMessagePopup)] = new (string, string, Action<Component>)[] { (null, "ForceClosePopup", popup => ((ErrorMessagePopup)popup).ForceClosePopup()) },
                [typeof(LevelUpPopup)] = new (string, string, Action<Component>)[] { (null, "ClosePopup", popup => ((LevelUpPopup)popup).ClosePopup()) },
                [typeof(GenericRewardsPopup)] = new (string, string, Action<Component>)[] { (null, "LoadReward", popup => ((GenericRewardsPopup)popup).LoadReward()) },
                [typeof(RedeemCodePopup)] = new (string, string, Action<Component>)[] { (null, "CheckCode", popup => ((RedeemCodePopup)popup).CheckCode()) },
                [typeof(BundleOfferPopup)] = new (string, string, Action<Component>)[]
                {
                    (null, "OpenStore", popup => ((BundleOfferPopup)popup).OpenStore()),
                    (null, "Show(false)", popup => ((BundleOfferPopup)popup).Show(false)),
                },
                [typeof(EventPopup)] = new (string, string, Action<Component>)[]
                {
                    (null, "ClosePopup", popup => ((EventPopup)popup).ClosePopup()),
                    (null, "OpenStore", popup => ((EventPopup)popup).OpenStore()),
                },
                [typeof(AFKMatchRewardPopup)] = new (string, string, Action<Component>)[]
                {
                    ("_acceptButton", "Accept", popup => ((AFKMatchRewardPopup)popup).Accept()),
                    ("_doubleButton", "PlayAdOnDoubleAFKReward", popup => ((AFKMatchRewardPopup)popup).PlayAdOnDoubleAfkReward.OnButtonClicked()),
                },
                [typeof(ChallengePopup)] = new (string, string, Action<Component>)[]
                {
                    (null, "LoadBattle", popup => ((ChallengePopup)popup).LoadBattle()),
                    (null, "Close", popup => ((ChallengePopup)popup).Close()),
                },
                [typeof(ExitConfirmationPopup)] = new (string, string, Action<Component>)[] { (null, "ExitPressed", popup => ((ExitConfirmationPopup)popup).ExitPressed()) },
                [typeof(ReviewRequestPopup)] = new (string, string, Action<Component>)[]
                {
                    (null, "RatingPressed", popup => ((ReviewRequestPopup)popup).RatingPressed()),
                    (null, "FeedbackPressed", popup => ((ReviewRequestPopup)popup).FeedbackPressed()),
                },
                [typeof(MergePopup)] = new (string, string, Action<Component>)[]
                {
                    (null, "Merge", popup => ((MergePopup)popup).Merge()),
                    (null, "Close", popup => ((MergePopup)popup).Close()),
                },
                [typeof(WorkshopResultPopup)] = new (string, string, Action<Component>)[] { (null, "Confirm", popup => ((WorkshopResultPopup)popup).Confirm()) },
            };

        private static readonly Dictionary<Type, (string field, string name)> s_inputFields = new Dictionary<Type, (string, string)>
        {
            [typeof(RedeemCodePopup)] = ("_inputField", "RedeemCodeInput"),
            [typeof(ChallengePopup)] = ("_inputField", "ChallengeNameInput"),
        };

        /// <summary>Adds the buttons (and names the input field) of a popup of one of the game's popup types; others are left as they are.</summary>
        public static void AddButtons(Component popup)
        {
            if (s_inputFields.TryGetValue(popup.GetType(), out var input) && GameHost.Get(popup, input.field) is TMP_InputField field && field != null)
            {
                field.name = input.name;
            }
            if (popup is AFKMatchRewardPopup afkRewards)
            {
                Scenes.FillAfkMatchRewardPopup(afkRewards);
            }
            if (!s_buttons.TryGetValue(popup.GetType(), out var buttons))
            {
                return;
            }
            foreach (var (fieldName, name, call) in buttons)
            {
                Button held = fieldName != null ? GameHost.Get(popup, fieldName) as Button : null;
                if (held != null ? held.name == name : popup.transform.Find(name) != null)
                {
                    continue; // filled before
                }
                if (held != null)
                {
                    held.name = name;
                    held.onClick.AddListener(() => call(popup));
                }
                else
                {
                    Button button = GameHost.MakeButton(name, popup.transform, () => call(popup));
                    if (fieldName != null)
                    {
                        GameHost.Set(popup, fieldName, button);
                    }
                }
            }
        }
    }
}
