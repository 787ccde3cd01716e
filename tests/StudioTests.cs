/*
 * Checks the photo studio: adding saved characters, placing them, saving, loading, deleting and
 * resetting studio sets, and the banner that goes with the scene. The constructor saves Amy with
 * head colour 1,2,3 and Bob with the default look, then moves to the studio. So every test starts
 * in the studio with both names in the save list. Studio characters are named by save name plus a
 * running count, and their summary gives sorting order, position, size and rotation.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

public class StudioTests : Play
{
    public StudioTests()
    {
        Run("click Button_Option_Color", "pick 1 2 3");
        SaveCharacter("Amy");
        Run("click Button_DefaultCharacter");
        SaveCharacter("Bob");
        MoveScene("Button_ToPhotoStudio");
    }

    /// <summary>
    /// Sets the world position, uniform scale and z rotation of a studio character so that a save
    /// has values to record.
    /// </summary>
    static void Place(string name, float x, float y, float size, float rotation)
    {
        Transform character = GameObject.Find("CharacterImages/" + name).transform;
        character.position = new Vector2(x, y);
        character.localScale = new Vector2(size, size);
        character.eulerAngles = new Vector3(0, 0, rotation);
    }

    [Fact]
    public void AddPutsTheChosenCharacterInFront()
    {
        // Add with no save chosen adds nothing.
        Run("click Button_AddCharacter");
        Assert.Empty(Lines("CharacterImages"));
        Run("click Button_Save_Amy", "click Button_AddCharacter", "click Button_AddCharacter");
        // Each add goes in front: Amy.2 takes order 1 above Amy.1, and the list shows the newest
        // first.
        Assert.Equal("Amy.2 order 1 at 0,0 size 1 rotation 0", Line("CharacterImages/Amy.2"));
        Assert.Equal("Character_Head_1 Head001A_1 color 1,2,3", Line("CharacterImages/Amy.1/Character_Head_1"));
        Assert.Equal(new[] { "Amy.2", "Text \"Amy.2\"", "Amy.1", "Text \"Amy.1\"" }, Lines("Scroll_CharacterImage/Viewport/Content"));
    }

    [Fact]
    public void SaveWritesTheStudioAndOverwritesIt()
    {
        Run("click Button_Save_Amy", "click Button_AddCharacter");
        Place("Amy.1", 1.5f, -2, 0.5f, 30);
        Run("type InputField_Studio Set", "click Button_SaveStudio");
        // The .sav file stores each character's name, position, size, rotation and sorting order.
        // Spaces and newlines are dropped before comparing.
        Assert.Equal("<Studio><Character><CharacterInfo><Name>Amy.1</Name><Position_x>1.5</Position_x><Position_y>-2</Position_y><Size>0.5</Size><Rotation>30</Rotation><SortNum>0</SortNum></CharacterInfo></Character></Studio>", Saved("Set.sav").Replace("\n", "").Replace(" ", ""));
        Run("click Button_Save_Set");
        Assert.Equal("Button_Save_Set color 128,128,128", Line("Scroll_Studio/Viewport/Content/Button_Save_Set"));
        Assert.Equal("InputField_Studio field \"Set\"", Line("InputField_Studio"));
        // Saving again under the chosen name asks before overwriting, and Yes writes the newly
        // added Amy.2.
        Run("click Button_AddCharacter", "click Button_SaveStudio");
        Assert.Equal("Text_Message \"This name is already exists \\n Do you want to Overwrite?\"", Line("Text_Message"));
        Run("click Button_O");
        Assert.Contains("<Name>Amy.2</Name>", Saved("Set.sav"));
    }

    [Fact]
    public void LoadRebuildsTheStudioAndSkipsMissingCharacters()
    {
        Run("click Button_Save_Amy", "click Button_AddCharacter", "click Button_AddCharacter", "click Button_Save_Bob", "click Button_AddCharacter");
        Place("Amy.2", 3, 4, 2, 90);
        // Orders are set by hand so the test can check that Load restores them: Amy.1 at 2, Bob.1
        // at 1, Amy.2 at 0.
        GameObject.Find("Amy.1").GetComponent<SortingGroup>().sortingOrder = 2;
        GameObject.Find("Amy.2").GetComponent<SortingGroup>().sortingOrder = 0;
        GameObject.Find("Bob.1").GetComponent<SortingGroup>().sortingOrder = 1;
        string studio = Program.Show("CharacterImages");
        // A character is added after saving so that Load must also remove it.
        Run("type InputField_Studio Set", "click Button_SaveStudio", "click Button_AddCharacter", "click Button_Save_Set", "click Button_LoadStudio");
        Assert.Equal(studio, Program.Show("CharacterImages"));
        Assert.Equal("BackgroundImage Background_Studio", Line("BackgroundImage"));
        // The list follows sorting order from front to back, and each name is followed by its text
        // row.
        Assert.Equal(new[] { "Amy.1", "Bob.1", "Amy.2" }, new[] { Lines("Scroll_CharacterImage/Viewport/Content")[0], Lines("Scroll_CharacterImage/Viewport/Content")[2], Lines("Scroll_CharacterImage/Viewport/Content")[4] });

        // With Bob's save gone, Load skips Bob.1 and keeps the stored order and placement of the
        // others.
        File.Delete(Path.Combine(dir, "Save", "Bob.chr"));
        Run("click Button_LoadStudio");
        Assert.Equal(new[] { "Amy.1 order 1 at 0,0 size 1 rotation 0", "Amy.2 order 0 at 3,4 size 2 rotation 90" }, new[] { Line("Amy.1"), Line("Amy.2") });
        Assert.False(Shown("CharacterImages/Bob.1"));
    }

    [Fact]
    public void DeleteRemovesTheStudioSave()
    {
        Run("type InputField_Studio Set", "click Button_SaveStudio", "click Button_Save_Set", "click Button_DeleteStudio");
        Assert.Equal("Text_Message \"Are you sure you want to delete?\"", Line("Text_Message"));
        Run("click Button_O");
        Assert.False(File.Exists(Path.Combine(dir, "Save", "Set.sav")));
        Assert.Empty(Lines("Scroll_Studio/Viewport/Content"));
    }

    [Fact]
    public void ResetClearsTheStudio()
    {
        Run("click Button_Save_Amy", "click Button_AddCharacter");
        // The selector is shown first so the test can see that Reset hides it.
        GameObject.Find("CharacterImages").transform.Find("Image_CharacterSelector").gameObject.SetActive(true);
        Run("click Button_ResetStudio");
        Assert.Empty(Lines("CharacterImages"));
        Assert.Empty(Lines("Scroll_CharacterImage/Viewport/Content"));
        // Reset also clears the background sprite.
        Assert.Equal("BackgroundImage", Line("BackgroundImage"));
    }

    [Fact]
    public void BannerIsShownAndGoesWithTheScene()
    {
        // Entering the studio initialises ads and shows a smart banner at the top. The log is
        // cleared afterwards so that only later events are checked.
        Assert.Contains("ads: initialised with app id YOUR_ADMOB_APP_ID\nbanner YOUR_ANDROID_BANNER_AD_UNIT_ID: a smart banner at the top\nbanner YOUR_ANDROID_BANNER_AD_UNIT_ID: request loaded\nbanner YOUR_ANDROID_BANNER_AD_UNIT_ID: shown\n", output.ToString());
        output.GetStringBuilder().Clear();
        AdMobManager ads = GameObject.Find("AdMob").GetComponent<AdMobManager>();
        ads.HideBannerAd();
        ads.ShowBannerAd();
        // Leaving the scene hides and then destroys the banner before the maker loads.
        MoveScene("Button_ToCharacterMaker");
        Assert.StartsWith("banner YOUR_ANDROID_BANNER_AD_UNIT_ID: hidden\nbanner YOUR_ANDROID_BANNER_AD_UNIT_ID: shown\nbanner YOUR_ANDROID_BANNER_AD_UNIT_ID: hidden\nbanner YOUR_ANDROID_BANNER_AD_UNIT_ID: destroyed\nscene CharacterMaker\n", output.ToString());
    }
}

public class MusicTests : Play
{
    [Fact]
    public void MusicPlaysAgainUntilTheButtonTurnsItOff()
    {
        // Stopped music restarts within 0.1 s until the BGM button turns it off, and turning the
        // button back on plays it again.
        AudioSource music = GameObject.Find("BGM Object").GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        music.Stop();
        Run("wait 0.1");
        Assert.True(music.isPlaying);
        Run("click Button_Option_Setting", "click Button_BGM", "wait 0.1");
        Assert.Equal(new[] { "Button_BGM UI_BGM_Off", "BGM Object" }, new[] { Line("Button_BGM"), Line("BGM Object") });
        Run("click Button_BGM");
        Assert.Equal(new[] { "Button_BGM UI_BGM_On", "BGM Object playing" }, new[] { Line("Button_BGM"), Line("BGM Object") });
    }
}
