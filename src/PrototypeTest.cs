/*
 * A test component that caps the frame rate at 60 and adds inspector context-menu commands to
 * start downloading the ability and unit configs.
 */
using LineWars.Configs;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PrototypeTest : MonoBehaviour
{
    private void Start()
    {
        Application.targetFrameRate = 60;
    }

    [ContextMenu("Download Abilities")]
    private void DownloadAbilities()
    {
        BaseConfig<AbilityConfig, AbilityContainer>.Instance.StartDownloading();
    }

    [ContextMenu("Download Units")]
    private void DownloadUnits()
    {
        BaseConfig<UnitsConfig, UnitContainer>.Instance.StartDownloading();
    }

    void Update()
    {
    }
}
