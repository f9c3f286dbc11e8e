/*
 * Fills a loading bar with the progress of loading scene index 1 asynchronously, survives the
 * scene switch until loading is done, then destroys itself.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BootManager : MonoBehaviour {
  [SerializeField]
  private Image _loadingBar;

  private IEnumerator Start() {
    _loadingBar.fillAmount = 0;

    DontDestroyOnLoad(gameObject);

    var loadHandle = SceneManager.LoadSceneAsync(1);
    while (!loadHandle.isDone) {
      _loadingBar.fillAmount = loadHandle.progress;
      yield return null;
    }

    Destroy(gameObject);
  }
}
