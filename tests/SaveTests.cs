/*
 * Checks saving, listing, previewing, loading and deleting characters, together with the
 * confirmation box, moving between scenes, quitting, localised messages and background music.
 * Characters are written as indented XML .chr files in the Save folder under dir, with one element
 * per part type. The save list and the message box are read back through object summaries. The
 * mistakes tests show that the box offers only Cancel for bad names and asks before an overwrite,
 * and that nothing is written until Yes is clicked.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests : Play
{
    [Fact]
    public void SaveWritesTheCharacterAndListsIt()
    {
        Run("click Button_PartsType1_Hair", "click Button_Option_Color", "click Toggle_Reversal", "pick 10 20 30");
        SaveCharacter("Amy");
        string chr = Saved("Amy.chr");
        // Line endings are stripped so the check holds on any platform. Front stores its name,
        // Reversal and colours; Eye stores only its name; an empty Mole is stored as None.
        Assert.Contains("<Front>\n    <Name>Front002MdA</Name>\n    <Reversal>True</Reversal>\n    <Color_R_1>10</Color_R_1>\n    <Color_G_1>20</Color_G_1>\n    <Color_B_1>30</Color_B_1>\n  </Front>", chr.Replace("\r", ""));
        Assert.Contains("<Eye>\n    <Name>Eye001ErA</Name>\n  </Eye>", chr.Replace("\r", ""));
        Assert.Contains("<Mole>\n    <Name>None</Name>\n  </Mole>", chr.Replace("\r", ""));
        Assert.Equal(new[] { "Button_Save_Amy", "Text \"Amy\"" }, Lines("Scroll_Save/Viewport/Content"));
        // The name box is cleared after saving.
        Assert.Equal("InputField_Save field \"\"", Line("InputField_Save"));
    }

    [Fact]
    public void ChoosingARowGreysItAndPreviewsIt()
    {
        Run("click Button_Option_Color", "pick 1 2 3");
        SaveCharacter("Amy");
        SaveCharacter("Bob");
        Run("click Button_Save_Amy");
        // The chosen row is greyed to 128,128,128, its name fills the box, and the preview shows
        // the saved look, including the colour 1,2,3.
        Assert.Equal("Button_Save_Amy color 128,128,128", Line("Button_Save_Amy"));
        Assert.Equal("Button_Save_Bob", Line("Button_Save_Bob"));
        Assert.Equal("InputField_Save field \"Amy\"", Line("InputField_Save"));
        Assert.Equal("Character_Head_1 Head001A_1 color 1,2,3", Line("CharacterPreview/Character_Head_1"));
    }

    [Fact]
    public void LoadPutsTheChosenCharacterOn()
    {
        Run("click Button_PartsType1_Hair", "click Button_Option_Color", "click Toggle_Reversal", "pick 1 2 3");
        SaveCharacter("Amy");
        string look = Program.Show("CharacterImage");
        // Load with no row chosen leaves the default character in place.
        Run("click Button_DefaultCharacter", "click Button_LoadCharacter");
        Assert.NotEqual(look, Program.Show("CharacterImage"));
        // Load keeps the tab state, so the Setting panel and the Clothing group stay selected.
        Run("click Button_PartsType1_Clothing", "click Button_Option_Setting", "click Button_Save_Amy", "click Button_LoadCharacter");
        Assert.Equal(look, Program.Show("CharacterImage"));
        Assert.True(Shown("Panel_Setting"));
        Assert.Equal("Button_PartsType1_Clothing color 0,0,0", Line("Button_PartsType1_Clothing"));
    }

    [Fact]
    public void DeleteAsksAndRemovesTheChosenCharacter()
    {
        SaveCharacter("Amy");
        Run("click Button_DeleteCharacter");
        // Delete with no row chosen opens no box.
        Assert.False(Shown("Panel_Stop"));
        Run("click Button_Save_Amy", "click Button_DeleteCharacter");
        Assert.Equal("Text_Message \"Are you sure you want to delete?\"", Line("Text_Message"));
        // Cancel keeps the file; Yes removes both the file and its row.
        Run("click Button_X");
        Assert.True(File.Exists(Path.Combine(dir, "Save", "Amy.chr")));
        Run("click Button_DeleteCharacter", "click Button_O");
        Assert.False(File.Exists(Path.Combine(dir, "Save", "Amy.chr")));
        Assert.Empty(Lines("Scroll_Save/Viewport/Content"));
    }

    [Fact]
    public void ScenesMoveAndTheGameQuitsAfterTheirQuestions()
    {
        Run("click Button_Option_Setting", "click Button_ToPhotoStudio");
        Assert.Equal("Text_Message \"Are you sure you move to Studio?\"", Line("Text_Message"));
        // Escape while the box is open leaves the question unchanged.
        Run("key Escape");
        Assert.Equal("Text_Message \"Are you sure you move to Studio?\"", Line("Text_Message"));
        Run("click Button_X");
        Assert.False(Shown("Panel_Stop"));
        // After Yes, the old scene still shows at 0.4 s and is gone by 0.6 s. By then the studio's
        // Add button is present and the music is still playing.
        Run("click Button_ToPhotoStudio", "click Button_O", "wait 0.4");
        Assert.True(Shown("CharacterImage"));
        Run("wait 0.2");
        Assert.False(Shown("CharacterImage"));
        Assert.Equal("Button_AddCharacter", Line("Button_AddCharacter"));
        Assert.Contains("BGM Object playing", Program.Show("Main Camera"));

        Run("click Button_ToCharacterMaker", "click Button_O", "wait 1");
        Assert.True(Shown("Panel_Parts"));
        // Escape with no box open asks to quit, and Yes ends the game after the wait.
        Run("key Escape");
        Assert.Equal("Text_Message \"Are you sure you want to quit?\"", Line("Text_Message"));
        Run("click Button_O", "wait 1");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void MessagesAreKoreanOnAKoreanSystem()
    {
        // On a Korean system, as its UI culture tells.
        CultureInfo.CurrentUICulture = new CultureInfo("ko-KR");
        // Messages switch to Korean text under a Korean UI culture, just as labels do.
        SaveCharacter("");
        Assert.Equal("Text_Message \"이름이 입력되지 않았습니다. \\n 이름을 입력해 주세요.\"", Line("Text_Message"));
        Run("click Button_X", "click Button_Quit");
        Assert.Equal("Text_Message \"정말 종료하시겠습니까?\"", Line("Text_Message"));
    }
}

public class SaveMistakesTests : Play
{
    [Fact]
    public void EmptyOrIncorrectNamesOnlyLetTheBoxBeCancelled()
    {
        SaveCharacter("");
        // An empty name opens a box that has only the Cancel button.
        Assert.Equal(new[] { "Text_Message \"No name entered. \\n Please input the name.\"", "Button_X" }, Lines("Panel_MessageBox"));
        // Names containing a slash or a dot are rejected the same way, and no file is written for
        // any of them.
        foreach (string name in new[] { "a/b", "a.b" })
        {
            Run("click Button_X");
            SaveCharacter(name);
            Assert.Equal(new[] { "Text_Message \"This name is Incorrect. Please Check the name\"", "Button_X" }, Lines("Panel_MessageBox"));
        }
        Assert.Empty(Directory.GetFiles(Path.Combine(dir, "Save")));
    }

    [Fact]
    public void AnExistingNameAsksToOverwrite()
    {
        SaveCharacter("Amy");
        string before = Saved("Amy.chr");
        Run("click Button_Option_Color", "pick 1 2 3");
        // Saving under an existing name greys that row and asks before overwriting.
        SaveCharacter("Amy");
        Assert.Equal("Button_Save_Amy color 128,128,128", Line("Button_Save_Amy"));
        Assert.Equal("Text_Message \"This name is already exists \\n Do you want to Overwrite?\"", Line("Text_Message"));
        // Cancel leaves the file as it was; Yes writes the new colours.
        Run("click Button_X");
        Assert.Equal(before, Saved("Amy.chr"));
        SaveCharacter("Amy");
        Run("click Button_O");
        Assert.Contains("<Color_R_1>1</Color_R_1>", Saved("Amy.chr"));
    }
}
