/*
 * Sends a JSON string to Google Drive as a new "<name>.json" file of type text/plain and passes
 * the response File to the callback.
 */
using System;
using System.Text;
using UnityGoogleDrive;
using UnityGoogleDrive.Data;

public static class GoogleDriveUploader
{
    public static void Upload(string json, string name, Action<File> onFinish)
    {
        var file = new File
        {
            Name = name + ".json",
            Content = Encoding.ASCII.GetBytes(json)
        };

        var request = GoogleDriveFiles.Create(file, "text/plain").Send();
        request.OnDone += onFinish;
    }
}
