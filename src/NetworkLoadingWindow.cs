/*
 * Window holding one status text that callers replace through SetStatusText.
 */
using TMPro;
using UnityEngine;

public class NetworkLoadingWindow : Window
{
    [SerializeField]
    private TextMeshProUGUI _statusText;

    protected override System.Type GetWindowType()
    {
        return typeof(NetworkLoadingWindow);
    }

    public void SetStatusText(string msg)
    {
        _statusText.text = msg;
    }
}
