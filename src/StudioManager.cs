using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

/// <summary>
/// Places characters in the photo studio. Each character is a clone of the character image prefab
/// under _characterImages, with a row of the same name in _content_CharacterImage.
/// </summary>
public class StudioManager : MonoBehaviour
{
    public GameObject _prefabs_Character;
    public GameObject _prefabs_CharacterList;
    public Transform _content_CharacterImage;
    public Transform _characterImages;

    /// <summary>
    /// With bNew, name is a .chr file name and the character is named "name.N", N a number that no
    /// character of that file has. Otherwise name is a saved character's full name.
    /// </summary>
    public string CreateNewCharacter(string name, bool bNew)
    {
        if (bNew)
        {
            int number = 1;
            while (_characterImages.Find(name + "." + number) != null) number++;
            name = name + "." + number;
        }

        // The new character is front-most: its order is the count of characters before it.
        int count = _content_CharacterImage.childCount;
        GameObject character = Instantiate(_prefabs_Character, _characterImages);
        character.name = name;
        character.GetComponent<SortingGroup>().sortingOrder = count;

        GameObject row = Instantiate(_prefabs_CharacterList, _content_CharacterImage);
        row.name = name;
        row.transform.Find("Text").GetComponent<Text>().text = name;
        CommonModule.SetContentSize(_content_CharacterImage, count + 1, 1, _prefabs_CharacterList.GetComponent<RectTransform>().sizeDelta.y + 1f);
        SortingCharacterImage();
        return name;
    }

    /// <summary>
    /// Lays the rows out in their characters' sortingOrder, front-most first.
    /// </summary>
    public void SortingCharacterImage()
    {
        List<Transform> rows = new List<Transform>();
        for (int i = 0; i < _content_CharacterImage.childCount; i++)
        {
            rows.Add(_content_CharacterImage.GetChild(i));
        }
        rows.Sort((a, b) => SortNumber(b).CompareTo(SortNumber(a)));

        for (int i = 0; i < rows.Count; i++)
        {
            rows[i].SetSiblingIndex(i);
            CommonModule.SetContentsPosition(rows[i], i, 1, 1f);
        }
    }

    int SortNumber(Transform row)
    {
        return _characterImages.Find(row.name).GetComponent<SortingGroup>().sortingOrder;
    }
}
