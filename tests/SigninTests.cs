/*
 * Checks sign-in, account loading and saving across separate runs of the game host that share a
 * data folder. Results are read back from the server's JSON store and from the phone's protobuf
 * save files. Guest is the shortest path through guest sign-in and Hatch taps the egg four times,
 * and tests prefix these to their own scripts. Server, OnlyAccount and LocalAccount read state
 * between runs, and WriteLocalAccount changes the phone's save before the next start. A third
 * argument to HostRun.Run names a server folder that several phone folders share.
 */
using System;
using System.IO;
using System.Linq;
using com.evlefen.LocalSave;
using Google.Protobuf;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>Issues 3 and 4: sign-in, account load and saving with the servers' stand-in; a new pet.</summary>
public class SigninTests
{
    /// <summary>
    /// Creates a guest, accepts, and dismisses the message that follows.
    /// </summary>
    private const string Guest = "click CreateGuestButton\nclick AcceptButton\nclick OK\n";
    /// <summary>
    /// Four taps at the screen centre, 540 by 960, three seconds apart, then five seconds for the
    /// hatch to finish.
    /// </summary>
    private const string Hatch = "click Bubble\ntap 540 960\nwait 3\ntap 540 960\nwait 3\ntap 540 960\nwait 3\ntap 540 960\nwait 5\n";

    private static JObject Server(string folder)
    {
        return JObject.Parse(File.ReadAllText(Path.Combine(folder, "server.json")));
    }

    private static JObject OnlyAccount(string folder)
    {
        // Single throws unless exactly one account is stored, so every use of it also checks that
        // no second account was made.
        return (JObject)((JObject)Server(folder)["Accounts"]).Properties().Single().Value;
    }

    /// <summary>
    /// The account as last saved on the phone. Saves sent close together reach the server in any order;
    /// the phone's file keeps the last one.
    /// </summary>
    internal static PbLocalSave.Types.PbAccount LocalAccount(string folder)
    {
        // account.sav holds one serialized PbAccount message.
        return PbLocalSave.Types.PbAccount.Parser.ParseFrom(File.ReadAllBytes(Path.Combine(folder, "account.sav")));
    }

    private static void WriteLocalAccount(string folder, PbLocalSave.Types.PbAccount account)
    {
        // The whole file is replaced with the new message.
        File.WriteAllBytes(Path.Combine(folder, "account.sav"), account.ToByteArray());
    }

    [Fact]
    public void GuestPlaysThenSignsInByItselfAtTheNextStart()
    {
        string data = HostRun.NewDataFolder();
        string first = HostRun.Run(Guest + "ls TutorialSceneHandler\n", data);
        // The guest sign-in leaves a "cgu" entry in the player preferences.
        Assert.Contains("\"cgu\"", File.ReadAllText(Path.Combine(data, "playerprefs.json")));
        Assert.Contains("scene: Scenes/Tutorial", first);
        Assert.Contains("TofuButton [button]", first);
        JObject account = OnlyAccount(data);
        Assert.Equal(100, (int)account["Gold"]);
        Assert.Equal(10, (int)account["Gems"]);
        Assert.True(File.Exists(Path.Combine(data, "account.sav")));

        // The second start begins with a harmless command that gives the automatic sign-in time to
        // run. It must refresh the guest key without ever loading the login scene.
        string second = HostRun.Run("network on\nls TutorialSceneHandler\n", data);
        Assert.Contains("[LOGIN GLOBAL] Refresh Guest ApiKey", second);
        Assert.DoesNotContain("Loading scene : Login", second);
        Assert.Contains("scene: Scenes/EggCreation", second);
        // Still one account, so the restart reused the guest's account instead of making another.
        Assert.Single(((JObject)Server(data)["Accounts"]).Properties());
    }

