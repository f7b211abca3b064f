/*
 * Shows the stat changes an upgrade would bring. Whenever the panel is enabled or a weapon is
 * picked in WorkshopUpgrade or WorkshopConsume, SetResults fills each WorkshopResult row under the
 * layout group. Each row gets the upgrade weapon's current stat, the stat one level higher if the
 * consumed weapon's type boosts it, and their difference. The confirm button is interactable only
 * when both weapons are chosen, and ShowPopup hands the upgrade weapon to WorkshopResultPopup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SiegeCastles
{
    public class WorkshopResults : MonoBehaviour
    {
        [SerializeField] private LayoutGroup _group = null;
        [SerializeField] private Button _button = null;
        [SerializeField] private WorkshopResultPopup _popup = null;

        private List<WorkshopResult> _results = null;

        /// <summary>
        /// Collected from _group's children on first access and then cached, so rows added later
        /// are not picked up.
        /// </summary>
        public List<WorkshopResult> Results
        {
            get
            {
                if (_results == null)
                {
                    _results = new List<WorkshopResult>(_group.GetComponentsInChildren<WorkshopResult>());
                }

                return _results;
            }
        }

        /// <summary>
        /// Refreshes before subscribing. OnDisable removes the same handlers so the static events
        /// stop calling this panel while it is disabled.
        /// </summary>
        private void OnEnable()
        {
            SetResults();
            WorkshopUpgrade.Selected += SetResults;
            WorkshopConsume.Selected += SetResults;
        }

        private void OnDisable()
        {
            WorkshopUpgrade.Selected -=  SetResults;
            WorkshopConsume.Selected -= SetResults;
        }

        /// <summary>
        /// Matches the events' signature. The argument is ignored because the state is read from
        /// the static selections.
        /// </summary>
        public void SetResults(WorkshopItem workshopItem)
        {
            SetResults();
        }


        public void SetResults()
        {
            // Starts from the empty state, with the button off and the rows hidden, so nothing
            // shows until an upgrade weapon is selected.
            _button.interactable = false;
            _group.gameObject.SetActive(false);

            if (WorkshopUpgrade.SelectedItem != null)
            {
                if (WorkshopConsume.SelectedItem != null)
                {
                    _button.interactable = true;
                }

                _group.gameObject.SetActive(true);

                WeaponItemData itemData = WorkshopUpgrade.SelectedItem.ItemData.GetWeaponItemData();

                foreach (WorkshopResult result in Results)
                {
                    float current = 0;
                    float addition = 0;
                    float total = 0;

                    int level;

                    // Each row type maps to one archetype and one base stat, and gets the next
                    // level only from a consumed weapon of its paired type: Speed and Mass with
                    // Catapult, Damage with Cannon, Cooldown with Ballista, and HP with
                    // Trebutchet.
                    switch (result.Type)
                    {
                        case ResultType.Speed:
                            level = WorkshopUpgrade.SelectedItem.ItemData.GetUpgrade(ArcheType.Beast);

                            // current and total start equal, so without a matching consumed weapon
                            // the addition is zero.
                            total = current = UpgradeFormulas.GetResult(ArcheType.Beast, itemData.ProjectileStartSpeed, level);

                            if (WorkshopConsume.SelectedItem != null && WorkshopConsume.SelectedItem.ItemData.WeaponType == TowerTopArmStatus.Catapult)
                            {
                                // For example, at Beast level 2 with a Catapult consumed, current
                                // is the stat at level 2 and total is the stat at level 3.
                                total = UpgradeFormulas.GetResult(ArcheType.Beast, itemData.ProjectileStartSpeed, level + 1);
                            }

                            break;
                        case ResultType.Mass:
                            level = WorkshopUpgrade.SelectedItem.ItemData.GetUpgrade(ArcheType.Beast);

                            total = current = UpgradeFormulas.GetResult(ArcheType.Beast, itemData.AmmoMass, level);

                            if (WorkshopConsume.SelectedItem != null && WorkshopConsume.SelectedItem.ItemData.WeaponType == TowerTopArmStatus.Catapult)
                            {
                                total = UpgradeFormulas.GetResult(ArcheType.Beast, itemData.AmmoMass, level + 1);
                            }

                            break;
                        case ResultType.Damage:
                            level = WorkshopUpgrade.SelectedItem.ItemData.GetUpgrade(ArcheType.Talon);

                            total = current = UpgradeFormulas.GetResult(ArcheType.Talon, itemData.AmmoImpactDamageMultiplier, level);

                            if (WorkshopConsume.SelectedItem != null && WorkshopConsume.SelectedItem.ItemData.WeaponType == TowerTopArmStatus.Cannon)
                            {
                                total = UpgradeFormulas.GetResult(ArcheType.Talon, itemData.AmmoImpactDamageMultiplier, level + 1);
                            }

                            break;
                        case ResultType.Cooldown:
                            level = WorkshopUpgrade.SelectedItem.ItemData.GetUpgrade(ArcheType.Fervor);

                            total = current = UpgradeFormulas.GetResult(ArcheType.Fervor, itemData.CoolDownTime, level);

                            if (WorkshopConsume.SelectedItem != null && WorkshopConsume.SelectedItem.ItemData.WeaponType == TowerTopArmStatus.Ballista)
                            {
                                total = UpgradeFormulas.GetResult(ArcheType.Fervor, itemData.CoolDownTime, level + 1);
                            }

                            break;
                        case ResultType.HP:
                            level = WorkshopUpgrade.SelectedItem.ItemData.GetUpgrade(ArcheType.Impervius);

                            total = current = UpgradeFormulas.GetResult(ArcheType.Impervius, itemData.HP, level);

                            if (WorkshopConsume.SelectedItem != null && WorkshopConsume.SelectedItem.ItemData.WeaponType == TowerTopArmStatus.Trebutchet)
                            {
                                total = UpgradeFormulas.GetResult(ArcheType.Impervius, itemData.HP, level + 1);
                            }

                            break;
                    }

                    // Row types outside the switch keep 0 for all three values.
                    addition = total - current;

                    result.SetResult(current, addition, total);
                }
            }
        }

        /// <summary>
        /// The popup builds its preview and price from this selection and from WorkshopConsume's
        /// selection.
        /// </summary>
        public void ShowPopup()
        {
            _popup.SetItem(WorkshopUpgrade.SelectedItem);
            _popup.gameObject.SetActive(true);
        }
    }
}
