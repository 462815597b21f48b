/*
 * Checks the main menu's buttons, its three share buttons and the options page's toggles and
 * language list. The music manager holds at least two AudioSources: the first plays the menu music
 * and the second takes the one-shot click sounds counted by these tests.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MainMenuTests : GameTest
{
    [Fact]
    public void ButtonsLeadToTheirScenesAndQuitEndsTheRun()
    {
        Start();
        var music = MusicManager.Instance.GetComponents<AudioSource>();
        // At start the first source is already playing the clip named "menu".
        Assert.True(music[0].isPlaying);
        Assert.Equal("menu", music[0].clip.name);

        Click("Options");
        Assert.Equal("options", Application.loadedLevelName);
        // A single button click gives one click sound on the second source.
        Assert.Equal(1, music[1].oneShots);
        Click("Back");
        Click("Survival");
        Assert.Equal("ship_select", Application.loadedLevelName);
        Key(KeyCode.Escape);
        Click("Campaign");
        Assert.Equal("campaign", Application.loadedLevelName);
        Key(KeyCode.Escape);
        Assert.Equal("main", Application.loadedLevelName);
        Click("Quit");
        Assert.True(EngineHost.QuitRequested);
        NoErrors();
    }

    [Fact]
    public void ShareButtonsOpenTheirAddresses()
    {
        Start();
        Click("vkButton");
        Click("fbButton");
        Click("twButton");
        var opened = Output.Where(l => l.StartsWith("open: ")).ToArray();
        // Exactly three addresses are opened, in the order the buttons were clicked.
        Assert.Equal(3, opened.Length);
        Assert.StartsWith("open: http://vk.com/share.php?url=http%3A%2F%2Fgame-site.example%2F", opened[0]);
        Assert.StartsWith("open: https://m.facebook.com/dialog/feed?", opened[1]);
        Assert.StartsWith("open: https://twitter.com/intent/tweet?text=Stand at the controls", opened[2]);
    }

    [Fact]
    public void EscapeEndsTheRun()
    {
        Start();
        Key(KeyCode.Escape);
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void NoClickSoundWhileEffectsAreOff()
    {
        Start();
        Options.Instance.Effects = false;
        Click("Options");
        // With sound effects off, a click plays no one-shot.
        Assert.Equal(0, MusicManager.Instance.GetComponents<AudioSource>()[1].oneShots);
    }
}

public class OptionsTests : GameTest
{
    [Fact]
    public void TogglesAreSavedAndShownAtTheNextStart()
    {
        Start();
        Click("Options");
        Click("Sound effects");
        Click("Music");
        Click("Hide menu button");
        Assert.False(Drawn("Music").On);
        Assert.False(MusicManager.Instance.GetComponents<AudioSource>()[0].isPlaying);
        Key(KeyCode.Escape);
        Assert.Equal("main", Application.loadedLevelName);

        // Resetting the engine and the statics makes the next Start read the toggles only from the
        // save file.
        EngineHost.Reset();
        ResetStatics();
        Start();
        Click("Options");
        EngineHost.RunFrame();
        Assert.False(Drawn("Sound effects").On);
        Assert.False(Drawn("Music").On);
        Assert.True(Drawn("Hide menu button").On);
        NoErrors();
    }

    [Fact]
    public void PickingALanguageSwitchesTheStrings()
    {
        Start();
        Click("Options");
        Click("Language: English");
        Assert.NotNull(Drawn("English"));
        // The language list replaces the options page, so the Music toggle is no longer drawn.
        Assert.Null(Drawn("Music"));
        Click("English");
        Assert.NotNull(Drawn("Language: English"));
        Assert.Equal("english", L.Localization.CurrentLanguage);
    }

    [Fact]
    public void EscapeClosesTheLanguageListBeforeLeaving()
    {
        Start();
        Click("Options");
        Click("Language: English");
        Key(KeyCode.Escape);
        Assert.Equal("options", Application.loadedLevelName);
        Assert.NotNull(Drawn("Music"));
    }

    [Fact]
    public void AnUnknownSavedLanguageShowsEnglishStrings()
    {
        PlayerPrefsFile.SetString("lang", "Klingon");
        L.Init("Klingon");
        Start("options");
        EngineHost.RunFrame();
        // The unknown saved name is shown as it is in the language label, while the strings fall
        // back to English.
        Assert.NotNull(Drawn("Language: Klingon"));
        Assert.NotNull(Drawn("Music"));
    }
}
