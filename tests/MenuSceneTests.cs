/*
 * Tests the menu scene through MenuController's public methods. The scene comes from
 * Program.BuildMenuScene, and time passes only through Program.Frames and Engine.Frame at 1/60 s
 * each. Escape is pressed through Input.held, and the online check is routed to loopback servers
 * by replacing the default web proxy. PlayerPrefs and the engine's lists are static, so most tests
 * clear the saved values and rebuild the scene first.
 */
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuSceneTests
{
    /// <summary>
    /// The store address that RateUs and the dialog's rate button are expected to open.
    /// </summary>
    const string Store = "market://details?id=com.example.bombermanblast";

    /// <summary>
    /// Clears saved values so both settings start on and counters start empty, then runs one frame
    /// so Start has run.
    /// </summary>
    static MenuController Menu()
    {
        PlayerPrefs.DeleteAll();
        MenuController menu = Program.BuildMenuScene();
        Program.Frames(1);
        return menu;
    }

    /// <summary>
    /// Rebuilds the scene and presses play the given number of times, returning the last
    /// controller; saved values carry over between plays.
    /// </summary>
    static MenuController Play(int times)
    {
        MenuController menu = null;
        for (int play = 0; play < times; play++)
        {
            menu = Program.BuildMenuScene();
            Program.Frames(1);
            menu.GamePlay();
        }
        return menu;
    }

    // One press of Escape, held for the given frames, then let go for a frame.
    static void Escape(int frames = 1)
    {
        // GetKeyDown is true only in the first held frame, since each frame copies held into
        // heldBefore; the frame after clearing records the release, so the next call counts as a
        // new press.
        Input.held.Add(KeyCode.Escape);
        Program.Frames(frames);
        Input.held.Clear();
        Engine.Frame();
    }

    static int WidgetsShown(MenuController menu)
    {
        int shown = 0;
        // Five widgets: 5 means the whole menu is shown, and 0 means all of it is hidden.
        foreach (GameObject widget in new[] { menu.GamePlayButton, menu.GameTitleText, menu.InfoBtn, menu.RateUsBtn, menu.setting.gameObject })
        {
            shown += widget.activeSelf ? 1 : 0;
        }
        return shown;
    }

    static string Sprite(MenuController menu, string button)
    {
        return Program.Get<Button>(menu, button).GetComponent<Image>().sprite.name;
    }

    static string State(MenuController menu, string animator)
    {
        return Program.Get<Animator>(menu, animator).state;
    }

    [Fact]
    public void StartPlaysIdleAnimationsShowsSavedSettingsAndSeedsTheScore()
    {
        PlayerPrefs.DeleteAll();
        MenuController menu = Program.BuildMenuScene();
        // Saved before the first frame, so Start reads music off and a high score of 120.
        GameController.instance.setMusic(0);
        PlayerPrefs.SetInt("HighScore", 120);
        Program.Frames(1);
        Assert.Equal("MusicIdleAnim", State(menu, "musicAnim"));
        Assert.Equal("SoundIdleAnim", State(menu, "soundAnim"));
        Assert.Equal("InformationIdleAnim", State(menu, "infoAnim"));
        Assert.Equal("off", Sprite(menu, "MusicButton"));
        Assert.Equal("on", Sprite(menu, "SoundButton"));
        Assert.Equal(120, UIManager.Score);
    }

    [Fact]
    public void EachFrameMainScoreIsScorePlusLevelScore()
    {
        Menu();
        UIManager.Score = 40;
        UIManager.LevelScore = 7;
        Program.Frames(1);
        // Reset because the statics outlive this test; MainScore was computed in the frame as 40 +
        // 7 = 47.
        UIManager.LevelScore = 0;
        Assert.Equal(47, UIManager.MainScore);
    }

    [Fact]
    public void EscapeClosesTheSettingsElseOpensTheExitPanel()
    {
        MenuController menu = Menu();
        menu.setting.isOn = true;
        // Held for two frames but counted as one press, which only closes the open settings; the
        // next press opens the exit panel and hides all five widgets.
        Escape(2);
        Assert.False(menu.setting.isOn);
        Assert.False(menu.ExitPanel.activeSelf);
        Escape();
        Assert.True(menu.ExitPanel.activeSelf);
        Assert.Equal(0, WidgetsShown(menu));
        menu.ExitNo();
        Assert.False(menu.ExitPanel.activeSelf);
        Assert.Equal(5, WidgetsShown(menu));
        bool quit = false;
        Action onQuit = () => quit = true;
        // Removed again after ExitYes, so the handler does not stay on the static event for later
        // tests.
        Application.quitting += onQuit;
        menu.ExitYes();
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void PlayCountsPlaysAndLoadsTheLoadingScene()
    {
        PlayerPrefs.DeleteAll();
        // Expected IsRateUs after each single play: it counts 3, 2, 1 and then starts over at 3 on
        // the fourth play.
        int[] left = { 3, 2, 1, 3 };
        foreach (int count in left)
        {
            MenuController menu = Play(1);
            Assert.Equal("Loding", Application.loadedLevelName);
            Assert.False(menu.rateUsDialog.activeSelf);
            Assert.Equal(count, PlayerPrefs.GetInt("IsRateUs"));
        }
    }

    [Fact]
    public void OnlineEveryThirdPlayAsksForARatingUntilOneIsRecorded()
    {
        // The proxy is process-wide, so the original is restored in finally.
        IWebProxy proxy = WebRequest.DefaultWebProxy;
        TcpListener portal = LocalServer.Serve("200 OK", "<html>Sign in</html>");
        TcpListener online = LocalServer.Serve("200 OK", "<html itemtype=\"http://schema.org/WebPage\">");
        try
        {
            // A page without the marker counts as no connection.
            WebRequest.DefaultWebProxy = new WebProxy(LocalServer.Address(portal));
            PlayerPrefs.DeleteAll();
            // With the page lacking the marker, four plays from cleared values are expected to
            // show no dialog.
            Assert.False(Play(4).rateUsDialog.activeSelf);

            WebRequest.DefaultWebProxy = new WebProxy(LocalServer.Address(online));
            PlayerPrefs.DeleteAll();
            MenuController menu = Play(4);
            // Online, the fourth play shows the dialog and stays in MenuScene instead of loading
            // the next scene.
            Assert.True(menu.rateUsDialog.activeSelf);
            Assert.Equal("MenuScene", Application.loadedLevelName);
            menu.RateUsfromDialog();
            Assert.Equal(1, PlayerPrefs.GetInt("RateDone1"));
            Assert.Equal("Loding", Application.loadedLevelName);
            // Once a rating is recorded, three more plays are expected to show no dialog.
            Assert.False(Play(3).rateUsDialog.activeSelf);
            Assert.Equal("Loding", Application.loadedLevelName);
        }
        finally
        {
            WebRequest.DefaultWebProxy = proxy;
            portal.Stop();
            online.Stop();
        }
    }

    [Fact]
    public void RateUsOpensTheStoreAndTheDialogLoadsTheLoadingScene()
    {
        MenuController menu = Menu();
        // Cleared so that the assertion sees only this call's address.
        Application.openedURL = null;
        menu.RateUs();
        Assert.Equal(Store, Application.openedURL);
        menu.OpenRateUsDialog();
        Assert.True(menu.rateUsDialog.activeSelf);
        Application.openedURL = null;
        menu.RateUsfromDialog();
        Assert.False(menu.rateUsDialog.activeSelf);
        // Opened directly rather than after plays, the dialog's rate button is expected to leave
        // no RateDone1 key.
        Assert.False(PlayerPrefs.HasKey("RateDone1"));
        Assert.Equal(Store, Application.openedURL);
        Assert.Equal("Loding", Application.loadedLevelName);

        menu = Menu();
        menu.OpenRateUsDialog();
        // Closing the dialog is expected to load the same next scene as rating does.
        menu.CloseRateUsDialog();
        Assert.False(menu.rateUsDialog.activeSelf);
        Assert.Equal("Loding", Application.loadedLevelName);
    }

    [Fact]
    public void TheInfoPanelHidesTheMenuAndEscapeUntilItCloses()
    {
        MenuController menu = Menu();
        menu.setting.isOn = true;
        menu.InforMationPanelOpen();
        // While the information panel is open, this press must neither open the exit panel nor
        // reopen the settings.
        Escape();
        Assert.True(menu.InformationPanel.activeSelf);
        Assert.False(menu.ExitPanel.activeSelf);
        Assert.False(menu.setting.isOn);
        Assert.Equal(0, WidgetsShown(menu));
        menu.InforMationPanelClose();
        Assert.False(menu.InformationPanel.activeSelf);
        Assert.Equal(5, WidgetsShown(menu));
    }

    [Fact]
    public void MoreGamesHidesTheMenuAndEscapeAndOpensAGamesPage()
    {
        MenuController menu = Menu();
        menu.MoreGameOption();
        Escape();
        Assert.False(menu.ExitPanel.activeSelf);
        Assert.Equal(0, WidgetsShown(menu));
        // The given page address is expected to be handed to OpenURL unchanged.
        menu.GameLinkOpen("https://games.example/one");
        Assert.Equal("https://games.example/one", Application.openedURL);
        menu.MoreGameOptionPanelClose();
        Assert.Equal(5, WidgetsShown(menu));
        // After the panel closes, Escape is expected to open the exit panel again.
        Escape();
        Assert.True(menu.ExitPanel.activeSelf);
    }

    [Fact]
    public void SettingsToggleAnimatesStaggeredAndWaitsBeforeItTakesClicks()
    {
        MenuController menu = Menu();
        menu.setting.isOn = true;
        menu.OpenSettingOnOff(0.1f);
        // At 1/60 s a frame, 12 frames are 0.2 s: sound animates first, music follows at 0.4 s,
        // and the toggle takes clicks again from then on.
        Program.Frames(12);
        Assert.Equal("SoundOnAnimation", State(menu, "soundAnim"));
        Assert.Equal("MusicIdleAnim", State(menu, "musicAnim"));
        Assert.False(menu.setting.interactable);
        Program.Frames(12);
        Assert.Equal("MusicOnAnimation", State(menu, "musicAnim"));
        Assert.True(menu.setting.interactable);
        // After 50 frames in all the toggle is expected to be disabled, and after 60 it is
        // expected to be enabled again.
        Program.Frames(26);
        Assert.False(menu.setting.enabled);
        Program.Frames(10);
        Assert.True(menu.setting.enabled);

        menu.setting.isOn = false;
        menu.OpenSettingOnOff(0.1f);
        // Turning off reverses the order: music animates at once, and sound animates 12 frames
        // later.
        Assert.Equal("MusicOnAnimationOff", State(menu, "musicAnim"));
        Program.Frames(12);
        Assert.Equal("SoundOnAnimationOff", State(menu, "soundAnim"));
        Assert.False(menu.setting.interactable);
        Program.Frames(12);
        Assert.True(menu.setting.interactable);
    }

    [Fact]
    public void MusicAndSoundButtonsFlipTheSavedSettingAndTheSprite()
    {
        MenuController menu = Menu();
        menu.MusicOnOff();
        // Each call is expected to flip the saved value between 1 and 0 and to set the matching
        // sprite.
        Assert.Equal(0, GameController.instance.getMusic());
        Assert.Equal("off", Sprite(menu, "MusicButton"));
        menu.SoundOnOff();
        Assert.Equal(0, GameController.instance.getSound());
        Assert.Equal("off", Sprite(menu, "SoundButton"));
        menu.MusicOnOff();
        Assert.Equal(1, GameController.instance.getMusic());
        Assert.Equal("on", Sprite(menu, "MusicButton"));
    }

    [Fact]
    public void LoadLevelLoadsTheGameScene()
    {
        MenuController menu = Menu();
        menu.LoadLevel();
        Assert.Equal("GameScene", Application.loadedLevelName);
        // The scene load destroyed the controller, and a destroyed object compares equal to null.
        Assert.True(menu == null);
    }

    [Fact]
    public void OneSoundManagerLivesAcrossSceneLoads()
    {
        Menu();
        SoundManager first = SoundManager.instance;
        SceneManager.LoadScene("GameScene");
        Assert.False(first == null);
        SoundManager later = new GameObject("SoundManager").AddComponent<SoundManager>();
        Assert.True(later == null);
        Assert.Same(first, SoundManager.instance);
    }

    [Fact]
    public void SoundsAreMutedEachFrameFromTheSettingsForTheScene()
    {
        MenuController menu = Menu();
        SoundManager sound = SoundManager.instance;
        GameController.instance.setSound(0);
        Program.Frames(1);
        // In MenuScene with sound off, only the menu background is expected to stay unmuted.
        Assert.False(sound.MenuBackgroundSound.mute);
        Assert.True(sound.ButtonClick.mute);
        Assert.True(sound.LevelBackGroundSound.mute);
        Assert.True(sound.TimerCounterSound.mute);

        menu.LoadLevel();
        GameController.instance.setMusic(0);
        Program.Frames(1);
        Assert.True(sound.MenuBackgroundSound.mute);
        Assert.True(sound.LevelBackGroundSound.mute);
        Assert.True(sound.BombExplodeSound.mute);
        GameController.instance.setMusic(1);
        GameController.instance.setSound(1);
        Program.Frames(1);
        // In GameScene the menu background stays muted even with both settings on, while the level
        // and effect sounds play.
        Assert.True(sound.MenuBackgroundSound.mute);
        Assert.False(sound.LevelBackGroundSound.mute);
        Assert.False(sound.BombExplodeSound.mute);
        Assert.False(sound.TimerCounterSound.mute);
    }
}
