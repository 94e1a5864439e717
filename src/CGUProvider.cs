using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The terms of use canvas (Resources "Prefabs/cnv_cgu"). Accepting stores "cgu" = 1, runs
/// OnAccept and closes the canvas.
/// </summary>
public class CGUProvider : MonoBehaviour
{
    public Action OnAccept;
    public Text Content;
    public Button AcceptButton;

    void Start()
    {
        AcceptButton.onClick.AddListener(Accept);
        PelnerixApi.Instance.GetCgu()
            .OnSuccess(result => Content.text = result.Data.Content)
            .OnError(e => Debug.LogWarning("Unable to load CGU : " + e.ErrorCode))
            .Call();
    }

    private void Accept()
    {
        PlayerPrefs.SetInt("cgu", 1);
        PlayerPrefs.Save();
        if (OnAccept != null) OnAccept();
        Destroy(gameObject);
    }
}
