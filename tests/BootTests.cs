/*
 * Drives the game through HostRun.Run, which takes newline-separated commands and returns the
 * printed text, and checks the login screen's listing, the connect button's state and the quit
 * prompt.
 */
using Xunit;

/// <summary>Issue 2: the game boots to its login screen; the connect button and the quit box.</summary>
public class BootTests
{
    [Fact]
    public void BootsToTheLoginScreen()
    {
        string output = HostRun.Run("ls\n");
        Assert.Contains("scene: Scenes/Login", output);
        foreach (string button in new[] { "ConnectGoogleButton", "ConnectFacebookButton", "CreateGuestButton", "CreateAccountButton", "ForgotPasswordButton" })
        {
            Assert.Contains(button + " [button]", output);
        }
        // With both fields empty, the connect button is listed but not interactable.
        Assert.Contains("PelnerixConnectButton [button, not interactable]", output);
        Assert.Contains("PelnerixLogin input \"\"", output);
        Assert.Contains("PelnerixPassword input \"\"", output);
    }

    [Fact]
    public void ConnectButtonNeedsLoginAndPassword()
    {
        string output = HostRun.Run("type PelnerixLogin player\nls LoginSceneHandler\ntype PelnerixPassword secret\nls LoginSceneHandler\ntype PelnerixLogin \nls LoginSceneHandler\n");
        // Each ls of the handler prints the scene header once, so three listings split into four
        // pieces, and piece 0 is what came before the first ls.
        string[] listings = output.Split("scene: Scenes/Login");
        Assert.Equal(4, listings.Length);
        Assert.Contains("PelnerixConnectButton [button, not interactable]", listings[1]);
        Assert.Contains("PelnerixConnectButton [button]", listings[2]);
        Assert.Contains("PelnerixConnectButton [button, not interactable]", listings[3]);
    }

    [Fact]
    public void BackAsksBeforeQuitting()
    {
        // Splitting on the prompt puts each command's echo at the start of a piece, so steps[n] is
        // the output of the nth command: steps[2] is the first ls MessageBox, and steps[4] is the
        // ls after NO.
        string[] steps = HostRun.Run("key Escape\nls MessageBox\nclick NO\nls\nkey Escape\nls MessageBox\nclick YES\nls\n").Split("\n> ");
        Assert.StartsWith("ls MessageBox", steps[2]);
        Assert.Contains("Message \"Do you really want to quit?\"", steps[2]);
        Assert.Contains("YES [button]", steps[2]);
        Assert.Contains("NO [button]", steps[2]);
        Assert.DoesNotContain("Do you really want to quit?", steps[4]);
        Assert.Contains("Message \"Do you really want to quit?\"", steps[6]);
        // YES ends the program: the last ls never runs.
        Assert.Equal(8, steps.Length);
        Assert.StartsWith("click YES", steps[7]);
    }
}
