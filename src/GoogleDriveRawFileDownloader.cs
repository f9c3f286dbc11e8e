/*
 * When the button is pressed, downloads the Drive file whose ID is _fileID as raw bytes, ignoring
 * presses while a download runs, and passes the content to an inspector-wired byte-array event.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityGoogleDrive;

public class GoogleDriveRawFileDownloader : GoogleDriveDownloader<UnityGoogleDrive.Data.File>
{
    [SerializeField] private FileEvent _onDownloadComplete;

    public override void StartDownloading()
    {
        if (_isBusy)
        {
            return;
        }

        var request = GoogleDriveFiles.Download(_fileID);
        StartDownloading(request);
    }

    protected override void OnDownloadSuccess(UnityGoogleDrive.Data.File file)
    {
        _onDownloadComplete.Invoke(file.Content);
    }

    [Serializable]
    public class FileEvent : UnityEvent<byte[]>
    {
    }
}
