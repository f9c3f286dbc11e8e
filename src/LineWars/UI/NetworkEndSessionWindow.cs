/*
 * Shows the end of an online match. On show it opens a SaveRecordWindow and moves it into this
 * window's container, and on hide it hides it again. SetUp picks a translated message from the
 * session result and does nothing unless the current game is a NetworkGame. Exiting hides the
 * window, shows the castle and disconnects the network listener.
 */
using LineWars.Model;
using LineWars.Network;
using LineWars.View;
using System;
using TMPro;
using UnityEngine;

namespace LineWars.UI
{
    public class NetworkEndSessionWindow : Window
    {
        [SerializeField]
        private TextMeshProUGUI _messageText;
        [SerializeField]
        private RectTransform _saveRecordWindowContainer;

        protected override Type GetWindowType()
        {
            return typeof(NetworkEndSessionWindow);
        }

        protected override void OnShow()
        {
            var saveWindow = Show<SaveRecordWindow>();
            saveWindow.MoveToContainer(_saveRecordWindowContainer);
        }

        /// <summary>
        /// A battle end compares the player's side with the winner side. A player disconnect
        /// appends the untranslated extra message after the translated text. Any other result
        /// leaves the previous text in place.
        /// </summary>
        public void SetUp(NetworkSessionResult result, string message = "")
        {
            var networkGame = Game.Current as NetworkGame;
            if(networkGame == null)
            {
                return;
            }

            if (result == NetworkSessionResult.BattleEnd)
            {
                if(Game.Current.PlayerSide == Game.Current.WinnerSide)
                {
                    SetMessage("Victory!");
                }
                else
                {
                    SetMessage("Defeat");
                }
            }
            else if (result == NetworkSessionResult.PlayerDisconnect)
            {
                SetMessage("Cannot connect to the server.\n");
                _messageText.text += message;
            }
            else if (result == NetworkSessionResult.OpponentDisconnect)
            {
                SetMessage("Your opponent has left the game.");
            }
            else if(result == NetworkSessionResult.PlayerLeave)
            {
                SetMessage("You left the game.");
            }
        }

        protected override void OnHide()
        {
            Hide<SaveRecordWindow>();
        }

        private void SetMessage(string msg)
        {
            _messageText.text = Localizator.Translate(msg);
        }

        public void OnExitPressed()
        {
            Hide();

            Game.ShowCastle();

            NetworkListener.Instance.Disconnect();
        }

    }
}
