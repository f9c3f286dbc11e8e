/*
 * Adds spreadsheet syncing to BaseConfig. The config exports a Google Drive file as xlsx and
 * writes it to a temporary file under persistentDataPath. It then parses the chosen tab into TMap
 * rows and hands them to the derived class's OnMapDownloaded. After that it reloads the asset list
 * from Resources, rebuilds the name lookup and reports success or failure to an optional callback.
 * _isBusy stops a second download from starting while one is in flight.
 */
using System;
using System.Collections.Generic;
using System.IO;
using OfficeOpenXml;
using UnityEngine;
using UnityGoogleDrive;
using UnityGoogleDrive.Data;
using File = UnityGoogleDrive.Data.File;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace LineWars.Configs
{
    public abstract class GoogleDriveConfigGeneric<TConfig, T, TMap> : BaseConfig<TConfig, T> where TConfig : BaseConfig<TConfig, T>
        where T : Object where TMap : new()
    {
        /// <summary>
        /// Google Drive id of the spreadsheet to export.
        /// </summary>
        [SerializeField] private string _fileID;
        /// <summary>
        /// Index of the workbook tab handed to the parser.
        /// </summary>
        [SerializeField] private int _tabIndex;
        private bool _isBusy;

        private GoogleDriveFiles.ExportRequest _request;
        /// <summary>
        /// Held only for the current download and cleared once invoked.
        /// </summary>
        private Action<bool> _downloadCallback;

        protected abstract void OnMapDownloaded(List<TMap> map);

        protected GoogleDriveConfigGeneric() { }

        public void StartDownloading(Action<bool> downloadCallback)
        {
            if (_isBusy)
            {
                return;
            }

            // While busy the method returns before this point, so the new callback is dropped and
            // any pending one stays in place.
            StartDownloading();
            _downloadCallback = downloadCallback;
        }

        [ContextMenu("StartDownloading")]
        public void StartDownloading()
        {
            if (_isBusy)
            {
                return;
            }

            _isBusy = true;
            // Exports using the xlsx MIME type, so the content can be opened with ExcelPackage.
            _request = GoogleDriveFiles.Export(_fileID, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            _request.Send();
            _request.OnDone += OnDownloaded;
        }

        private void OnDownloaded(File file)
        {
            // Busy is cleared on both success and error, so a failed sync can be retried.
            _isBusy = false;
            if (!_request.IsError)
            {
                // Random.Range with ints excludes the upper bound, giving a file name from 0 to
                // 9999998.
                var path = Application.persistentDataPath + "/" + Random.Range(0, 9999999) + ".xlsx";
                System.IO.File.WriteAllBytes(path, file.Content);

                var fileInfo = new FileInfo(path);
                // The using declaration disposes the package when the method returns.
                using var package = new ExcelPackage(fileInfo);

                var result = XLSXParser.MapToClass<TMap>(package, _tabIndex, true);
                // The derived class applies the rows to containers before the list is reloaded.
                OnMapDownloaded(result);
                LoadValues();
                
                _isBusy = false;
                Debug.Log(name + ": Sync success!");
                
                LoadValues();
                // The list is reloaded from Resources and the lookup is rebuilt, so Find sees the
                // refreshed set.
                FillDict();
                _downloadCallback?.Invoke(true);
                _downloadCallback = null;
                // The temporary file is removed only after parsing has finished.
                System.IO.File.Delete(path);
            }
            else
            {
                Debug.LogError(name + ": Sync error: " + _request.Error);
                // Failure is reported with false and the callback is then cleared.
                _downloadCallback?.Invoke(false);
                _downloadCallback = null;
            }
        }
    }
}