    [Fact]
    public void AccountLoginRegistersALoginThenRefusesAWrongPassword()
    {
        // Each run uses a fresh phone folder, so only the shared server folder remembers the login
        // between runs.
        string server = HostRun.NewDataFolder();
        string first = HostRun.Run("type PelnerixLogin alice\ntype PelnerixPassword secret\nclick PelnerixConnectButton\nls\n",
            HostRun.NewDataFolder(), server);
        Assert.Contains("scene: Scenes/Tutorial", first);

        string wrong = HostRun.Run("type PelnerixLogin alice\ntype PelnerixPassword wrong\nclick PelnerixConnectButton\nls\nclick OK\nls\n",
            HostRun.NewDataFolder(), server);
        // Index 1 is the first listing, with the error box, and index 2 is the listing after OK.
        // Index 0 is everything before the first scene header.
        string[] listings = wrong.Split("scene: ");
        Assert.StartsWith("Scenes/Login", listings[1]);
        Assert.Contains("Message \"Wrong login or password.\"", listings[1]);
        Assert.StartsWith("Scenes/Login", listings[2]);
        Assert.DoesNotContain("GenericLoadingCanvas(Clone)", listings[2]);

        string again = HostRun.Run("type PelnerixLogin alice\ntype PelnerixPassword secret\nclick PelnerixConnectButton\nls\n",
            HostRun.NewDataFolder(), server);
        // The login made by the first run is loaded again. Its tutorial was shown already, so it
        // goes to egg creation.
        Assert.Contains("scene: Scenes/EggCreation", again);
        Assert.Single(((JObject)Server(server)["Accounts"]).Properties());
    }

    [Fact]
    public void GoogleAndFacebookSignInLoadTheirAccount()
    {
        foreach (string button in new[] { "ConnectGoogleButton", "ConnectFacebookButton" })
        {
            // Each button gets a data folder of its own, so each sign-in makes its own single
            // account.
            string data = HostRun.NewDataFolder();
            string output = HostRun.Run("click " + button + "\nls\n", data);
            Assert.Contains("[LOAD NETWORK] MenkoiGet", output);
            Assert.DoesNotContain("LoadingError", output);
            Assert.Contains("scene: Scenes/Tutorial", output);
            Assert.Equal(100, (int)OnlyAccount(data)["Gold"]);
        }
    }

    [Fact]
    public void OfflineStartMakesALocalAccountThenLoadsIt()
    {
        string data = HostRun.NewDataFolder();
        // Switches the network off, tries a guest sign-in and answers YES to offline play.
        const string offline = "network off\nclick CreateGuestButton\nclick AcceptButton\nclick OK\nls MessageBox\nclick YES\n";
        // Only the first offline start asks for an account name.
        string first = HostRun.Run(offline + "ls MessageBox\ntype name Bob\nclick OK\nls\n", data);
        Assert.Contains("Message \"No connection. Do you want to play offline?\"", first);
        Assert.Contains("Message \"Create your account\"", first);
        Assert.Contains("scene: Scenes/Tutorial", first);
        var account = LocalAccount(data);
        Assert.Equal("Bob", account.Name);
        Assert.Equal(100, account.Gold);
        Assert.Equal(10, account.Gems);

        // Tutorial 0 was shown, so the saved account without a pet now goes to egg creation.
        string second = HostRun.Run(offline + "ls\n", data);
        Assert.DoesNotContain("Create your account", second);
        Assert.Contains("scene: Scenes/EggCreation", second);
        Assert.Equal("Bob", LocalAccount(data).Name);
    }

    [Fact]
    public void TheLocalSaveWinsOnlyWhenSavedLater()
    {
        string data = HostRun.NewDataFolder();
        HostRun.Run(Guest, data);

        var account = LocalAccount(data);
        account.Name = "Later";
        account.Gold = 555;
        // A save date a day ahead makes the phone's save the newer one. After the next start, the
        // server must hold its gold and name.
        account.SaveDate = DateTime.Now.AddDays(1).ToString("o");
        WriteLocalAccount(data, account);
        // Two commands only give the start time to settle and sync.
        HostRun.Run("network on\nnetwork on\n", data);
        Assert.Equal(555, (int)OnlyAccount(data)["Gold"]);
        Assert.Equal("Later", (string)OnlyAccount(data)["Name"]);

        account = LocalAccount(data);
        account.Gold = 1;
        // A save date long in the past makes the server's copy win. It keeps 555 and also
        // overwrites the phone's file back to 555.
        account.SaveDate = new DateTime(2000, 1, 1).ToString("o");
        WriteLocalAccount(data, account);
        HostRun.Run("network on\nnetwork on\n", data);
        Assert.Equal(555, (int)OnlyAccount(data)["Gold"]);
        Assert.Equal(555, LocalAccount(data).Gold);
    }

