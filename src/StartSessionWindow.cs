using System;
using LineWars.Model;
using LineWars.Network;
using LineWars.UI;
using LineWars.Utils;
using LineWars.View;
using TMPro;
using UI;
using UnityEngine;

/// <summary>
/// The castle menu shown at start and after each game: campaign, local and online two-player
/// games, records, deck builder and settings.
/// </summary>
public class StartSessionWindow : Window
{
    [SerializeField] private TextMeshProUGUI _playerNameText;
    [SerializeField] private int _localLinesAmount = 3;

    protected override Type GetWindowType()
    {
        return typeof(StartSessionWindow);
    }

    protected override void OnShow()
    {
        UpdatePlayerName();
    }

    public void UpdatePlayerName()
    {
        _playerNameText.text = LocalPlayerPrefs.Data.PlayerName;
    }

    public void OnCampaignPressed()
    {
        Hide();
        Show<CampaignMapWindow>();
    }

    public void OnLocalGamePressed()
    {
        Hide();
        Game.StartNew(new LocalPvpGame(_localLinesAmount));
    }

    public void OnOnlineGamePressed()
    {
        NetworkListener.Instance.Connect(new NetworkGameSettings());
    }

    public void OnRecordsPressed()
    {
        Show<RecordManager>();
    }

    /// <summary>
    /// The collection is every unit less the cards already in the saved deck.
    /// </summary>
    public void OnDeckPressed()
    {
        var prefs = LocalPlayerPrefs.Data;
        var collection = new Deck(UnitsConfig.Instance.GetAllUnitsDeck()).Subtract(prefs.PlayerDeck);
        Show<DeckBuilderWindow>().SetUp(prefs.MaxDeckSize, false, null, DeckBuilderWindow.SaveDeckToPrefsHandler,
            new Deck(prefs.PlayerDeck), collection, prefs.FoodCapacity);
    }

    public void OnSettingsPressed()
    {
        Show<SettingsWindow>();
    }
}
