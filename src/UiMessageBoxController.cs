/*
 * Builds a box at runtime: AddButton and AddInput create child objects, and SetDefaultButton also
 * ties its button to Back. ScrollIn shows the box and registers OnBack with GlobalInputManager.
 * Every button goes through Press, which cancels that registration if still held, hides and
 * destroys the box, runs the scroll-out callbacks and then the button's own action.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A message box: a text, optional input fields and buttons. Each button closes the box, then runs
/// its action. While the box is shown, Back presses the default button.
/// </summary>
public class UiMessageBoxController : MonoBehaviour
{
    public enum Color
    {
        Green,
        Orange,
        Red
    }

    /// <summary>
    /// Indexed by the Color enum value, so the order must stay Green, Orange, Red.
    /// </summary>
    private static readonly UnityEngine.Color[] Colors =
    {
        UnityEngine.Color.green, new UnityEngine.Color(1f, 0.5f, 0f), UnityEngine.Color.red
    };

    public Text Message;

    private readonly Dictionary<string, InputField> _inputs = new Dictionary<string, InputField>();
    private UnityAction _scrollOut;
    private UnityAction _defaultAction;
    private bool _backRegistered;

    public void AddButton(Color color, string label, UnityAction action = null)
    {
        var button = new GameObject(label).AddComponent<Button>();
        button.transform.SetParent(transform, false);
        var image = button.gameObject.AddComponent<Image>();
        image.color = Colors[(int)color];
        button.targetGraphic = image;
        var text = new GameObject("Text").AddComponent<Text>();
        text.transform.SetParent(button.transform, false);
        text.text = label;
        // The action may be null; the button then only closes the box.
        button.onClick.AddListener(() => Press(action));
    }

    public void SetDefaultButton(Color color, string label, UnityAction action = null)
    {
        AddButton(color, label, action);
        // Back runs the same path as a click on this button; a second call replaces the earlier
        // default action.
        _defaultAction = () => Press(action);
    }

    public void AddInput(string id, string label, string placeholder)
    {
        var input = new GameObject(id).AddComponent<InputField>();
        input.transform.SetParent(transform, false);
        var labelText = new GameObject("Label").AddComponent<Text>();
        labelText.transform.SetParent(input.transform, false);
        labelText.text = label;
        var placeholderText = new GameObject("Placeholder").AddComponent<Text>();
        placeholderText.transform.SetParent(input.transform, false);
        placeholderText.text = placeholder;
        input.placeholder = placeholderText;
        // Reusing an id replaces the dictionary entry, but the earlier field stays on screen.
        _inputs[id] = input;
    }

    public string GetInput(string id)
    {
        // An id never passed to AddInput throws KeyNotFoundException.
        return _inputs[id].text;
    }

    public void OnScrollOut(UnityAction action)
    {
        // Actions accumulate; all run each time the box closes.
        _scrollOut += action;
    }

    public void ScrollIn()
    {
        gameObject.SetActive(true);
        _backRegistered = true;
        GlobalInputManager.Instance.OnBack(OnBack);
    }

    private void OnBack()
    {
        // A fired Back handler counts as used, so it must not be cancelled again in Press.
        _backRegistered = false;
        // Without a default button, Back is held by the box until one of its buttons closes it.
        if (_defaultAction != null) _defaultAction();
        else ScrollIn();
    }

    private void Press(UnityAction action)
    {
        // Cancels the Back handler only when it is still registered, so it is never cancelled
        // twice.
        if (_backRegistered) GlobalInputManager.Instance.OnBackCancel();
        _backRegistered = false;
        gameObject.SetActive(false);
        Destroy(gameObject);
        // Destroy takes effect at the end of the frame, so the callbacks and the action still run
        // after it.
        if (_scrollOut != null) _scrollOut();
        if (action != null) action();
    }
}
