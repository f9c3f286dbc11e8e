/*
 * Shows a message with yes and no choices: SetUp stores the text and two optional callbacks, and
 * each press runs its own callback if one was given, then hides the window.
 */
using System;
using TMPro;
using UnityEngine;

public class DialogWindow : Window
{
    [SerializeField]
    private TextMeshProUGUI _messageText;

    private Action _yesAction;
    private Action _noAction;

    protected override Type GetWindowType()
    {
        return typeof(DialogWindow);
    }

    /// <summary>
    /// The callbacks stay stored until the next SetUp, so the window keeps the last ones if it is
    /// shown again without SetUp.
    /// </summary>
    public void SetUp(string msg, Action yesAction, Action noAction)
    {
        _messageText.text = msg;
        _yesAction = yesAction;
        _noAction = noAction;
    }

    public void PressYes()
    {
        if (_yesAction != null)
        {
            _yesAction();
        }

        Hide();
    }

    public void PressNo()
    {
        if (_noAction != null)
        {
            _noAction();
        }

        Hide();
    }
}
