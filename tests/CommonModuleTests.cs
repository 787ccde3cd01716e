/*
 * Checks the static helpers of CommonModule directly: splitting a string by a separator and index,
 * sizing and placing grid cells on RectTransforms, and finding and loading part images by type.
 * The part checks read the character scene that is set up at start.
 */
using System;
using UnityEngine;
using Xunit;

public class CommonModuleTests : Play
{
    [Fact]
    public void SplitStringTakesOnePiece()
    {
        Assert.Equal("b", CommonModule.SplitString("a.b.c", ".", 1));
        // Asking for piece 2 of a two-piece string throws rather than returning an empty piece. A
        // two-character separator is rejected with FormatException.
        Assert.Throws<IndexOutOfRangeException>(() => CommonModule.SplitString("a.b", ".", 2));
        Assert.Throws<FormatException>(() => CommonModule.SplitString("a.b", "..", 0));
    }

    [Fact]
    public void ContentsAreLaidOutInRowsOfCells()
    {
        RectTransform content = new GameObject("Content", typeof(RectTransform)).GetComponent<RectTransform>();
        content.sizeDelta = new Vector2(40, 5);
        CommonModule.SetContentSize(content, 7, 3, 10f);
        // Only the height is expected to change, to 30; the width of 40 is kept.
        Assert.Equal(new Vector3(40, 30), (Vector3)content.sizeDelta);

        RectTransform cell = new GameObject("Cell", typeof(RectTransform)).GetComponent<RectTransform>();
        cell.sizeDelta = new Vector2(100, 50);
        CommonModule.SetContentsPosition(cell, 4, 3, 1f);
        Assert.Equal(new Vector3(102, -52), cell.localPosition);
    }

    [Fact]
    public void PartsNameSkipsPupilLayerZeroAndIsNoneWhenEmpty()
    {
        Assert.Equal("Pupil007A-Type1", CommonModule.FindPartsName(CommonModule.PartsType.Pupil));
        Assert.Equal("None", CommonModule.FindPartsName(CommonModule.PartsType.Mole));
        CommonModule.LoadPartsImage(CommonModule.PartsType.Pupil, "Pupil008A-Type2", "CharacterImage");
        // Loading Pupil008A-Type2 puts the shared PupilType2 sprite on layer 0, not a sprite named
        // after the part.
        Assert.Equal("Character_Pupil_0 PupilType2_0", Line("CharacterImage/Character_Pupil_0"));
    }
}
