// Stand-in for the UnityGoogleDrive plug-in: Google Drive is replaced by a local folder, named by
// the LINEWARS_DRIVE setting (default: Drive under Application.persistentDataPath). Export reads
// <folder>/<fileId>.xlsx, Create writes <folder>/<file name>. Requests finish on the next frame.
using System;
using System.IO;
using UnityEngine;

namespace UnityGoogleDrive.Data
{
    public abstract class ResourceData
    {
    }

    public class File : ResourceData
    {
        public string Id;
        public string Name;
        public string MimeType;
        public byte[] Content;
    }
}

namespace UnityGoogleDrive
{
    using UnityGoogleDrive.Data;

    public abstract class GoogleDriveRequest
    {
        public bool IsDone { get; protected set; }
        public float Progress => IsDone ? 1f : 0f;
        public bool IsError => Error != null;
        public string Error { get; protected set; }

        internal static string Folder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("LINEWARS_DRIVE");
                if (string.IsNullOrEmpty(folder)) folder = Path.Combine(Application.persistentDataPath, "Drive");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public abstract void SendNonGeneric();
        public abstract TData GetResponseData<TData>() where TData : ResourceData;
    }

    public abstract class GoogleDriveRequest<TResponse> : GoogleDriveRequest where TResponse : ResourceData
    {
        public TResponse ResponseData { get; private set; }
        public event Action<TResponse> OnDone;

        public GoogleDriveRequest<TResponse> Send()
        {
            Engine.NextFrame(() =>
            {
                try
                {
                    ResponseData = Run();
                }
                catch (Exception e)
                {
                    // A failure, such as a missing file, leaves ResponseData null, and OnDone
                    // still fires, with null.
                    Error = e.Message;
                }
                IsDone = true;
                OnDone?.Invoke(ResponseData);
            });
            return this;
        }

        public override void SendNonGeneric() => Send();
        public override TData GetResponseData<TData>() => ResponseData as TData;
        protected abstract TResponse Run();
    }

    public static class GoogleDriveFiles
    {
        public class ExportRequest : GoogleDriveRequest<File>
        {
            private readonly string _fileId;
            private readonly string _mimeType;

            public ExportRequest(string fileId, string mimeType)
            {
                _fileId = fileId;
                _mimeType = mimeType;
            }

            protected override File Run()
            {
                var path = Path.Combine(Folder, _fileId + ".xlsx");
                // mimeType only labels the result: the bytes are the stored .xlsx file, with no
                // conversion.
                return new File {Id = _fileId, Name = Path.GetFileName(path), MimeType = _mimeType, Content = System.IO.File.ReadAllBytes(path)};
            }
        }

        public class DownloadRequest : GoogleDriveRequest<File>
        {
            private readonly string _fileId;

            public DownloadRequest(string fileId)
            {
                _fileId = fileId;
            }

            protected override File Run()
            {
                // Reads <folder>/<fileId> with no extension added, unlike Export.
                return new File {Id = _fileId, Name = _fileId, Content = System.IO.File.ReadAllBytes(Path.Combine(Folder, _fileId))};
            }
        }

        public class CreateRequest : GoogleDriveRequest<File>
        {
            private readonly File _file;

            public CreateRequest(File file)
            {
                _file = file;
            }

            protected override File Run()
            {
                System.IO.File.WriteAllBytes(Path.Combine(Folder, _file.Name), _file.Content);
                // The returned Id is the file name, not an id assigned by Drive.
                return new File {Id = _file.Name, Name = _file.Name, MimeType = _file.MimeType};
            }
        }

        public static DownloadRequest Download(string fileId) => new DownloadRequest(fileId);

        public static ExportRequest Export(string fileId, string mimeType) => new ExportRequest(fileId, mimeType);

        public static CreateRequest Create(File file, string mimeType)
        {
            file.MimeType = mimeType;
            return new CreateRequest(file);
        }
    }
}
