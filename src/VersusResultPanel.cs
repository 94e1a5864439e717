/*
 * OnEnable clears the list and asks VersusResultManager to refresh; its callback builds one row
 * per cached result and initialises the selection group. Opening a row goes through OpenResult,
 * where _opening lets only one delete request run at a time. Disabling the panel clears the rows
 * again.
 */
using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;

/// <summary>
/// The finished duels. Each enable refreshes the list from the server. Opening a result deletes it
/// on the server first, then shows the gain panel, which credits the gold: a result is credited
/// once.
/// </summary>
[RequireComponent(typeof(SelectionButtonGroup))]
public class VersusResultPanel : MonoBehaviour
{
    public RectTransform List;
    public VersusResultFriend ResultPrefab;
    public GameObject NoResultPanel;
    public VersusResultGainPanel GainPanel;

    SelectionButtonGroup _btnGroup;
    bool _opening;

    void Awake()
    {
        _btnGroup = GetComponent<SelectionButtonGroup>();
        GainPanel.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        Clear();
        NoResultPanel.SetActive(false);
        VersusResultManager.Instance.Refresh(() =>
        {
            // The panel may have been destroyed or closed while the list was loading; Unity's ==
            // null catches the destroyed case.
            if (this == null || !isActiveAndEnabled) return;
            Build();
        });
    }

    void OnDisable()
    {
        Clear();
    }

    void Clear()
    {
        // The group's button list is cleared with the rows so it never keeps buttons of destroyed
        // rows.
        _btnGroup.Buttons.Clear();
        foreach (Transform child in List.transform)
        {
            Destroy(child.gameObject);
        }
    }

    void Build()
    {
        Clear();
        var results = VersusResultManager.Instance.Results();
        // An empty list shows the no-result panel.
        NoResultPanel.SetActive(results.Count <= 0);
        results.ForEach(ToUiResult);
        // Init runs after every row's button has been added.
        _btnGroup.Init();
    }

    void ToUiResult(VersusResult result)
    {
        var ui = Instantiate(ResultPrefab, List.transform, false);
        ui.transform.localScale = Vector3.one;
        ui.InitWith(result);
        ui.OnResult += () => OpenResult(ui, result);
        _btnGroup.Buttons.Add(ui.GetComponent<SelectionButton>());
    }

    void OpenResult(VersusResultFriend ui, VersusResult result)
    {
        // Further taps are ignored until the server answers, so one result cannot be deleted and
        // shown twice.
        if (_opening) return;
        _opening = true;

        DofusPetsApi.Instance.VersusResultDelete(result.Uid)
            .OnSuccess(() =>
            {
                _opening = false;
                VersusResultManager.Instance.Results().Remove(result);
                // The row may have been destroyed meanwhile, when the panel was disabled and
                // cleared.
                if (ui != null)
                {
                    _btnGroup.Buttons.Remove(ui.GetComponent<SelectionButton>());
                    Destroy(ui.gameObject);
                }
                NoResultPanel.SetActive(VersusResultManager.Instance.Results().Count <= 0);

                // The gain panel appears only after the delete succeeded.
                GainPanel.gameObject.SetActive(true);
                GainPanel.InitWith(result);
            })
            .OnError(e =>
            {
                // On error the flag is released so the player can retry; the result stays in the
                // list.
                _opening = false;
                Debug.LogWarning("Unable to delete versus result : " + e.ErrorCode);
                var box = MessageBox2.Instance.Create();
                box.Message.text = TranslationBase.Instance.GetTranslationFor("VersusResultError") + " (" + e.ErrorCode + ")";
                box.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"));
                box.ScrollIn();
            })
            .Call();
    }
}
