/*
 * Turns a failed login response into a message box. The response body is parsed into an
 * ErrorAccountLogin, and its Reason is mapped to a translation key through a fixed table.
 */
using System.Collections.Generic;
using Com.Pelnerix.Haapi.Swagger.Model;
using UnityEngine.Events;

public class LoginError
{
    /// <summary>
    /// Several reasons share one key; BLACKLIST, LOCKED and BRUTEFORCE all show ErrorOtpLocked.
    /// </summary>
    public static readonly Dictionary<string, string> Errors = new Dictionary<string, string>
    {
        { "BAN", "ErrorOtpBan" },
        { "BLACKLIST", "ErrorOtpLocked" },
        { "LOCKED", "ErrorOtpLocked" },
        { "DELETED", "ErrorOtpDeleted" },
        { "RESETANKAMA", "ErrorOtpResetPelnerix" },
        { "SECURITYCARD", "ErrorOtpSecurityCard" },
        { "BRUTEFORCE", "ErrorOtpLocked" },
        { "FAILED", "ErrorOtpFailed" },
        { "PARTNER", "ErrorOtpPartner" },
        { "MAILNOVALID", "ErrorOtpMailNoValid" },
        { "BETACLOSED", "ErrorOtpBetaClosed" },
        { "NOACCOUNT", "ErrorOtpNoAccount" },
        { "ACCOUNT_LINKED", "ErrorOtpAccountLinked" },
        { "ACCOUNT_INVALID", "ErrorOtpAccountInvalid" },
        { "ACCOUNT_SHIELDED", "ErrorOtpAccountShielded" }
    };

    public static void ErrorBox(object content, UnityAction callback = null)
    {
        // The content must be a JSON string describing an ErrorAccountLogin; it is cast to string
        // before it is parsed.
        var error = (ErrorAccountLogin)DofusPetsApi.Instance.ApiClient.Deserialize((string)content, typeof(ErrorAccountLogin));

        var reason = error.Reason;
        UiMessageBoxController messageBox;
        if (reason == "OTPTIMEFAILED")
        {
            // This reason uses its own box type, and no message text is set here.
            messageBox = MessageBox2.Instance.Create(MessageBox2.BoxType.OtpTimeFailed);
        }
        else
        {
            messageBox = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
            // A reason missing from the table is shown as the raw reason text.
            messageBox.Message.text = Errors.ContainsKey(reason) ? TranslationBase.Instance.GetTranslationFor(Errors[reason]) : reason;
        }
        messageBox.SetDefaultButton(UiMessageBoxController.Color.Red,
            TranslationBase.Instance.GetTranslationFor("OK"), callback);
        messageBox.ScrollIn();
    }
}
