// The start's prefabs: blank placeholders registered under the Resources paths the game data
// names (the pools' prefabs and PrefabConfig's "HealthBar View"), with the parts their code looks
// up by itself (such as the card's SpellTrigger).
using LineWars.View;
using SwiftSpriteAnimator;
using UnityEngine;

namespace LineWars.Host
{
    public static class Prefabs
    {
        public static void Register()
        {
            var unit = Build.Prefab<UnitView>("Unit");
            unit.gameObject.AddComponent<FlippableRoot>();
            Build.Add<SpriteAnimator>("Body", unit.gameObject.transform).gameObject.transform.SetSiblingIndex(0);

            var card = Build.Prefab<CardView>("Card").gameObject.transform;
            Build.Add<Canvas>("Canvas", card);
            card.Find("spellRect").gameObject.AddComponent<SpellTrigger>();
            Build.Prefab<ProjectileView>("Projectile").gameObject.AddComponent<FlippableRoot>();
            Build.Prefab<DropSpellView>("Spell");
            Build.Prefab<AuraView>("Aura");
            Build.Prefab<ManaStar>("ManaStar");
            Build.Prefab<HealthBarView>("HealthBar View");

            // The deck builder's card: a stack of back cards, each with a frame and a spell mark.
            var collectionCard = Build.Prefab<UI.CardCollectionView>("CollectionCard").gameObject.transform;
            var back = collectionCard.Find("cardBackPrefab") ?? Build.Prefabs.Find("cardBackPrefab");
            back.SetParent(collectionCard, false);
            Build.Go("Frame", back);
            Build.Go("Spell", back);
        }
    }
}
