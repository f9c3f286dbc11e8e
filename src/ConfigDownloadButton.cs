/*
 * A clickable UI control that downloads one chosen config and shows how it went through three
 * child icons. A click calls Download, which ignores the click while the progress icon is active,
 * shows that icon, and passes OnDownloaded as the callback to StartDownloading on the config that
 * matches _type. OnDownloaded swaps the progress icon for the success or error icon and schedules
 * DisableIcons one second later. In the editor, OnValidate fills any empty icon reference from a
 * child found by name.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ConfigDownloadButton : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private GameObject _successImg;
    [SerializeField]
    private GameObject _errorImg;
    [SerializeField]
    private GameObject _inProgressImg;

    [SerializeField]
    private ConfigType _type;
    public enum ConfigType
    {
        Units,
        Bots,
        Levels,
        Spells,
        Tutor,
        Ability,
    }

    /// <summary>
    /// Only empty fields are filled, so a reference assigned by hand is never overwritten; a child
    /// that isn't found leaves the field null.
    /// </summary>
    private void OnValidate()
    {
        if (_successImg == null)   _successImg = transform.Find("successImage")?.gameObject;
        if (_errorImg == null)     _errorImg = transform.Find("errorImage")?.gameObject;
        if (_inProgressImg == null)_inProgressImg = transform.Find("progressImage")?.gameObject;
    }

    void Awake()
    {
        _successImg.SetActive(false);
        _errorImg.SetActive(false);
        _inProgressImg.SetActive(false);
    }

    public void Download()
    {
        // The progress icon also serves as the busy flag, so clicks made while a download is
        // running do nothing.
        if (_inProgressImg.activeSelf)
        {
            return;
        }

        // A pending clear of the last result's icons would hide this download's progress.
        CancelInvoke("DisableIcons");
        _successImg.SetActive(false);
        _errorImg.SetActive(false);
        _inProgressImg.SetActive(true);

        switch (_type)
        {
            case ConfigType.Units: UnitsConfig.Instance.StartDownloading(OnDownloaded); break;
            case ConfigType.Bots: LineWars.Configs.BotConfig.Instance.StartDownloading(OnDownloaded); break;
            case ConfigType.Levels: LineWars.Configs.LevelConfig.Instance.StartDownloading(OnDownloaded); break;
            case ConfigType.Spells: SpellConfig.Instance.StartDownloading(OnDownloaded); break;
            case ConfigType.Tutor: LineWars.Configs.TutorialSessionConfig.Instance.StartDownloading(OnDownloaded); break;
            case ConfigType.Ability: AbilityConfig.Instance.StartDownloading(OnDownloaded); break;
        }
    }

    protected void OnDownloaded(bool success)
    {
        _inProgressImg.SetActive(false);
        _successImg.SetActive(success);
        _errorImg.SetActive(!success);
        // Invoke and the CancelInvoke in Download both name the method by string, so renaming
        // DisableIcons without changing both strings means the result icons are never cleared.
        Invoke("DisableIcons", 1f);
    }

    private void DisableIcons()
    {
        _successImg.SetActive(false);
        _errorImg.SetActive(false);
        _inProgressImg.SetActive(false);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Download();
    }
}
