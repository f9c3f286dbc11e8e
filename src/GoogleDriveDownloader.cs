/*
 * Turns a UI button into a Google Drive download control that shows progress, success and error on
 * child images and a title label. Awake binds the click to the subclass's parameterless
 * StartDownloading, which builds a request and passes it to StartDownloading(request). That
 * overload sends the request and starts a coroutine which polls it each frame to fill the progress
 * bar. When the request finishes, the coroutine shows ERROR or DONE and, on success, gives the
 * typed response to OnDownloadSuccess. It then waits and resets the view through OnEnable.
 * Subclasses read _isBusy to refuse a new request while one is running.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGoogleDrive.Data;
using LineWars.Utils;

[RequireComponent(typeof(Button))]
public abstract class GoogleDriveDownloader<T> : MonoBehaviour where T : ResourceData
{
    [SerializeField] private Image _errorImage;
    [SerializeField] private Image _succsessImage;
    [SerializeField] private Image _progressBar;
    [SerializeField] private Button _downloadButton;
    [SerializeField] private TextMeshProUGUI _titleText;
    [SerializeField] protected string _fileID;
    
    protected bool _isBusy;
    private string _originalText;

    public abstract void StartDownloading();

    protected abstract void OnDownloadSuccess(T data);

    private void OnValidate()
    {
        // In the editor, missing references are looked up among direct children by these exact
        // names; a child that is not found leaves the field null.
        if (_errorImage == null)
        {
            _errorImage = transform.Find("errorImage")?.GetComponent<Image>();
        }

        if (_succsessImage == null)
        {
            _succsessImage = transform.Find("succsessImage")?.GetComponent<Image>();
        }

        if (_progressBar == null)
        {
            _progressBar = transform.Find("progressBar")?.GetComponent<Image>();
        }

        if (_titleText == null)
        {
            _titleText = transform.Find("titleText")?.GetComponent<TextMeshProUGUI>();
        }

        if (_downloadButton == null)
        {
            _downloadButton = GetComponent<Button>();
        }
    }

    private void Awake()
    {
        // The label's text is saved so OnEnable can restore it after DOWNLOADING, DONE or ERROR.
        _originalText = _titleText.text;

        _progressBar.fillAmount = 0;
        _errorImage.CrossFadeAlpha(0, 0, true);
        _succsessImage.CrossFadeAlpha(0, 0, true);

        _downloadButton.onClick.RemoveAllListeners();
        _downloadButton.onClick.AddListener(StartDownloading);
    }
    public void StartDownloading(UnityGoogleDrive.GoogleDriveRequest request)
    {
        request.SendNonGeneric();
        StartCoroutine(DownloadingRoutine(request));
    }

    private void OnEnable()
    {
        _succsessImage.CrossFadeAlpha(0, 0, true);
        _errorImage.CrossFadeAlpha(0, 0, true);
        _titleText.text = _originalText;
        _downloadButton.interactable = true;
        _isBusy = false;
    }

    private IEnumerator DownloadingRoutine(UnityGoogleDrive.GoogleDriveRequest request)
    {
        _progressBar.fillAmount = 0;
        // StartCoroutine runs this body up to its first yield at once, so _isBusy is already true
        // when StartDownloading returns.
        _isBusy = true;
        _errorImage.CrossFadeAlpha(0, 0.2f, false);
        _succsessImage.CrossFadeAlpha(0, 0.2f, false);
        _downloadButton.interactable = false;

        _titleText.text = "DOWNLOADING...";

        while (!request.IsDone)
        {
            _progressBar.fillAmount = request.Progress;

            yield return null;
        }

        if (request.IsError)
        {
            _titleText.text = "ERROR";
            request.Error.LogError();
            _errorImage.CrossFadeAlpha(1, 0.5f, true);
        }
        else
        {
            _titleText.text = "DONE";
            _succsessImage.CrossFadeAlpha(1, 0.5f, true);
            OnDownloadSuccess(request.GetResponseData<T>());
        }

        _progressBar.fillAmount = 0;
        // Real-time waiting keeps the result visible for 1.5 s even when timeScale is 0; OnEnable
        // then hides both icons, restores the label and re-enables the button.
        yield return new WaitForSecondsRealtime(1.5f);
        OnEnable();
        _isBusy = false;
    }
}
