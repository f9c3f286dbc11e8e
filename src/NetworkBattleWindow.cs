/*
 * Shows the two player names during an online battle and turns a bad-connection panel on or off on
 * request.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NetworkBattleWindow : Window
{
    [SerializeField]
    private TextMeshProUGUI _playerName;

    [SerializeField]
    private TextMeshProUGUI _enemyName;

    [SerializeField]
    private GameObject _badInternetPanel;

    protected override Type GetWindowType()
    {
        return typeof(NetworkBattleWindow);
    }

    public void SetUp(string playerName, string enemyName)
    {
        _playerName.text = playerName;
        _enemyName.text = enemyName;
    }

    public void ShowBadInternetConnection(bool show)
    {
        _badInternetPanel.SetActive(show);
    }
}
