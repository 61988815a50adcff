/*
 * Drives sign-in from the loading screen to the hub against the in-process server. It checks that
 * the hub shows the server's player, that a failed or refused call leaves the current screen up
 * with a tip, and that closing a Normal screen brings back the one it hid. SignIn repeats the
 * shared start: 2 s of loading, then a Login click.
 */
using UIFrameWork;
using UnityEngine;
using Xunit;

public class HubTests
{
    static void SignIn()
    {
        Game.Start(loading: true);
        Game.Run(2);
        Game.Click("LoginUI/Login", 0.5f);
    }

    [Fact]
    public void SignInFromTheLoadingScreenReachesTheHubWithTheServersPlayer()
    {
        Game.Start(loading: true);
        // The server state is set before any time runs, so the login reply already carries this
        // name and physical.
        Game.Server.State.Name = "曹孟德";
        Game.Server.State.Physical = 77;
        Game.Run(2);
        Assert.True(Game.Active("LoginUI"));
        Game.Click("LoginUI/Login", 0.5f);
        Assert.True(Game.Active("Main_Panel"));
        Assert.False(Game.Active("LoginUI"));
        Assert.Equal("曹孟德", Game.Text("Main_Panel/Name"));
        // Physical shows as current/maximum; only the current part is checked.
        Assert.StartsWith("77/", Game.Text("Main_Panel/Physical"));
        Assert.Equal("x 5000", Game.Text("Main_Panel/Money"));
        // The line-up the server keeps is the client's line-up.
        Assert.Equal(1, Singleton<War_Data>.Instance.ShangZhenIndex[0]);
        Assert.Equal("100001", Jump.Tool.CommonUtil.getUserisCode());
        // One button per story level, named by its section.
        Transform levels = Game.Find("Main_Panel/LevelView/Content").transform;
        // Content holds one child more than there are sections, and the first section's label is
        // read from child 1.
        Assert.Equal(Global_Data.Instance.SectionList.Count + 1, levels.childCount);
        Assert.Equal(Global_Data.Instance.SectionList[0].Name, levels.GetChild(1).GetChild(0).GetComponent<UnityEngine.UI.Text>().text);
        Game.NoErrors();
    }

    [Fact]
    public void AFailedCallShowsATipAndTheScreenStays()
    {
        // With server: false, base_url points at a free port where nothing listens, so the login
        // call fails.
        Game.Start(loading: true, server: false);
        Game.Run(2);
        Game.Click("LoginUI/Login", 0.5f);
        Assert.True(Game.Active("LoginUI"));
        Assert.False(Game.Active("Main_Panel"));
        Assert.True(Game.Active("Tips"));
        Assert.Contains(Game.Logs, l => l.StartsWith("Tips: "));
        // The tip hides itself within the 2.5 s that follow.
        Game.Run(2.5f);
        Assert.False(Game.Active("Tips"));
    }

    [Fact]
    public void ARefusedCallShowsTheServersMessageAndTheHubStays()
    {
        SignIn();
        // With physical at 0 the server refuses entry. The client then sets no log id and the
        // server deducts nothing.
        Game.Server.State.Physical = 0;
        // Level buttons are named by their section's Id.
        Game.Click("Main_Panel/LevelView/Content/" + Global_Data.Instance.SectionList[0].Id, 0.5f);
        Assert.True(Game.Active("Main_Panel"));
        Assert.True(Game.Active("Tips"));
        Assert.NotEqual("", Game.Text("Tips/Text"));
        Assert.Null(Singleton<War_Data>.Instance.levelLogId);
        Assert.Equal(0, Game.Server.State.Physical);
    }

    [Fact]
    public void ClosingANormalScreenBringsBackTheOneItHid()
    {
        SignIn();
        GameObject login = Game.Find("LoginUI");
        GameObject hub = Game.Find("Main_Panel");
        var closed = new System.Collections.Generic.List<string>();
        // CloseUI passes the closed screen's name to its callback.
        hub.GetComponent<BaseUI>().CloseUI(s => closed.Add(s));
        Assert.Equal(new[] { "Main_Panel" }, closed);
        Assert.True(login.activeSelf);
        Assert.False(hub.activeSelf);
        // Without restore nothing comes back.
        UIManager.instance.ShowUI("Main_Panel");
        Assert.False(login.activeSelf);
        hub.GetComponent<BaseUI>().CloseUI(s => { }, false);
        Assert.False(login.activeSelf);
    }
}
