/*
 * Provides static helpers for the character maker. Each body part has up to five sprite slots,
 * children named "Character_<type>_<0-4>", and these helpers load, read or clear them. They also
 * lay out scroll-grid cells and rebuild the maker UI by reselecting the current part buttons
 * through MakerManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class CommonModule
{
    public enum PartsType { Head = 0, Eyebrow, Eye, Pupil, Highlight, Mouth, Mole, Cheek, Front, Hairlight, Side, Rear, Tail, Ahoge, Hairpin, Hat, Glasses, Top, Bottom, Back };

    /// <summary>
    /// Seperator must be exactly one character or char.Parse throws, and an index past the last
    /// piece throws.
    /// </summary>
    public static string SplitString(string FullString, string Seperator, int number)
    {
        return FullString.Split(char.Parse(Seperator))[number];
    }

    /// <summary>
    /// Returns the text before the first underscore of the first filled slot's sprite name under
    /// "CharacterImage", or "None" if no slot from 0 to 4 is filled.
    /// </summary>
    public static string FindPartsName(PartsType partsType)
    {
        for (int i = 0; i <= 4; i++)
        {
            // Pupil slot 0 holds a per-type sprite loaded separately in LoadPartsImage, so naming
            // starts from slot 1.
            if ((partsType == PartsType.Pupil) && (i == 0))
            {
                i++;
            }

            Transform find = GameObject.Find("CharacterImage").transform.Find("Character_" + partsType.ToString() + "_" + i.ToString());
            if ((find != null) && (find.GetComponent<SpriteRenderer>().sprite != null))
            {
                return SplitString(find.GetComponent<SpriteRenderer>().sprite.name, "_", 0);
            }
        }
        return "None";
    }

    public static void SetContentSize(Transform content, int iCount, int iMaxCol, float fSpace)
    {
        // Rounds up to whole rows: 7 items in 3 columns give (7+2)/3 = 3 rows, so height is 3 *
        // fSpace.
        int iLine = (iCount + iMaxCol - 1) / iMaxCol;
        Vector2 size = content.GetComponent<RectTransform>().sizeDelta;
        size.y = fSpace * iLine;
        content.GetComponent<RectTransform>().sizeDelta = size;
    }

    public static void SetContentsPosition(Transform contents, int iNum, int iMaxCol, float fLeftMargin)
    {
        // Item 4 in 3 columns lands in row 2, column 1: x = (width+1)*1 + margin, y = -height*1 -
        // 2, leaving one unit between cells.
        int iLine = iNum / iMaxCol + 1;
        Vector2 InitPos;
        InitPos.x = (contents.GetComponent<RectTransform>().rect.width + 1) * (iNum % iMaxCol) + fLeftMargin;
        InitPos.y = contents.GetComponent<RectTransform>().rect.height * -(iLine - 1) - iLine;
        contents.localPosition = InitPos;
    }

    public static void LoadPartsImage(PartsType partsType, string partsName, string characterImageName)
    {
        Sprite loadSprite = null;

        // Every slot 0 to 4 is either given the new sprite or cleared, so slots left over from a
        // previous part with more pieces go blank.
        for (int i = 0; i <= 4; i++)
        {
            if ((partsType == PartsType.Pupil) && (i == 0))
            {
                // Pupil slot 0 is chosen by the Type1, Type2 or Type3 substring in the part name;
                // with no match it stays null and the slot is cleared.
                if (partsName.IndexOf("Type1") != -1)
                {
                    loadSprite = Resources.Load<Sprite>("PartsImage/Pupil/PupilType1_0");
                }
                else if (partsName.IndexOf("Type2") != -1)
                {
                    loadSprite = Resources.Load<Sprite>("PartsImage/Pupil/PupilType2_0");
                }
                else if (partsName.IndexOf("Type3") != -1)
                {
                    loadSprite = Resources.Load<Sprite>("PartsImage/Pupil/PupilType3_0");
                }
            }
            else
            {
                loadSprite = Resources.Load<Sprite>("PartsImage/" + partsType.ToString() + "/" + partsName + "_" + i.ToString());
            }
            Transform tfCharacterImage = GameObject.Find(characterImageName).transform.Find("Character_" + partsType.ToString() + "_" + i.ToString());
            if (loadSprite != null && tfCharacterImage != null)
            {
                tfCharacterImage.GetComponent<SpriteRenderer>().sprite = loadSprite;
            }
            else if (tfCharacterImage != null)
            {
                tfCharacterImage.GetComponent<SpriteRenderer>().sprite = null;
            }
        }
    }

    public static void ResetCharacterImage(string imageName)
    {
        // Clears sprite, rotation and tint on every child, leaving the character blank.
        var Character = GameObject.Find(imageName).transform;
        for (int i = 0; i < Character.childCount; i++)
        {
            Character.GetChild(i).GetComponent<SpriteRenderer>().sprite = null;
            Character.GetChild(i).eulerAngles = new Vector2(0, 0);
            Character.GetChild(i).GetComponent<SpriteRenderer>().color = Color.white;
        }
    }

    /// <summary>
    /// Reads the selected Type1 button, found by its non-white colour, and the Type2 button showing
    /// the selected sprite, then replays those selections through MakerManager.
    /// </summary>
    public static void RefreshCharacter()
    {
        Transform tfPanelType1 = GameObject.Find("Panel_PartsType1").transform;
        Transform tfPanelType2 = null;
        string type1_name = string.Empty;
        string type2_name = string.Empty;

        for (int i = 0; i < tfPanelType1.childCount; i++)
        {
            if ((tfPanelType1.GetChild(i).Find("Image") != null) &&
                (tfPanelType1.GetChild(i).GetComponent<Image>().color != Color.white))
            {
                type1_name = tfPanelType1.GetChild(i).name;
                // "Button_PartsType1_Head" gives segment 2 "Head", so the panel searched is
                // "Panel_PartsType2_Head".
                tfPanelType2 = GameObject.Find("Panel_PartsType2_" + SplitString(tfPanelType1.GetChild(i).name, "_", 2)).transform;
                break;
            }
        }

        for (int i = 0; i < tfPanelType2.childCount; i++)
        {
            if ((tfPanelType2.GetChild(i).Find("Image") != null) &&
                (tfPanelType2.GetChild(i).GetComponent<Image>().sprite.name == "UI_PartsType2_Button_Selected"))
            {
                type2_name = tfPanelType2.GetChild(i).name;
                break;
            }
        }

        var script = GameObject.Find("Main Camera").GetComponent<MakerManager>();
        // Head and Makeup are selected first; the captured Type1 and Type2 names are restored
        // afterwards, and the setting option is selected last.
        script.SelectPartsType1("Button_PartsType1_Head");
        script.SelectPartsType1("Button_PartsType1_Makeup");
        script.SelectPartsType1(type1_name);
        script.SelectPartsType2(type2_name);
        script.SelectOption("Button_Option_Setting");
    }

    public static void MoveScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
