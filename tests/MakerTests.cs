/*
 * Drives the character maker with scripted clicks and colour picks, then checks the scene through
 * one-line summaries of objects: name, sprite, colour, and flags such as flipped or disabled. The
 * tests cover switching option tabs, building the parts list for a group and type, loading a part
 * from its tile, mirroring, recolouring layers, spreading matching colours, the saved palette,
 * restoring the default character and the label language. Each test starts from the maker as it is
 * at start, with the Head group and its first colour button selected.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class MakerTests : Play
{
    [Fact]
    public void OptionTabShowsItsPanelAndLeavesDeleteMode()
    {
        // Delete mode is turned on first so the test can show that leaving the Color tab and
        // coming back turns it off.
        Run("click Button_Option_Color", "click Button_Palette_Delete");
        Assert.Equal("Button_Palette_Delete UI_Palette_Delete_On", Line("Button_Palette_Delete"));
        Run("click Button_Option_Setting");
        // Only the chosen option panel is shown; the other two are hidden.
        Assert.Equal(new[] { false, false, true }, new[] { Shown("Panel_Parts"), Shown("Panel_Color"), Shown("Panel_Setting") });
        Assert.Equal("Button_Option_Setting UI_PartsType2_Button_Selected", Line("Button_Option_Setting"));
        Assert.Equal("Button_Option_Color UI_PartsType2_Button_UnSelected", Line("Button_Option_Color"));
        Run("click Button_Option_Color");
        Assert.Equal("Button_Palette_Delete UI_Palette_Delete_Off", Line("Button_Palette_Delete"));
    }

    [Fact]
    public void GroupAndTypeTabsBuildTheListOfTheirType()
    {
        Run("click Button_PartsType1_Hair");
        // The chosen group button is tinted black while the others carry no tint, and the Head
        // type panel hides once another group is chosen.
        Assert.Equal("Button_PartsType1_Hair color 0,0,0", Line("Button_PartsType1_Hair"));
        Assert.Equal("Button_PartsType1_Head", Line("Button_PartsType1_Head"));
        Assert.False(Shown("Panel_PartsType2_Head"));
        // Unlike the Head list at start, the Hair list opens with a None tile. The selector image
        // leads the list and sits on the part currently worn.
        Assert.Equal(new[] { "Image_PartsSelector", "None UI_None", "Front002MdA Front002MdA_View", "Front003MdA Front003MdA_View" }, Lines("Scroll_PartsList/Viewport/Content"));
        Assert.Equal(GameObject.Find("Front002MdA").transform.localPosition, GameObject.Find("Image_PartsSelector").transform.localPosition);
        // Tiles are spaced along x, so the second part tile sits at 203.
        Assert.Equal(203f, GameObject.Find("Front003MdA").transform.localPosition.x);

        // After visiting other groups and the Color tab, returning to Hair shows the Parts panel
        // and the list of the last chosen type, Rear.
        Run("click Button_PartsType2_Rear", "click Button_PartsType1_Clothing", "click Button_Option_Color", "click Button_PartsType1_Hair");
        Assert.True(Shown("Panel_Parts"));
        Assert.Equal("None UI_None", Lines("Scroll_PartsList/Viewport/Content")[1]);
        Assert.Equal("Rear011NzA Rear011NzA_View", Lines("Scroll_PartsList/Viewport/Content")[3]);
        GameObject tile = GameObject.Find("Rear011NzA");
        // Clicking the type that is already selected keeps the same tile objects instead of
        // rebuilding them.
        Run("click Button_PartsType2_Rear");
        Assert.Same(tile, GameObject.Find("Rear011NzA"));

        Run("click Button_PartsType1_Head", "click Button_PartsType2_Eye");
        // For Eye the None tile shows a fully transparent colour instead of the UI_None sprite.
        Assert.Equal("None color 0,0,0,0", Lines("Scroll_PartsList/Viewport/Content")[1]);
    }

    [Fact]
    public void TileLoadsItsPartAndSetsTheColourButtons()
    {
        // Top002ErA colours layers 1 and 3, so colour button 2 is disabled and button 1 is
        // selected after loading it.
        Run("click Button_PartsType1_Clothing", "click Button_PartsType2_Top", "click Top002ErA", "click Button_Option_Color");
        Assert.Equal("Character_Top_1 Top002ErA_1 color 59,122,192", Line("CharacterImage/Character_Top_1"));
        Assert.Equal("Button_ColorSelect_1 UI_ColorButton_Selected", Line("Button_ColorSelect_1"));
        Assert.Equal("Button_ColorSelect_2 UI_ColorButton_Disabled disabled", Line("Button_ColorSelect_2"));
        Assert.Equal("Button_ColorSelect_3 UI_ColorButton_UnSelected", Line("Button_ColorSelect_3"));
        // Choosing None clears the sprites but keeps the layer colours. With no part worn, every
        // colour button is disabled.
        Run("click Button_Option_Parts", "click None", "click Button_Option_Color");
        Assert.Equal("Character_Top_3 color 255,171,171", Line("CharacterImage/Character_Top_3"));
        Assert.Equal("Button_ColorSelect_1 UI_ColorButton_Disabled disabled", Line("Button_ColorSelect_1"));
    }

    [Fact]
    public void ReverseFlipsEveryLayerOfTheType()
    {
        // Reversal flips all four Front layers at once, not only the selected one.
        Run("click Button_PartsType1_Hair", "click Button_Option_Color", "click Toggle_Reversal");
        Assert.Equal("Character_Front_1 Front002MdA_1 color 145,136,118 flipped", Line("CharacterImage/Character_Front_1"));
        Assert.EndsWith("flipped", Line("CharacterImage/Character_Front_4"));
        Run("click Button_PartsType2_Rear", "click Button_Option_Color");
        // Rear offers no mirroring, so the toggle is hidden there.
        Assert.False(Shown("Toggle_Reversal"));
        Run("click Button_PartsType2_Front", "click Button_Option_Color");
        // Back on Front, the toggle still shows on, matching the flipped layers.
        Assert.Equal("Toggle_Reversal on", Line("Toggle_Reversal"));
        Run("click Toggle_Reversal");
        Assert.DoesNotContain("flipped", Program.Show("CharacterImage"));
        // Once mirroring is off, loading another Front part must not bring the flip back.
        Run("click Toggle_Reversal", "click Button_Option_Parts", "click Front003MdA");
        Assert.DoesNotContain("flipped", Program.Show("CharacterImage"));
    }

    [Fact]
    public void PickRecoloursTheSelectedLayer()
    {
        // A pick goes to the layer of the selected colour button, here Head layer 1, and Head
        // layer 0 takes the same colour.
        Run("click Button_Option_Color", "pick 10 20 30");
        Assert.Equal("Character_Head_1 Head001A_1 color 10,20,30", Line("CharacterImage/Character_Head_1"));
        Assert.Equal("Character_Head_0 color 10,20,30", Line("CharacterImage/Character_Head_0"));

        // Selecting colour button 2 shows that layer's current red value, 67, in the R field
        // before any pick.
        Run("click Button_PartsType1_Clothing", "click Button_PartsType2_Bottom", "click Button_Option_Color", "click Button_ColorSelect_2");
        Assert.Equal("Text \"67\"", Line("InputField_R/Text"));
        Run("pick 1 2 3");
        Assert.Equal("Character_Bottom_2 Bottom001ErA_2 color 1,2,3", Line("CharacterImage/Character_Bottom_2"));
        // Layer 1 keeps its colour, so the pick changed only the selected layer.
        Assert.Equal("Character_Bottom_1 Bottom001ErA_1 color 92,100,114", Line("CharacterImage/Character_Bottom_1"));

        string before = Program.Show("CharacterImage");
        // A pick while Hat is chosen changes no layer of the character.
        Run("click Button_PartsType2_Hat", "click Button_Option_Color", "pick 7 7 7");
        Assert.Equal(before, Program.Show("CharacterImage"));
    }

    [Fact]
    public void MatchingColoursSpreadOverHairAndEyes()
    {
        // Matching is on at start, so a pick on Front also reaches Tail.
        Run("click Button_PartsType1_Hair", "click Button_Option_Color", "pick 10 20 30");
        Assert.Equal("Character_Tail_1 color 10,20,30", Line("CharacterImage/Character_Tail_1"));
        // With matching turned off, the next pick stays on the chosen type.
        Run("click Toggle_Coincidence", "pick 40 50 60");
        Assert.Equal("Character_Tail_1 color 10,20,30", Line("CharacterImage/Character_Tail_1"));
        // Turning matching back on copies the current Front colour to the other hair layers, here
        // Rear.
        Run("click Toggle_Coincidence");
        Assert.Equal("Character_Rear_1 Rear010NzA_1 color 40,50,60", Line("CharacterImage/Character_Rear_1"));

        // With matching off, the pick reaches only the selected pupil layer. Turning it on copies
        // 1,2,3 to layer 2 as well.
        Run("click Button_PartsType1_Head", "click Button_PartsType2_Pupil", "click Button_Option_Color", "click Toggle_Coincidence", "pick 1 2 3");
        Assert.Equal("Character_Pupil_2 Pupil007A-Type1_2 color 255,206,133", Line("CharacterImage/Character_Pupil_2"));
        Run("click Toggle_Coincidence");
        Assert.Equal("Character_Pupil_2 Pupil007A-Type1_2 color 1,2,3", Line("CharacterImage/Character_Pupil_2"));
    }

    [Fact]
    public void PaletteSavesSelectsDeletesAndResetsSwatches()
    {
        // On a system that writes decimals with a comma.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // The palette starts with 17 swatches.
        Run("click Button_Option_Color");
        Assert.Equal(17, Lines("Scroll_Palette/Viewport/Content").Length);
        // Saving appends the picked colour as swatch 17.
        Run("pick 1 2 3", "click Button_Palette_Save");
        Assert.Equal("Button_Palette_Color_17 color 1,2,3", Lines("Scroll_Palette/Viewport/Content")[17]);
        // Swatches are stored as red_green_blue fractions of 255 joined by '/', written with a dot
        // even under the German culture: 1/255 gives 0.003921569.
        Assert.EndsWith("/0.003921569_0.007843138_0.011764706", PlayerPrefs.GetString("PaletteColor", ""));

        // Clicking a swatch recolours the selected layer the same way a pick does.
        Run("click Button_Palette_Color_5");
        Assert.Equal("Character_Head_1 Head001A_1 color 255,128,128", Line("CharacterImage/Character_Head_1"));
        // In delete mode, clicking swatch 0 removes it. The next swatch moves to the front but
        // keeps its name until the maker restarts.
        Run("click Button_Palette_Delete", "click Button_Palette_Color_0");
        Assert.Equal("Button_Palette_Color_1 color 255,236,202", Lines("Scroll_Palette/Viewport/Content")[0]);
        // The stored string is rewritten at once and now starts with the former second swatch.
        Assert.StartsWith("1_0.9247086_0.7908572/", PlayerPrefs.GetString("PaletteColor", ""));

        // Restarting reloads the palette from PlayerPrefs and numbers the buttons from 0 again.
        Program.Start(dir);
        Run("click Button_Option_Color");
        Assert.Equal(new[] { "Button_Palette_Color_0 color 255,236,202", "Button_Palette_Color_16 color 1,2,3" }, new[] { Lines("Scroll_Palette/Viewport/Content")[0], Lines("Scroll_Palette/Viewport/Content")[16] });
        // Reset brings back the 17 default swatches, starting with 255,241,214.
        Run("click Button_ResetColor");
        Assert.Equal("Button_Palette_Color_0 color 255,241,214", Lines("Scroll_Palette/Viewport/Content")[0]);
        Assert.Equal(17, Lines("Scroll_Palette/Viewport/Content").Length);
    }

    [Fact]
    public void DefaultCharacterRestoresTheLookAndKeepsTheTabs()
    {
        string look = Program.Show("CharacterImage");
        Run("click Button_Option_Color", "pick 1 2 3", "click Button_PartsType1_Hair", "click Front003MdA", "click Button_PartsType2_Rear");
        // Default Character undoes the colour and hair changes but keeps the Setting panel, the
        // Hair group and the Rear type selected.
        Run("click Button_Option_Setting", "click Button_DefaultCharacter");
        Assert.Equal(look, Program.Show("CharacterImage"));
        Assert.True(Shown("Panel_Setting"));
        Assert.Equal("Button_PartsType1_Hair color 0,0,0", Line("Button_PartsType1_Hair"));
        Assert.Equal("Button_PartsType2_Rear UI_PartsType2_Button_Selected", Line("Button_PartsType2_Rear"));
    }

    [Fact]
    public void LabelsAreEnglishUnlessTheSystemIsKorean()
    {
        Run("click Button_Option_Color", "click Button_PartsType1_Hair", "click Button_Option_Color");
        // English labels are used while the UI culture is not Korean.
        Assert.Equal("Label \"Reverse\" Label \"Color =\" Text \"Color 1\" Text \"Color 2\" Text \"Color 3\" Text \"Reset\"", Labels());
        // On a Korean system, as its UI culture tells.
        CultureInfo.CurrentUICulture = new CultureInfo("ko-KR");
        // The maker is started again so that the Korean UI culture takes effect.
        Program.Start(dir);
        Run("click Button_PartsType1_Hair", "click Button_Option_Color");
        Assert.Equal("Label \"반전\" Label \"색 맞춤\" Text \"색상 1\" Text \"색상 2\" Text \"색상 3\" Text \"초기화\"", Labels());
    }

    /// <summary>
    /// Joins the summaries of the two toggle labels and the four colour-button texts in a fixed
    /// order, so that a single string compares the whole set.
    /// </summary>
    static string Labels()
    {
        return string.Join(" ", new[] { "Toggle_Reversal/Label", "Toggle_Coincidence/Label", "Button_ColorSelect_1/Text", "Button_ColorSelect_2/Text", "Button_ColorSelect_3/Text", "Button_ResetColor/Text" }.Select(Line));
    }
}
