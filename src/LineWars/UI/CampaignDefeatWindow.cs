using System;
using UnityEngine;

namespace LineWars.UI
{
    public class CampaignDefeatWindow : Window
    {
        private Action _callback;
        
        public CampaignDefeatWindow SetCallback(Action callback)
        {
            _callback = callback;
            return this;
        }

        protected override Type GetWindowType()
        {
            return typeof(CampaignDefeatWindow);
        }

        /// <summary>
        /// A set callback replaces the default return to the campaign map once; it is cleared
        /// after use.
        /// </summary>
        public void OnContinueClick()
        {
            Hide();
            if (_callback != null)
            {
                _callback();
                _callback = null;
                return;
            }
            
            Show<CampaignMapWindow>();
        }
    }
}
