/*
 * Ends a local two-player match. Showing it also shows a SaveRecordWindow inside its container.
 * SetUp rotates the message root 180 degrees when the host did not win. Exit and restart both hide
 * this window and the save window before acting.
 */
using LineWars.UI;
using LineWars.View;
using System;
using UnityEngine;

public class LocalPVPGameOverWindow : Window
{
    [SerializeField]
    private RectTransform _saveRecordContainer;
    [SerializeField]
    private RectTransform _mesagesRootTransform;

    protected override Type GetWindowType()
    {
        return typeof(LocalPVPGameOverWindow);
    }

    protected override void OnShow()
    {
        Show<SaveRecordWindow>(_saveRecordContainer);
    }

    public void SetUp(bool hostWon)
    {
        _mesagesRootTransform.localEulerAngles = new Vector3(0, 0, hostWon ? 0 : 180);
    }

    public void OnExitToMainMenuPressed()
    {
        Hide();
        Hide<SaveRecordWindow>();
        Game.ShowCastle();
    }

    public void OnRestartPressed()
    {
        Hide();
        Hide<SaveRecordWindow>();
        Game.Current.Restart();
    }


}
