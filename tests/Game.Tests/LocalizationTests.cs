/*
 * Checks the L localization helper: English strings come from resources, a missing key comes back
 * wrapped in # signs, an unknown language falls back to English, switching to an unknown locale
 * throws, and using L before Init throws.
 */
using System;
using Xunit;

public class LocalizationTests : GameTest
{
    [Fact]
    public void EnglishIsLoadedFromResources()
    {
        L.Init("English");
        Assert.Equal("english", L.Localization.CurrentLanguage);
        Assert.Equal("Campaign", L._("campaign"));
        // The "chapter" string is formatted with the argument, so 2 gives "Chapter 2".
        Assert.Equal("Chapter 2", L._("chapter", 2));
    }

    [Fact]
    public void AMissingKeyComesBackMarked()
    {
        L.Init("English");
        Assert.Equal("#no_such_key#", L._("no_such_key"));
    }

    [Fact]
    public void AnUnknownLanguageFallsBackToEnglish()
    {
        L.Init("Klingon");
        Assert.Equal("english", L.Localization.CurrentLanguage);
        Assert.Equal("Options", L._("options"));
    }

    [Fact]
    public void SwitchingToAnUnknownLocaleThrows()
    {
        L.Init("English");
        Assert.Throws<Exception>(() => L.Localization.SwitchToLocale("klingon"));
    }

    [Fact]
    public void UsingItBeforeInitThrows()
    {
        Assert.Throws<Exception>(() => L._("campaign"));
    }
}
