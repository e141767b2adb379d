/*
 * Collecting this pickup looks up the localized text for localizeText and passes it to ShowEmote
 * at the current player's transform, or null if there is no player. It then runs the base
 * collection without a multiplier. With no GameManager it returns before the base collection.
 */
using UnityEngine;
using SmartLocalization;

namespace ValroVio {
    [RequireComponent(typeof(Collider))]
    public class AbilityPickup : Collection {
        public string localizeText;

        public override void Collect(bool useMultiplier)
        {
            string ability = SmartLocalization.LanguageManager.Instance.GetTextValue(localizeText);

            if (GameManager.Singleton == null) return;
            GameEnt player = GameManager.Singleton.CurrentPlayer;
            Transform displayTransform = (player != null) ? player.cachedTransform : null;
            ShowEmote(ability, displayTransform, 0f);
            base.Collect(false);
        }


    }
}
