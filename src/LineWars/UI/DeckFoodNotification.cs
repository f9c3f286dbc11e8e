/*
 * Each time it is enabled during an unfinished tutorial session, it sets an icon's visibility. It
 * subtracts the stored player deck's food cost from the session level's food capacity. The icon
 * shows only when some food is left and at least one collection card's unit costs no more than
 * that. Outside a tutorial session the icon keeps its previous state.
 */
using LineWars.Meta;
using LineWars.Model;
using LineWars.View;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LineWars.UI
{

    public class DeckFoodNotification : MonoBehaviour
    {
        [SerializeField]
        private GameObject _icon;

        private void OnEnable()
        {
            if (ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialCompleted == false &&
                TutorialController.Instance != null &&
                TutorialController.Instance.Current != null)
            {
                Deck playerDeck = ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.PlayerDeck;
                Deck collection = TutorialController.Instance.Current.Level.CardCollection;
                int foodCapacity = TutorialController.Instance.Current.Level.FoodCapacity;

                int foodCost = playerDeck.GetFoodCost();

                int foodLeft = foodCapacity - foodCost;

                bool showNotification = false;

                // Example: capacity 10 and deck cost 8 leave 2, so a unit costing 2 shows the icon
                // but one costing 3 does not; a deck costing 10 or more never shows it.
                if (foodLeft > 0)
                {
                    foreach (var card in collection.Slots)
                    {
                        var unit = BaseConfig<UnitsConfig, UnitContainer>.Find(card.UnitId);
                        // Collection cards whose unit is not found in the units config are
                        // skipped.
                        if (unit == null) continue;
                        int cost = unit.FoodCost;

                        if (cost <= foodLeft)
                        {
                            showNotification = true;
                            break;
                        }

                    }
                }

                _icon.SetActive(showNotification);
            }
        }

    }
}
