// The start's scenes: what the boot scene (index 0) and the game scene (index 1) hold.
using System.Linq;
using LineWars.Meta;
using LineWars.Model;
using LineWars.Network;
using LineWars.UI;
using LineWars.Utils;
using LineWars.View;
using SwiftSpriteAnimator;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LineWars.Host
{
    public static class Scenes
    {
        public static void Boot()
        {
            Build.Add<BootManager>("BootManager", null);
        }

        public static void Game()
        {
            Build.Add<Camera>("Main Camera", null).tag = "MainCamera";
            Build.Add<EventSystem>("EventSystem", null);
            Build.Add<SpriteAnimatorManager>("SpriteAnimatorManager", null);
            var console = Build.Add<SwiftConsole>("SwiftConsole", null);
            Build.Button(console.transform, "Close", console, nameof(SwiftConsole.Hide));
            Build.Add<NetworkListener>("NetworkListener", null);
            var canvases = Build.Add<CanvasManager>("CanvasManager", null);

            var pools = Build.Add<PoolManager>("PoolManager", null);
            pools.PoolsToInitialize = Resources.LoadAll<PoolContainerBase>("Pools").ToList();

            var factory = Build.Add<CardViewFactory>("CardViewFactory", null);
            factory.playerInput = Build.Add<PointAndClickInputSystem>("PlayerInput", factory.transform);
            factory.enemyInput = Build.Add<InputSystem>("EnemyInput", factory.transform);
            factory.baseCardViewPool = Resources.Load<CardViewPool>("Pools/CardViewPool");

            Build.Set(Build.Add<ManaStarsSystem>("ManaStarsSystem", null), "_starPool", Resources.Load<ManaStarPool>("Pools/ManaStarPool"));
            Build.Add<EnemyTurnsView>("EnemyTurnsView", null);
            Build.Add<FadeTransition>("FadeTransition", canvases.WindowsCanvas.transform);
            Build.Add<TutorialController>("TutorialController", null);
            var castle = Build.Add<CastleView>("CastleView", null);
            // Each canvas takes taps through its GraphicRaycaster, as a Unity canvas does.
            foreach (var canvas in new[] {canvases.GamePlayCanvas, canvases.WindowsCanvas, castle.gameObject.AddComponent<Canvas>()})
            {
                canvas.gameObject.AddComponent<GraphicRaycaster>();
            }

            var battle = Build.Add<BattleView>("BattleView", null);
            battle.PlayerHand.gameObject.AddComponent<CameraAnchor>();
            battle.EnemyHand.gameObject.AddComponent<CameraAnchor>();
            for (var i = 0; i < 3; i++)
            {
                var line = Build.Add<LineView>("Line" + i, battle.transform);
                line.gameObject.AddComponent<Collider2D>();
                battle.Lines.Add(line);
            }

            var tutorial = Build.Add<TutorialVisualController>("TutorialVisualController", canvases.WindowsCanvas.transform);
            tutorial.gameObject.AddComponent<Animator>();
            foreach (var finger in tutorial.GetComponentsInChildren<Finger>(true))
            {
                finger.gameObject.AddComponent<Animation>().clip = new AnimationClip {name = "Click"};
            }

            foreach (var type in typeof(Window).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Window)) && !t.IsAbstract))
            {
                // The castle menu belongs to the castle and goes with it when a battle starts; the
                // replay controls belong to the battle and go with it back to the castle; the online
                // battle's names are on the gameplay canvas, which the game turns off at the end.
                var parent = type == typeof(StartSessionWindow) ? castle.transform : type == typeof(RecordPlayerWindow) ? battle.transform :
                    type == typeof(NetworkBattleWindow) ? canvases.GamePlayCanvas.transform : canvases.WindowsCanvas.transform;
                Build.Add(type, type.Name, parent, false);
            }

            // The battle's pause button, and the fast-forward button that speeds the game while held.
            Build.Button(battle.transform, "PauseButton", Build.Get<PauseWindow>(canvases.WindowsCanvas.transform, "PauseWindow"), nameof(PauseWindow.Pause));
            Build.Add<FastForwardButton>("FastForwardButton", battle.transform);

            var map = Build.Get<CampaignMapWindow>(canvases.WindowsCanvas.transform, "CampaignMapWindow");
            var scroll = Build.Add<ScrollRect>("Map", map.transform);
            Build.Set(map, "_slots", Enumerable.Range(0, 13).Select(i => Build.Add<LevelSlot>("Level" + i, scroll.transform)).ToArray());

            // The castle's own buttons: the fight button opens the campaign map.
            var menu = castle.GetComponentInChildren<StartSessionWindow>(true);
            tutorial.FightButton.AddComponent<Button>().onClick.AddPersistentCall(menu, nameof(StartSessionWindow.OnCampaignPressed));
            tutorial.DeckBuilderButton.AddComponent<Button>().onClick.AddPersistentCall(menu, nameof(StartSessionWindow.OnDeckPressed));
            Build.Set(tutorial.DeckBuilderButton.AddComponent<DeckFoodNotification>(), "_icon", Build.Go("Icon", tutorial.DeckBuilderButton.transform));
            Build.Go("Label", tutorial.DeckBuilderButton.transform);
            // The deck builder's filters, one for each archetype, in the container the window
            // shows and hides.
            var builder = Build.Get<DeckBuilderWindow>(canvases.WindowsCanvas.transform, "DeckBuilderWindow");
            var filters = builder.transform.Find("filtersContainer");
            filters.SetParent(builder.DeckBuilder.transform, false);
            foreach (UnitArchetype archetype in System.Enum.GetValues(typeof(UnitArchetype)))
            {
                Build.Add<CardArchetypeFilter>(archetype + "Filter", filters).Archetype = archetype;
            }
            Build.Set(Build.Get<BetaWindow>(canvases.WindowsCanvas.transform, "BetaWindow"), "_storeRatingURL", "https://example.com/linewars/rate");
            // The replay's play and pause buttons toggle it; its slider seeks while dragged.
            var player = Build.Get<RecordPlayerWindow>(battle.transform, "RecordPlayerWindow").transform;
            Build.Get<Button>(player, "playButton").onClick.AddPersistentCall(player.GetComponent<RecordPlayerWindow>(), nameof(RecordPlayerWindow.TogglePlay));
            Build.Get<Button>(player, "pauseButton").onClick.AddPersistentCall(player.GetComponent<RecordPlayerWindow>(), nameof(RecordPlayerWindow.TogglePlay));
            var drag = player.Find("timeSlider").gameObject.AddComponent<EventTrigger>();
            foreach (var (id, method) in new[] {(EventTriggerType.BeginDrag, nameof(RecordPlayerWindow.BeginDragSlider)), (EventTriggerType.EndDrag, nameof(RecordPlayerWindow.EndDragSlider))})
            {
                var entry = new EventTrigger.Entry {eventID = id};
                entry.callback.AddPersistentCall(player.GetComponent<RecordPlayerWindow>(), method);
                drag.triggers.Add(entry);
            }

            // The settings: a button for each language of the term table, the player's name, the
            // cheat button, and the config sync panel shown while cheats are on.
            var settings = Build.Get<SettingsWindow>(canvases.WindowsCanvas.transform, "SettingsWindow").transform;
            foreach (var code in I2.Loc.LocalizationManager.GetAllLanguagesCode())
            {
                Build.Set(Build.Add<LanguageButton>(code, settings), "_language", code);
            }
            Build.Add<PlayerNameField>("PlayerNameField", settings);
            Build.Add<CheatButton>("CheatButton", settings);
            var sync = Build.Add<CheatElement>("ConfigSync", settings).transform;
            foreach (ConfigDownloadButton.ConfigType type in System.Enum.GetValues(typeof(ConfigDownloadButton.ConfigType)))
            {
                var button = Build.Add<ConfigDownloadButton>(type + "Sync", sync);
                Build.Set(button, "_type", type);
                button.transform.Find("successImg").name = "successImage";
                button.transform.Find("errorImg").name = "errorImage";
                button.transform.Find("inProgressImg").name = "progressImage";
            }

            var loading = Build.Get<CampaignLoadingWindow>(canvases.WindowsCanvas.transform, "CampaignLoadingWindow").transform;
            Build.Go("bubble", loading.Find("panel"));
            // The start button is the group the window fades in once the battle is ready.
            loading.Find("Okay").SetParent(loading.Find("startButton"), false);
            loading.Find("loadingBar").SetParent(Build.Go("loadingBarFrame", loading).transform, false);

            Build.Add<LineWars.View.Game>("Game", null);
        }
    }
}
