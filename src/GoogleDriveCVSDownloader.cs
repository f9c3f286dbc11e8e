/*
 * Component that exports a Google Drive file as xlsx through the generic downloader and writes it
 * to a temporary file. It passes that path to the event wired in the inspector, then deletes the
 * file once listeners return.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityGoogleDrive;
using UnityGoogleDrive.Data;
using File = UnityGoogleDrive.Data.File;
using Random = UnityEngine.Random;

public class GoogleDriveCVSDownloader : GoogleDriveDownloader<File>
{
    [SerializeField] private PathEvent _onDownloadComplete;

    public override void StartDownloading()
    {
        // A new request is not created while a download is in flight.
        if (_isBusy)
        {
            return;
        }

        var request = GoogleDriveFiles.Export(_fileID, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
        StartDownloading(request);
    }

    protected override void OnDownloadSuccess(File file)
    {
        var path = Application.persistentDataPath + "/" + Random.Range(0, 9999999) + ".xlsx";
        System.IO.File.WriteAllBytes(path, file.Content);

        // Listeners must read the file during this call, because it is deleted right after.
        _onDownloadComplete.Invoke(path);
        System.IO.File.Delete(path);
    }

    /// <summary>
    /// Concrete subclass so the string event can be serialized and wired in the inspector.
    /// </summary>
    [Serializable]
    public class PathEvent : UnityEvent<string>
    {
    }
}
