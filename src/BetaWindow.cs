/*
 * A window whose rate button opens the serialized store rating URL, then hides the window.
 */
using System;
using UnityEngine;

public class BetaWindow : Window
{
    [SerializeField] private string _storeRatingURL;
    
    protected override Type GetWindowType()
    {
        return typeof(BetaWindow);
    }

    public void OnRateClick()
    {
        Application.OpenURL(_storeRatingURL);
        Hide();
    }
}
