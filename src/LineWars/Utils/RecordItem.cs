/*
 * Shows one saved simulation record as a list row: SetUp stores the record and its owning
 * RecordManager, and Play and Delete pass the row to that manager. Upload sends the record as JSON
 * to Google Drive and shows a spinning icon until the completion callback hides it.
 */
using System.IO;
using LineWars.Model;
using LineWars.UI;
using LineWars.View;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityGoogleDrive;
using UnityGoogleDrive.Data;
using File = UnityGoogleDrive.Data.File;

namespace LineWars.Utils
{
    public class RecordItem : MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI _nameText;

        [SerializeField]
        GameObject _uploadingIcon;

        public SimulationRecord Record;
        RecordManager _manager;

        public void SetUp(SimulationRecord record, RecordManager manager)
        {
            _manager = manager;
            Record = record;
            _uploadingIcon.SetActive(false);
            _nameText.text = record.Name;
        }

        public void Play()
        {
            _manager.Play(this);
        }

        public void Delete()
        {
            _manager.Delete(this);
        }

        public void Upload()
        {
            // The upload is named after the label text set in SetUp, which is the record's Name.
            GoogleDriveUploader.Upload(JsonUtility.ToJson(Record),
                _nameText.text, OnUploaded);
            _uploadingIcon.SetActive(true);
        }

        void OnUploaded(File file)
        {
            _uploadingIcon.SetActive(false);
        }

        void Update()
        {
            // Turns the icon 180 degrees per second of unscaled time, so it keeps spinning while
            // the game is paused.
            _uploadingIcon.transform.Rotate(Vector3.forward * Time.unscaledDeltaTime * 180);
        }
    }
}
