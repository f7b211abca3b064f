/*
 * Keeps a serialized list of modifiers keyed by effect type, plus a lazily built dictionary that
 * all reads and arithmetic use. Modifiers from another instance are folded in per type by adding
 * or subtracting. Static helpers turn the summed local and global modifiers into a scaled value.
 * The list is never changed; only the dictionary changes, and ResetEffects rebuilds it from the
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    [Serializable]
    public class Effects
    {
        [Serializable]
        public struct Effect
        {
            /// <summary>
            /// A fraction added to 1 by the helpers, so 0.25 means +25% in the positive formula.
            /// </summary>
            [Header("Multiplier --- 1 = 100%")]
            public float Modifier;

            public EffectType Type;
            public LocalizationKey NameLocalizationKey;
        }

        [SerializeField]
        private List<Effect>
            _effectList = new List<Effect>();

        /// <summary>
        /// Null until first read through EffectLookup, then built from _effectList.
        /// </summary>
        private Dictionary<EffectType, Effect> _effectLookup;

        private Dictionary<EffectType, Effect> EffectLookup
        {
            get
            {
                if (_effectLookup == null)
                {
                    _effectLookup = new Dictionary<EffectType, Effect>();
                    for (int i = 0; i < _effectList.Count; i++)
                    {
                        Effect effect = _effectList[i];
                        // Duplicate types in the list overwrite one another, so the last entry of
                        // a type wins.
                        _effectLookup[effect.Type] = effect;
                    }
                }

                return _effectLookup;
            }
        }

        public void NullifyEffects()
        {
            // Empties only the dictionary, building it first if needed; the list stays, so
            // ResetEffects can restore the authored values.
            EffectLookup.Clear();
        }

        public void ResetEffects()
        {
            // Replaces the dictionary outright, which discards any values folded in by AddEffects
            // or RemoveEffects.
            _effectLookup = new Dictionary<EffectType, Effect>();
            for (int i = 0; i < _effectList.Count; i++)
            {
                Effect effect = _effectList[i];
                _effectLookup[effect.Type] = effect;
            }
        }

        private static void CombineEffectValues(Dictionary<EffectType, Effect> effectLookup, Effect modifyingEffect,
            bool addOrSubtract)
        {
            if (effectLookup.TryGetValue(modifyingEffect.Type, out Effect currentEffect))
            {
                // The rebuilt entry copies only Type and Modifier, so NameLocalizationKey falls
                // back to its default.
                Effect effect = new Effect
                {
                    Type = currentEffect.Type,
                    Modifier =
                        addOrSubtract
                            ? currentEffect.Modifier + modifyingEffect.Modifier
                            : currentEffect.Modifier - modifyingEffect.Modifier
                };

                // With a current modifier of 0.2 and an incoming 0.1, adding stores 0.3 and
                // subtracting stores 0.1.
                effectLookup[currentEffect.Type] = effect;
                return;
            }

            // A type not yet present starts from 0, so removing an absent 0.1 stores -0.1.
            effectLookup[modifyingEffect.Type] = new Effect
            {
                Type = modifyingEffect.Type,
                Modifier = addOrSubtract ? modifyingEffect.Modifier : -modifyingEffect.Modifier
            };
        }

        public void AddEffects(Effects otherEffects)
        {
            // Reads the other instance's dictionary, building it from that instance's list if it
            // was never accessed.
            foreach (KeyValuePair<EffectType, Effect> effectKvp in otherEffects.EffectLookup)
            {
                CombineEffectValues(this.EffectLookup, effectKvp.Value, true);
            }
        }

        public void RemoveEffects(Effects otherEffects)
        {
            foreach (KeyValuePair<EffectType, Effect> effectKvp in otherEffects.EffectLookup)
            {
                CombineEffectValues(this.EffectLookup, effectKvp.Value, false);
            }
        }

        private static Effect EmptyEffect(EffectType effectType)
        {
            return new Effect
            {
                Type = effectType, Modifier = 0
            };
        }

        public Effect GetEffect(EffectType effectType)
        {
            // Missing types give a zero modifier, which leaves the calculated values unchanged.
            if (!EffectLookup.TryGetValue(effectType, out Effect effect))
            {
                effect = EmptyEffect(effectType);
            }

            return effect;
        }

        private static Effect GetEffectOrDefault(Effects effects, EffectType effectType)
        {
            // A null Effects yields a default Effect, whose Modifier is 0.
            return effects?.GetEffect(effectType) ?? default;
        }

        public static float CalculatePositiveModifierResult(Effects localEffects, Effects globalEffects,
            EffectType effectType, float initialValue)
        {
            // With an initial value of 100, a local modifier of 0.2 and a global modifier of 0.1,
            // the result is 100 × 1.3 = 130.
            return initialValue *
                   (1 + GetEffectOrDefault(localEffects, effectType).Modifier +
                    GetEffectOrDefault(globalEffects, effectType).Modifier);
        }

        public static float CalculateNegativeModifierResult(Effects localEffects, Effects globalEffects,
            EffectType effectType, float initialValue)
        {
            // With the same numbers the result is 100 × 0.7 = 70. Modifiers that sum above 1 make
            // the result negative.
            return initialValue *
                   (1 - GetEffectOrDefault(localEffects, effectType).Modifier -
                    GetEffectOrDefault(globalEffects, effectType).Modifier);
        }

        public static Effects Empty()
        {
            // Has an empty list, so every lookup gives a zero modifier.
            return new Effects();
        }
    }
}
