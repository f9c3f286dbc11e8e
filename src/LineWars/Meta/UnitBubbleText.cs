/*
 * Shows a translated speech bubble that follows a unit view every frame and hides itself when that
 * view's unit is killed.
 */
using LineWars.Controller;
using LineWars.Model;
using LineWars.View;
using TMPro;
using UnityEngine;

namespace LineWars.Meta
{
    public class UnitBubbleText : MonoBehaviour
    {
        [SerializeField] private TextMeshPro _text;

        private UnitView _unit;

        public void Show(string msg, UnitView unit)
        {
            _text.text = Localizator.Translate(msg);
            _unit = unit;
            gameObject.SetActive(true);
            // Subscribes once however often Show runs. OnDisable and OnDeath unsubscribe, which
            // keeps the handler count from growing.
            EventManager.OnUnitKilled -= OnDeath;
            EventManager.OnUnitKilled += OnDeath;
        }

        private void OnDeath(Unit unit)
        {
            // Kills of other units are ignored.
            if (_unit.Unit != unit)
            {
                return;
            }
            gameObject.SetActive(false);
            EventManager.OnUnitKilled -= OnDeath;
        }

        private void OnDisable()
        {
            EventManager.OnUnitKilled -= OnDeath;
        }

        private void Update()
        {
            // Unity's object check turns false once the view is destroyed, and the bubble then
            // stops following.
            if (_unit)
            {
                transform.position = _unit.transform.position;
            }
        }
    }
}
