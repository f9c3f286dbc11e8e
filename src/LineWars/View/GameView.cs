/*
 * Base for scene views switched by Show and Hide, which set IsShown and the GameObject's active
 * state before calling their virtual hook, so overrides run with the object already shown or
 * hidden.
 */
using UnityEngine;

namespace LineWars.View
{
	public class GameView : MonoBehaviour
	{
		public bool IsShown { get; private set; }

		public void Init()
		{
			OnInit();
		}

		public void Hide()
		{
			IsShown = false;
			gameObject.SetActive(false);
			OnHide();
		}

		public void ResetState()
		{
			OnResetState();
		}

		public void Show()
		{
			IsShown = true;
			gameObject.SetActive(true);
			OnShow();
		}

		protected virtual void OnResetState()
		{
		}

		protected virtual void OnInit()
		{
		}

		protected virtual void OnShow()
		{
		}

		protected virtual void OnHide()
		{
		}
	}
}
