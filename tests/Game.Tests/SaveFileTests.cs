/*
 * Checks that PlayerPrefsFile keeps its values in progress.dat under DataDir, written through
 * SaveCipher so key names do not appear in the file's text, and that ResetStatics forces the next
 * reads to come from that file.
 */
using System.IO;
using Xunit;

public class SaveFileTests : GameTest
{
    [Fact]
    public void ValuesSavedAreReadBackByAFreshStart()
    {
        PlayerPrefsFile.SetInt("progress", 5);
        PlayerPrefsFile.SetString("lang", "English");
        PlayerPrefsFile.Save();
        Assert.DoesNotContain("progress", File.ReadAllText(Path.Combine(DataDir, "progress.dat")));

        ResetStatics();
        Assert.Equal(5, PlayerPrefsFile.GetInt("progress", 0));
        Assert.Equal("English", PlayerPrefsFile.GetString("lang", "?"));
    }

    [Fact]
    public void DeleteAllKeepsGoldAndNoad()
    {
        PlayerPrefsFile.SetInt("noad", 1);
        PlayerPrefsFile.SetInt("progress", 7);
        PlayerPrefsFile.DeleteAll();
        Assert.Equal(1, PlayerPrefsFile.GetInt("noad", 0));
        // Gold reads 2 after DeleteAll even though this test never set it, while noad keeps its
        // value and progress returns to the default.
        Assert.Equal(2, PlayerPrefsFile.GetInt("gold", 0));
        Assert.Equal(0, PlayerPrefsFile.GetInt("progress", 0));
    }

    [Fact]
    public void AFaultInTheFileLosesOnlyWhatFollowsIt()
    {
        Directory.CreateDirectory(DataDir);
        File.WriteAllText(Path.Combine(DataDir, "progress.dat"),
            SaveCipher.Encrypt("<root><int><progress>3</progress><gold>many</gold><noad>1</noad></int></root>"));
        Assert.Equal(3, PlayerPrefsFile.GetInt("progress", 0));
        Assert.Equal(0, PlayerPrefsFile.GetInt("noad", 0));
        Assert.Contains(Output, l => l.StartsWith("warning: Wrong xml"));
    }
}