    [Fact]
    public void AnExpiredSessionSignsInAgain()
    {
        string data = HostRun.NewDataFolder();
        // The server is seeded with a three second session lifetime before the first run.
        File.WriteAllText(Path.Combine(data, "server.json"), "{\"SessionLifetimeSeconds\": 3}");
        // Each command lets the game settle for at least 60 ms of real time: 60 of them outlast the session.
        string idle = string.Concat(Enumerable.Repeat("network on\n", 60));
        string output = HostRun.Run(Guest + idle + "click TofuButton\ntype PetName Mochi\nclick ValidateButton\nls MessageBox\nclick OK\nls\n", data);
        // The output is split at each command prompt, so each piece starts with the command text.
        string[] steps = output.Split("\n> ");
        string box = steps.First(s => s.StartsWith("ls MessageBox"));
        Assert.Contains("Message \"Your session has expired. Please sign in again.\"", box);
        string after = steps.Last();
        Assert.StartsWith("ls", after);
        Assert.Contains("scene: Scenes/Login", after);
        // Two sessions, the first and the one made after signing in again. The expired request
        // made no pet; "?.First" is null whether Pets is missing or empty.
        Assert.Equal(2, ((JObject)Server(data)["Sessions"]).Count);
        Assert.Null(Server(data)["Pets"]?.First);
    }

    [Fact]
    public void CreateAccountAndForgotPasswordOpenTheWebView()
    {
        // Steps: 1 is the create-account click, which loads a page; 2 lists the web view; 4 is the
        // listing after closing it; 5 is the forgot-password click.
        string output = HostRun.Run("click CreateAccountButton\nls WebView(Clone)\nclick CloseButton\nls\nclick ForgotPasswordButton\nquit\n");
        string[] steps = output.Split("\n> ");
        Assert.Contains("CallOnLoaded[https://www.gamestudio.example/account/create]", steps[1]);
        Assert.Contains("CloseButton [button]", steps[2]);
        Assert.DoesNotContain("WebView(Clone)", steps[4]);
        Assert.Contains("CallOnLoaded[", steps[5]);
        // The forgot-password page is a different address from the create-account one.
        Assert.DoesNotContain("account/create", steps[5]);
    }

    [Fact]
    public void TheFirstPetHatchesInTheTutorial()
    {
        string data = HostRun.NewDataFolder();
        string output = HostRun.Run(Guest + "ls Tutos\nclick Bubble\nclick TofuButton\ntype PetName Mochi\nclick ValidateButton\nls Tutos\n"
            + Hatch + "ls Tutos\nclick Bubble\nls InGameUIController\n", data);
        Assert.Contains("Welcome! Choose the breed of your pet and give it a name.", output);
        Assert.Contains("Here is your egg! Tap it to help it hatch.", output);
        // This is the last of the egg tap animations that Hatch plays through.
        Assert.Contains("sequence = Touche_Oeuf04", output);
        Assert.Contains("Mochi is born! Take good care of it.", output);
        Assert.Contains("scene: Scenes/main", output);
        Assert.Contains("PetNameText \"Mochi\"", output);
        JObject server = Server(data);
        JObject pet = (JObject)((JObject)server["Pets"]).Properties().Single().Value;
        Assert.Equal("Mochi", (string)pet["Creation"]["Name"]);
        Assert.Equal(0, (int)pet["Creation"]["Breed"]);
        // Tutorial 0 is recorded on the server account once the pet is born.
        Assert.Contains(0, OnlyAccount(data)["Tutorials"].Select(t => (int)t));
        Assert.True(File.Exists(Path.Combine(data, "pet.sav")));

        // With a pet saved, the next start goes straight to the main scene.
        Assert.Contains("scene: Scenes/main", HostRun.Run("network on\nls Pet\n", data));
    }

    [Fact]
    public void ALaterPetHatchesInEggCreation()
    {
        string data = HostRun.NewDataFolder();
        HostRun.Run(Guest, data);
        string output = HostRun.Run("ls EggCreationSceneHandler\nclick DragonButton\nclick RandomNameButton\nclick ValidateButton\n"
            + "ls EggCreationSceneHandler\ntap 540 960\nwait 3\ntap 540 960\nwait 3\ntap 540 960\nwait 3\ntap 540 960\nwait 8\nls Pet\n", data);
        Assert.Contains("scene: Scenes/EggCreation", output);
        // Validate stays disabled in the first listing, before a breed and a name are chosen.
        Assert.Contains("ValidateButton [button, not interactable]", output);
        Assert.Contains("dragon_egg(Clone)", output);
        Assert.Contains("scene: Scenes/main", output);
        JObject pet = (JObject)((JObject)Server(data)["Pets"]).Properties().Single().Value;
        // The dragon button gives breed 3; the random name button must have filled in a name.
        Assert.Equal(3, (int)pet["Creation"]["Breed"]);
        Assert.False(string.IsNullOrEmpty((string)pet["Creation"]["Name"]));
        Assert.Contains("scene: Scenes/main", HostRun.Run("network on\nls Pet\n", data));
    }
}
