/*
 * Speeds the current game's simulation to 20 while the pointer is held down on this object and
 * sets it back to 1 on release.
 */
using LineWars.View;
using UnityEngine;
using UnityEngine.EventSystems;

public class FastForwardButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        Game.Current.SimulationSpeed = 20;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Game.Current.SimulationSpeed = 1;
    }
}
