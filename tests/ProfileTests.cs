/*
 * Checks the profile screen and its rename, head, settings, language, privacy and admin flows
 * against the in-process server. SignIn can pass an earlier run's saved-data folder, so a second
 * run reads what the first saved. Type sets an InputField's text in one assignment. Tipped matches
 * a whole log line, prefixed "Tips: ", as the tip writes it. Results are checked on screen, in
 * Global_Data and in the server's PlayerState.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProfileTests
{
    /// <summary>
    /// A null data gives a new saved-data folder; a path reuses an earlier run's.
    /// </summary>
    static void SignIn(string data = null)
    {
        Game.Start(loading: true, data: data);
        Game.Run(2);
        Game.Click("LoginUI/Login", 0.5f);
    }

    static void Type(string path, string text) => Game.Find(path).GetComponent<InputField>().text = text;

    /// <summary>
    /// Exact match on an entire log entry, not a substring.
    /// </summary>
    static bool Tipped(string msg) => Game.Logs.Contains("Tips: " + msg);

    [Fact]
    public void TheProfileShowsTheServersPlayer()
    {
        Game.Start(loading: true);
        // All of this is set before loading runs, so the login reply carries it.
        var s = Game.Server.State;
        s.Name = "曹孟德";
        s.Gold = 123456;
        s.Level = 4;
        s.Tip[0] = 3;
        s.Commander[0] = 7;
        s.GeneralPositionCount = 3;
        s.LastLevelId = 2;
        s.LastSection = 2;
        s.StoryScores[2] = 3;
        Game.Run(2);
        Game.Click("LoginUI/Login", 0.5f);
        Game.Click("Main_Panel/Mine", 0.5f);

        Assert.True(Game.Active("Mine_Panel"));
        Assert.False(Game.Active("Main_Panel"));
        Assert.Equal("曹孟德", Game.Text("Mine_Panel/PlayerDataKuang/Name"));
        Assert.Equal("4", Game.Text("Mine_Panel/PlayerDataKuang/Level/Text"));
        // In these asserts 123456 shows as x 12w and 100000 as x 10w, while 50000 shows in full.
        Assert.Equal("x 12w", Game.Text("Mine_Panel/MoneyKuang/AllAsset/Money"));
        Assert.Equal("x 3", Game.Text("Mine_Panel/MoneyKuang/AllAsset/Tips1"));
        // commander1 is shown second (the code stores it at index 1).
        Assert.Equal("x 7", Game.Text("Mine_Panel/MoneyKuang/AllAsset/Commander2"));
        // Line-up: 劉備 in slot 1, slots 2-3 open and empty, 4-6 locked.
        Assert.Equal("劉備", Game.Text("Mine_Panel/WuJiangDataKuang/AllWuJiang/0/IconAll/Icon/NameBg/Text"));
        Assert.Equal("Lv.1", Game.Text("Mine_Panel/WuJiangDataKuang/AllWuJiang/0/IconAll/Icon/LevelBg/Text"));
        // With GeneralPositionCount 3, slot index 2 is open and empty and index 3 is locked.
        Assert.True(Game.Active("Mine_Panel/WuJiangDataKuang/AllWuJiang/2/NoShangzhen"));
        Assert.False(Game.Active("Mine_Panel/WuJiangDataKuang/AllWuJiang/2/IconAll"));
        Assert.True(Game.Active("Mine_Panel/WuJiangDataKuang/AllWuJiang/3/Logic"));
        // Story and biography progress.
        Assert.Equal("進度：黃巾之亂", Game.Text("Mine_Panel/GameKuang/GameView/Content/FenZheng/JinDu"));
        Assert.Equal("3/3", Game.Text("Mine_Panel/GameKuang/GameView/Content/FenZheng/Star"));
        Assert.Equal("進度：孫權傳", Game.Text("Mine_Panel/GameKuang/GameView/Content/LieZhuan/JinDu"));

        // The story row leads back to the hub.
        Game.Click("Mine_Panel/GameKuang/GameView/Content/FenZheng");
        // The story row's click closes the profile and shows the hub.
        Assert.True(Game.Active("Main_Panel"));
        Assert.False(Game.Active("Mine_Panel"));
        Game.NoErrors();
    }

    [Fact]
    public void ARenameIsFreeOnceThenCosts100000()
    {
        Game.Start(loading: true);
        // Gold is set before login so both renames can be paid for.
        Game.Server.State.Gold = 150000;
        Game.Run(2);
        Game.Click("LoginUI/Login", 0.5f);
        Game.Click("Main_Panel/Mine", 0.5f);
        Game.Click("Mine_Panel/PlayerDataKuang/NameButton", 0.5f);
        // The first rename shows the free badge and hides the head panel.
        Assert.True(Game.Active("MineChange_Panel/NameKuang/Free"));
        Assert.False(Game.Active("MineChange_Panel/HeadKuang"));
        Type("MineChange_Panel/NameKuang/InputField", "孫仲謀");
        Game.Click("MineChange_Panel/NameKuang/SureButton", 0.5f);
        Assert.Equal("孫仲謀", Game.Server.State.Name);
        Assert.False(Game.Active("MineChange_Panel"));
        // The free rename takes no gold.
        Assert.Equal(150000, Game.Server.State.Gold);

        // The second time the badge says 100000 and the random-name button fills the field.
        Game.Click("Mine_Panel/PlayerDataKuang/NameButton", 0.5f);
        // The second time the fee badge shows, and the placeholder holds the current name.
        Assert.True(Game.Active("MineChange_Panel/NameKuang/TenW"));
        Assert.Equal("孫仲謀", Game.Text("MineChange_Panel/NameKuang/InputField/Placeholder"));
        Game.Click("MineChange_Panel/NameKuang/RandomButton");
        string random = Game.Find("MineChange_Panel/NameKuang/InputField").GetComponent<InputField>().text;
        // The random name is two or three characters long.
        Assert.InRange(random.Length, 2, 3);
        Game.Click("MineChange_Panel/NameKuang/SureButton", 0.5f);
        Assert.Equal(random, Game.Server.State.Name);
        // The fee is taken on both sides: 150000 - 100000 = 50000.
        Assert.Equal(50000, Game.Server.State.Gold);
        Assert.Equal(50000, Global_Data.Instance.myMoney);

        Game.Click("Mine_Panel/Back");
        // The hub shows the new name after coming back from the profile.
        Assert.Equal(random, Game.Text("Main_Panel/Name"));
        Game.Click("Main_Panel/Mine", 0.5f);
        Assert.Equal(random, Game.Text("Mine_Panel/PlayerDataKuang/Name"));
        Assert.Equal("x 50000", Game.Text("Mine_Panel/MoneyKuang/AllAsset/Money"));
        Game.NoErrors();
    }

    [Fact]
    public void AnOwnedGeneralBecomesTheHead()
    {
        SignIn();
        Game.Click("Main_Panel/Mine", 0.5f);
        Game.Click("Mine_Panel/PlayerDataKuang/HeadButton", 0.5f);
        Assert.False(Game.Active("MineChange_Panel/NameKuang"));
        Assert.True(Game.Active("MineChange_Panel/HeadKuang/HeadView/Content/0/Selected"));
        Game.Click("MineChange_Panel/HeadKuang/HeadView/Content/3");
        Assert.Equal("Lv.1", Game.Text("MineChange_Panel/HeadKuang/SelectHead/Level"));
        Game.Click("MineChange_Panel/HeadKuang/HeadSureButton", 0.5f);
        Assert.Equal("3", Game.Server.State.Icon);
        Assert.Equal("3", Global_Data.Instance.Icon);
        Assert.True(Game.Active("MineChange_Panel/HeadKuang/HeadView/Content/3/Selected"));
        Assert.False(Game.Active("MineChange_Panel/HeadKuang/HeadView/Content/0/Selected"));
        Game.NoErrors();
    }

    [Fact]
    public void ASettingIsSavedAndReadBackAfterARestart()
    {
        SignIn();
        string content = "Setting_Panel/All_Toggle/Viewport/Content/";
        Game.Click("Main_Panel/Setting");
        Assert.False(Game.Active("Main_Panel"));
        // Default toggles: 7 on, 1 off. Clicking each flips it, which sets isShowColor and clears
        // isAcoustics.
        Assert.True(Game.Find(content + "7").GetComponent<Toggle>().isOn);
        Assert.False(Game.Find(content + "1").GetComponent<Toggle>().isOn);
        Game.Click(content + "1");
        Game.Click(content + "7");
        Assert.True(Global_Data.Instance.isShowColor);
        Assert.False(Global_Data.Instance.isAcoustics);
        Game.Click("Setting_Panel/Titel/return_Button");
        Assert.True(Game.Active("Main_Panel"));
        Game.Click("Main_Panel/Mine", 0.5f);
        Game.Click("Mine_Panel/PlayerDataKuang/NameButton", 0.5f);
        Type("MineChange_Panel/NameKuang/InputField", "whosyourdaddy");
        // Entering the code word as a name turns admin mode on, which must survive into the next
        // run.
        Game.Click("MineChange_Panel/NameKuang/SureButton", 0.5f);

        // A new run on the same saved data: sound stays off and admin mode on from the start.
        SignIn(Engine.PersistentDataPath);
        // SignIn was given Engine.PersistentDataPath as read before Game.Start replaced it, so
        // this run loads the first run's saved data.
        Assert.False(Global_Data.Instance.isAcoustics);
        Game.Click("Main_Panel/Mine", 0.5f);
        Assert.True(Game.Active("Mine_Panel/GMKuangButton"));
        Game.Click("Mine_Panel/Back", 0.5f);
        Game.Click("Main_Panel/Setting");
        // The saved toggle states come back on the settings screen as well.
        Assert.True(Game.Find(content + "1").GetComponent<Toggle>().isOn);
        Assert.False(Game.Find(content + "7").GetComponent<Toggle>().isOn);
        Assert.False(Global_Data.Instance.isAcoustics);
        Game.NoErrors();
    }

    [Fact]
    public void TheLanguageDialogRelabelsTheSettings()
    {
        SignIn();
        Game.Click("Main_Panel/Setting");
        string content = "Setting_Panel/All_Toggle/Viewport/Content/";
        // English is the default, since Game.Start clears GAME_LANGUAGE before each run.
        Assert.Equal("Settings", Game.Text("Setting_Panel/Titel/Name"));
        Assert.Equal("English", Game.Text(content + "Language/Value"));
        // The dropdown lives inside the dialog and can be found while the dialog is hidden.
        Dropdown dropdown = Game.Find("Setting_Panel/BG/ErrorBG/Dropdown").GetComponent<Dropdown>();

        // Close leaves the language as it was.
        Game.Click(content + "Language/Button");
        Assert.True(Game.Active("Setting_Panel/BG"));
        // Close discards the choice of 2, so the labels stay English.
        Assert.Equal(0, dropdown.value);
        dropdown.value = 2;
        Game.Click("Setting_Panel/BG/ErrorBG/Close");
        Assert.False(Game.Active("Setting_Panel/BG"));
        Assert.Equal("Settings", Game.Text("Setting_Panel/Titel/Name"));

        Game.Click(content + "Language/Button");
        // Choosing 1 and confirming relabels the title, the rows and the dialog's own button.
        dropdown.value = 1;
        Game.Click("Setting_Panel/BG/ErrorBG/Sure");
        Assert.False(Game.Active("Setting_Panel/BG"));
        Assert.Equal("設置", Game.Text("Setting_Panel/Titel/Name"));
        Assert.Equal("中文", Game.Text(content + "Language/Value"));
        Assert.Equal("隱私政策", Game.Text(content + "Privacy/Title"));
        Assert.Equal("音效", Game.Text(content + "7/Title"));
        Assert.Equal("確定", Game.Text("Setting_Panel/BG/ErrorBG/Sure/Text"));
        // The rows are rebuilt, not added: still seven toggles.
        Assert.Equal(7, Game.Find("Setting_Panel").GetComponentsInChildren<Toggle>(true).Length);
        // The choice is stored in PlayerPrefs under systemLanguage.
        Assert.Equal("Chinese", PlayerPrefs.GetString("systemLanguage"));
        Game.NoErrors();
    }

    [Fact]
    public void ThePrivacyPageOpensInTheWebViewAndCloses()
    {
        SignIn();
        Game.Click("Main_Panel/Setting");
        // No time runs after this click, so the loading indicator is still up at the next check;
        // it is gone 0.2 s later.
        Engine.Click(Game.Find("Setting_Panel/All_Toggle/Viewport/Content/Privacy/Button"));
        Assert.True(Game.Active("PrivacyUI"));
        Assert.False(Game.Active("Setting_Panel"));
        Assert.True(Game.Active("PrivacyUI/loading"));
        UniWebView web = Game.Find("PrivacyUI/webview").GetComponent<UniWebView>();
        // The web view is given the privacy page address and shown at once.
        Assert.Equal("https://www.wjx.cn/vj/YHs0QVy.aspx", web.Url);
        Assert.True(web.Shown);
        Game.Run(0.2f);
        Assert.False(Game.Active("PrivacyUI/loading"));

        Game.Click("PrivacyUI/Titel/RetBtn");
        Assert.False(Game.Active("PrivacyUI"));
        Assert.True(Game.Active("Setting_Panel"));
        // Returning removes the UniWebView component but keeps the webview object.
        Assert.Null(Game.Find("PrivacyUI/webview").GetComponent<UniWebView>());
        Game.NoErrors();
    }

    [Fact]
    public void TheProfileRefusesEmptyNamesLockedHeadsAndHidesTheAdminPanel()
    {
        SignIn();
        // General 4 is added at level 1 after sign-in, so it is owned but below the level its head
        // needs.
        Game.Server.State.AddGeneral(4, 1);
        Game.Click("Main_Panel/Mine", 0.5f);
        // Without admin mode, neither the admin button nor the code is shown.
        Assert.False(Game.Active("Mine_Panel/GMKuangButton"));
        Assert.False(Game.Active("Mine_Panel/PlayerDataKuang/Code"));
        // Below level 3 the line-up screen stays shut.
        Game.Click("Mine_Panel/WuJiangDataKuang/ChangeWuJiang");
        Assert.True(Tipped("該功能3級解鎖"));
        Assert.True(Game.Active("Mine_Panel"));

        Game.Click("Mine_Panel/PlayerDataKuang/NameButton", 0.5f);
        // An empty name is refused and the rename screen stays open.
        Game.Click("MineChange_Panel/NameKuang/SureButton", 0.5f);
        Assert.True(Tipped("輸入內容為空"));
        Assert.True(Game.Active("MineChange_Panel"));
        // More than 18 UTF-8 bytes is cut back to 18.
        Type("MineChange_Panel/NameKuang/InputField", "一二三四五六七");
        // Each of these characters is 3 UTF-8 bytes, so seven make 21; the field keeps six, which
        // is 18 bytes.
        Assert.Equal("一二三四五六", Game.Find("MineChange_Panel/NameKuang/InputField").GetComponent<InputField>().text);
        // Nothing was confirmed, so the server keeps the default name.
        Assert.Equal("主公", Game.Server.State.Name);
        Game.Click("MineChange_Panel/Back");

        // 呂布 is owned at level 1 but his head needs 2; 趙雲 is not owned.
        Game.Click("Mine_Panel/PlayerDataKuang/HeadButton", 0.5f);
        foreach (string head in new[] { "4", "5" })
        {
            // Clearing the log before each try makes Tipped see only this attempt's tip.
            Game.Logs.Clear();
            Game.Click("MineChange_Panel/HeadKuang/HeadView/Content/" + head);
            Game.Click("MineChange_Panel/HeadKuang/HeadSureButton", 0.5f);
            Assert.True(Tipped("該頭像尚未解鎖"));
        }
        // The head selected last shows its unlock requirement.
        Assert.Equal("武將3級解鎖", Game.Text("MineChange_Panel/HeadKuang/SelectHead/Tips"));
        // Both refusals leave the head at "0" on the server and the client.
        Assert.Equal("0", Game.Server.State.Icon);
        Assert.Equal("0", Global_Data.Instance.Icon);
        Game.NoErrors();
    }

    [Fact]
    public void TheCodeWordSwitchesAdminModeWhosePanelReachesTheServer()
    {
        SignIn();
        Game.Click("Main_Panel/Mine", 0.5f);
        Game.Click("Mine_Panel/PlayerDataKuang/NameButton", 0.5f);
        Type("MineChange_Panel/NameKuang/InputField", "whosyourdaddy");
        Game.Click("MineChange_Panel/NameKuang/SureButton", 0.5f);
        // The code word toggles canLogic instead of renaming.
        Assert.True(Global_Data.Instance.canLogic);
        Assert.Equal("主公", Game.Server.State.Name);
        Game.Click("MineChange_Panel/Back");
        Game.Click("Mine_Panel/Back");
        Game.Click("Main_Panel/Mine", 0.5f);
        // With admin mode on, the profile shows the player's code, the same value the hub test
        // reads through getUserisCode.
        Assert.Equal("100001", Game.Text("Mine_Panel/PlayerDataKuang/Code"));

        Game.Click("Mine_Panel/GMKuangButton");
        Game.Click("Mine_Panel/GMKuang/AddWuJiang", 0.5f);
        // Empty id and count fields are refused with a tip.
        Assert.True(Tipped("输入信息不能为空"));
        Type("Mine_Panel/GMKuang/WuJiangId", "5");
        Type("Mine_Panel/GMKuang/WuJiangNum", "2");
        Game.Click("Mine_Panel/GMKuang/AddWuJiang", 0.5f);
        // Two of general 5 are added on the server.
        Assert.Equal(2, Game.Server.State.Generals[5].Count);
        Game.Click("Mine_Panel/GMKuang/AddMoney", 0.5f);
        // AddMoney gives a total of 100000, shown in the 10w form.
        Assert.Equal("x 10w", Game.Text("Mine_Panel/MoneyKuang/AllAsset/Money"));
        Type("Mine_Panel/GMKuang/SuperCode", "888888");
        Game.Click("Mine_Panel/GMKuang/SendCode", 0.5f);
        // 5 from the welfare, 10 from the code.
        Assert.Equal("x 15", Game.Text("Mine_Panel/MoneyKuang/AllAsset/Tips1"));
        // These two buttons set the server's AllStory and AllLieZhuan flags.
        Game.Click("Mine_Panel/GMKuang/AllGuan", 0.5f);
        Game.Click("Mine_Panel/GMKuang/AllLieZhuan", 0.5f);
        Assert.True(Game.Server.State.AllStory && Game.Server.State.AllLieZhuan);
        Game.Click("Mine_Panel/GMKuang/GMBack");
        Assert.False(Game.Active("Mine_Panel/GMKuang"));

        // The word again switches it off.
        Game.Click("Mine_Panel/PlayerDataKuang/NameButton", 0.5f);
        Type("MineChange_Panel/NameKuang/InputField", "whosyourdaddy");
        Game.Click("MineChange_Panel/NameKuang/SureButton", 0.5f);
        // A second entry of the code word turns admin mode off again.
        Assert.False(Global_Data.Instance.canLogic);
        Game.NoErrors();
    }
}
