/*
 * Drives the end-of-demo screen, where players enter email addresses and relaunch the game.
 * Addresses are kept in one semicolon-separated string. That string is loaded from a file in the
 * persistent data path at Start and rewritten in full after each accepted address. ValidMail
 * rejects duplicates and malformed input through IsValidEmail. IsValidEmail first converts the
 * domain with DomainMapper and then checks the result against a pattern.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EndDemoHandler : MonoBehaviour
{
    public InputField mailInput;
    public Button validMailButton;
    public Button relaunchButton;
    
    /// <summary>
    /// Static and set lazily by LoadMails. SaveMails writes to it, so LoadMails has to run first,
    /// as Start does.
    /// </summary>
    private static string MailsSavePath;
    private string _mails = string.Empty;

    private void Start()
    {  
        _mails = LoadMails();
        Debug.Log("mails = " + _mails);
        mailInput.onEndEdit.AddListener(value => OnEndEdit(mailInput));
        validMailButton.onClick.AddListener(ValidMail);
        relaunchButton.onClick.AddListener(RelaunchGame);
    }

    public void OnEndEdit(InputField input)
    {
        // Gives a visual nudge toward the validate button when editing ends. The input argument is
        // not used.
        validMailButton.transform.DOPunchScale(Vector3.one * 0.3f, 1);
    }

    public void ValidMail()
    {
        string value = mailInput.text;
        Debug.Log("value = " + value);
        string error = string.Empty;
        // The format check runs second, so its message replaces the duplicate message when both
        // apply. An empty entry from the trailing ";" cannot match, because empty input fails the
        // format check.
        var mailsSplit = _mails.Split(';').ToList();
        if (mailsSplit.Contains(value)) error = "cet email est déjà enregistré";
        if (!IsValidEmail(value)) error = "mauvais formatage.";

        if ( !string.IsNullOrEmpty(error) )
        {
            UiMessageBoxController messageBox = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
            messageBox.Message.text = "Email invalide : " + error;
            messageBox.AddButton(UiMessageBoxController.Color.Red, "OK", null);
            messageBox.ScrollIn();
            return;
        }

        validMailButton.transform.DOPunchScale(Vector3.one * 0.1f, 1);
        _mails += mailInput.text + ";";
        SaveMails();
        UiMessageBoxController valid = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
        valid.Message.text = "L'email " + mailInput.text + " a été correctement enregistré.";
        valid.AddButton(UiMessageBoxController.Color.Green, "OK", delegate
        {
            mailInput.text = string.Empty;
        });
        valid.ScrollIn();
    }

    public void RelaunchGame()
    {
        // The guard stops repeated clicks from queuing several relaunch tweens.
        if (_relaunching) return;
        _relaunching = true;
        relaunchButton.transform.DOPunchScale(Vector3.one * 0.1f, .5f).OnComplete(Relaunch);
    }

    private bool _relaunching;
    
    public static void Relaunch()
    {
        DemoHandler.Instance.ResetTimer();
        SceneHandler.Load("Scenes/Start");
    }

    public bool IsValidEmail(string strIn)
    {
        // The flag is shared with DomainMapper and must be cleared, or a failure from an earlier
        // call would reject this address.
        invalid = false;
        if (String.IsNullOrEmpty(strIn))
            return false;

        try 
        {
            // "(@)(.+)$" matches from the first @ to the end, so everything after that @ is passed
            // to DomainMapper as the domain.
            strIn = Regex.Replace(strIn, @"(@)(.+)$", DomainMapper, RegexOptions.None); 
        }
        catch (Exception) 
        {
            return false;
        }

        if (invalid)
            return false;

        try 
        {
            // The local part is either quoted or starts and ends with a letter or digit, with no
            // two dots in a row. The domain is either a bracketed dotted quad or labels ending in
            // a 2 to 24 character top level.
            return Regex.IsMatch(strIn,
                @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
                RegexOptions.IgnoreCase);
        }
        catch (Exception) 
        {
            return false;
        }
    }    

    /// <summary>
    /// A MatchEvaluator can only return the replacement text, so DomainMapper reports IDN
    /// conversion failure through this field.
    /// </summary>
    private bool invalid = false;
    private string DomainMapper(Match match)
    {
        IdnMapping idn = new IdnMapping();
        string domainName = match.Groups[2].Value;
        try {
            domainName = idn.GetAscii(domainName);
        }
        catch (ArgumentException) {
            invalid = true;
        }
        return match.Groups[1].Value + domainName;
    }
    
    public void SaveMails()
    {
        // Replaces the whole file with the current list.
        File.WriteAllText(MailsSavePath, _mails);
    }

    public static string LoadMails()
    {
        if (string.IsNullOrEmpty(MailsSavePath))
        {
            MailsSavePath = Application.persistentDataPath + "/demoMails.dat";
        }
        if (File.Exists(MailsSavePath))
        {
            return File.ReadAllText(MailsSavePath);
        }
        return string.Empty;
    }
}
