using Com.Pelnerix.Haapi.Swagger.Model;

/// <summary>
/// The signed-in studio account. Id() is 0 until the account is loaded.
/// </summary>
public class PelnerixAccount
{
    public static readonly PelnerixAccount Instance = new PelnerixAccount();

    private Account _account;

    public void FromNetwork(Account account)
    {
        _account = account;
    }

    public long Id()
    {
        return _account == null ? 0 : _account.Id ?? 0;
    }
}
