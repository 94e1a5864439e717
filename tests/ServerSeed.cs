using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

/// <summary>
/// A test's own calls on the servers' store (server.json in a data folder): the state a job starts
/// from (a living pet, pets retired to the garden, dates moved into the past...).
/// </summary>
public static class ServerSeed
{
    /// <summary>Guest sign-in, up to the egg scene (the account has no pet yet).</summary>
    public const string GuestSignIn = "click CreateGuestButton\nclick AcceptButton\nclick OK\n";

    /// <summary>
    /// A later start signs in by itself: a command that changes nothing but lets the game settle,
    /// so the sign-in has reached the main scene (the start's own settle can end early).
    /// </summary>
    public const string WaitForMain = "network on\n";

    public static string Date(DateTime date)
    {
        return date.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz");
    }

    /// <summary>
    /// Changes the store: change(data, account of the last player signed in). The account's save date
    /// moves ahead, so the next start takes the server's copy over the local one.
    /// </summary>
    public static void Change(string folder, Action<JObject, JObject> change)
    {
        string file = Path.Combine(folder, "server.json");
        JObject data = JObject.Parse(File.ReadAllText(file));
        JObject account = (JObject)((JProperty)data["Accounts"].Last).Value;
        change(data, account);
        account["SaveDate"] = Date(DateTime.Now.AddSeconds(5));
        File.WriteAllText(file, data.ToString());
    }

    public static JObject Account(string folder)
    {
        JObject data = JObject.Parse(File.ReadAllText(Path.Combine(folder, "server.json")));
        return (JObject)((JProperty)data["Accounts"].Last).Value;
    }

    public static JObject Pet(string uid, string account, string name, int breed, int age, int type, int daysOld)
    {
        return new JObject
        {
            ["Uid"] = uid, ["Account"] = account, ["SaveDate"] = Date(DateTime.Now),
            ["Creation"] = new JObject { ["Name"] = name, ["BirthDate"] = Date(DateTime.Now.AddDays(-daysOld)), ["Breed"] = breed },
            ["Evolution"] = new JObject { ["Age"] = age, ["Type"] = type },
            ["Customization"] = new JObject(), ["Decoration"] = new JObject(),
            ["Meters"] = new JObject { ["Life"] = 100, ["Joy"] = 100, ["Satiety"] = 100, ["Energy"] = 100, ["Weight"] = 50, ["States"] = new JArray(), ["Poos"] = new JArray() },
            ["Refusals"] = new JArray()
        };
    }

    /// <summary>The player's living pet (a CHILD tofu), put in the collection too.</summary>
    public static void GiveLivingPet(JObject data, JObject account, string name)
    {
        string me = (string)account["Uid"];
        data["Pets"][me] = Pet("P" + me.Substring(0, 8), me, name, 0, 1, 1, 3);
        AddToCollection(account, 0, 1, 1);
    }

    /// <summary>A pet of the player retired to the garden, as the server keeps it when the pet ends its life.</summary>
    public static void Retire(JObject data, JObject account, string uid, string name, int daysOld)
    {
        JObject pet = Pet(uid, (string)account["Uid"], name, 0, 4, 1, daysOld);
        ((JArray)data["Garden"]).Add(new JObject
        {
            ["Uid"] = uid, ["Account"] = pet["Account"], ["Creation"] = pet["Creation"], ["Evolution"] = pet["Evolution"],
            ["Customization"] = pet["Customization"]
        });
        AddToCollection(account, 0, 4, 1);
    }

    public static void AddToCollection(JObject account, int breed, int age, int type)
    {
        if (!(account["EvolutionCollection"] is JObject collection))
        {
            account["EvolutionCollection"] = collection = new JObject();
        }
        if (collection[breed.ToString()] == null)
        {
            collection[breed.ToString()] = new JObject { ["Evolutions"] = new JArray() };
        }
        ((JArray)collection[breed.ToString()]["Evolutions"]).Add(new JObject { ["Age"] = age, ["Type"] = type });
    }

    /// <summary>The account's entry in this week's beauty contest (the servers' seasons are weeks from Monday).</summary>
    public static void EnterContest(JObject data, JObject account, int elo)
    {
        DateTime now = DateTime.Now;
        DateTime monday = now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7));
        ((JArray)data["Candidates"]).Add(new JObject
        {
            ["Uid"] = "C" + account["Uid"], ["Season"] = "S" + monday.ToString("yyyyMMdd"), ["Account"] = account["Uid"], ["Elo"] = elo,
            ["Pet"] = new JObject { ["AnimationIndex"] = 0, ["AnimationFrame"] = 0 }
        });
    }

    /// <summary>Two accounts become friends (their platform ids).</summary>
    public static void MakeFriends(JObject data, string account1, string account2)
    {
        Func<string, long> platform = a => (long)data["Credentials"].First(c => (string)c["Account"] == a)["Pelnerix"];
        ((JArray)data["Relations"]).Add(new JObject { ["From"] = platform(account1), ["To"] = platform(account2), ["State"] = "FRIEND" });
    }

    /// <summary>Moves every garden mission of the store so that it ended an hour ago.</summary>
    public static void EndMissions(JObject data)
    {
        foreach (JObject mission in data["Missions"].Cast<JObject>())
        {
            DateTime start = DateTime.Parse((string)mission["Date"]);
            DateTime end = DateTime.Parse((string)mission["End"]);
            DateTime newEnd = DateTime.Now.AddHours(-1);
            mission["Date"] = Date(newEnd - (end - start));
            mission["End"] = Date(newEnd);
        }
    }
}
