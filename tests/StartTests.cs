/*
 * Checks the state the maker starts in: the default character's colours, the Head parts list with
 * its selector and no None tile, and the Parts panel shown while the Color panel is hidden.
 */
using Xunit;

public class StartTests : Play
{
    [Fact]
    public void StartShowsTheDefaultCharacterAndTheHeadParts()
    {
        Assert.Equal("Character_Head_1 Head001A_1 color 255,241,214", Line("CharacterImage/Character_Head_1"));
        Assert.Equal("Character_Bottom_3 Bottom001ErA_3 color 177,144,52", Line("CharacterImage/Character_Bottom_3"));
        Assert.Equal(new[] { "Image_PartsSelector", "Head001A Head001A_View", "Head002A Head002A_View" }, Lines("Scroll_PartsList/Viewport/Content"));
        Assert.True(Shown("Panel_Parts"));
        Assert.False(Shown("Panel_Color"));
        Run("click Button_Option_Color");
        Assert.Equal("Text \"Reset\"", Line("Button_ResetColor/Text"));
    }
}
