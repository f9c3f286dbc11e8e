/*
 * Marks a spawn camp on a battle line: it binds to a Line, shows a queue counter and an optional
 * unit-archetype suggestion, and plays a summon animation. SetUp shows the camp and clears its
 * counter, and Occupy hides the whole object.
 */
using SwiftSpriteAnimator;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

using LineWars.Model;

namespace LineWars.View
{
    public class CampView : MonoBehaviour
    {
        [SerializeField] private SpriteAnimator _summonAnimation;
        [SerializeField] private GameObject _suggestionRoot;
        [SerializeField] private TextMeshProUGUI _amountText;
        [SerializeField] private Image _unitSuggestionIcon;
        [FormerlySerializedAs("spawnPoint")]
        public Transform SpawnPoint;

        public Line Line { get; private set; }

        public void SetUp(Line line)
        {
            Line = line;
            gameObject.SetActive(true);
            // A new camp starts with an empty counter.
            SetQueueAmount(0);
        }

        public void Occupy()
        {
            gameObject.SetActive(false);
        }

        public void ShowSuggestionIcon (UnitContainer unit)
        {
            _suggestionRoot.SetActive(true);
            // The suggestion shows the unit's archetype icon, not its own portrait.
            _unitSuggestionIcon.sprite = UnitsConfig.GetArchetypeIcon(unit.Archetype);
        }

        public void PlaySummonAnimation()
        {
            _summonAnimation.Play();
        }

        public void HideSuggestion()
        {
            _suggestionRoot.SetActive(false);
        }

        public void SetQueueAmount(int amount)
        {
            // Zero or negative amounts clear the text instead of showing a number.
            _amountText.text = amount > 0 ? amount.ToString() : string.Empty;
        }
    }
}
