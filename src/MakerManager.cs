/*
 * Drives a Unity character maker screen. It loads the selectable parts for each part type from an
 * XML resource, builds scrollable button grids for parts and for saved palette colors, and applies
 * parts, colors and horizontal flips to layered sprites under the CharacterImage object. UI
 * buttons call the public methods, and the code tells buttons apart by their GameObject names,
 * reading the panel or type they stand for from segments of those names. selectedGroup,
 * selectedPartsType and _selectedColorNumber are shared state that PartsSetting, the color
 * property and ChangeColor all read. The palette persists in PlayerPrefs under PaletteColor as a
 * slash-separated string, rewritten whenever swatches are added, removed or reset.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using uCPf;

/// <summary>
/// Character layers are looked up by name as Character_{type}_{n}. Loops here treat n from 0 to 4
/// as the layers to flip and n from 1 to 3 as color slots. Start must run before any other method,
/// since they all use the references it caches and the PartsLists it fills.
/// </summary>
public class MakerManager : MonoBehaviour
{
    public Sprite[] _sprite_partsType1;
    public Sprite[] _sprite_Tab;
    /// <summary>
    /// Index 0 is the delete button's normal sprite and index 1 its delete-mode sprite, as chosen
    /// in DeletePaletteColor.
    /// </summary>
    public Sprite[] _sprite_Palette_Delete;
    /// <summary>
    /// Index 0 is for a usable but inactive color slot button, 1 for the active one and 2 for an
    /// unusable one, as chosen in SelectColorNumber.
    /// </summary>
    public Sprite[] _sprite_ColorButton;
    public Sprite _sprite_PartsType2_UnSelected;
    public Sprite _sprite_PartsType2_Selected;
    public Sprite _sprite_Null;
    /// <summary>
    /// Icons for a None entry in the parts grid. Index 0 is for the hair, eyebrow, mole, cheek and
    /// hairpin types, and index 1 for Highlight; any other type gets a transparent button instead.
    /// </summary>
    public Sprite[] _sprite_None;

    /// <summary>
    /// Instantiated copies are found by their default clone name, so this prefab's clone must be
    /// named Button_Palette_Color_(Clone).
    /// </summary>
    public GameObject _prefabs_Palette_Color;
    /// <summary>
    /// Its clone must be named Button_Parts_(Clone), for the same Find in LoadPartsList.
    /// </summary>
    public GameObject _prefabs_Parts;
    /// <summary>
    /// Extra renderers that follow color changes. skinImage takes every Head color; hairImage and
    /// pupilImage take hair or pupil colors only while the Coincidence toggle is on.
    /// </summary>
    public GameObject[] skinImage;
    public GameObject[] hairImage;
    public GameObject[] pupilImage;

    private Transform _characterImage = null;
    private Scrollbar _scrollbar_Parts = null;
    private Transform _content_Parts = null;
    private Transform _image_PartsSelector = null;

    private Transform _panel_Color = null;
    private ColorPicker _colorPicker = null;
    private Transform _content_Palette = null;
    private Image _button_Palette_Delete = null;

    /// <summary>
    /// Active color slot of the current part type. 0 means no slot, so the picker is not tied to
    /// any layer.
    /// </summary>
    private int _selectedColorNumber = 0;
    /// <summary>
    /// When true, clicking a swatch deletes it instead of loading its color. Nearly every action
    /// switches it back off through DeletePaletteColor(true).
    /// </summary>
    private bool bPaletteDeleteMode = false;

    /// <summary>
    /// Stays true until Update sees the color picker's text fields agree with its color.
    /// </summary>
    private bool startScene = true;
    private PartsTypeGroup selectedGroup = PartsTypeGroup.Head;
    private CommonModule.PartsType selectedPartsType = CommonModule.PartsType.Eyebrow;
    /// <summary>
    /// One dictionary per part type, indexed by the enum value cast to int and keyed by part name.
    /// Types with no element in the XML keep a null slot.
    /// </summary>
    Dictionary<string, Parts>[] PartsLists = new Dictionary<string, Parts>[System.Enum.GetValues(typeof(CommonModule.PartsType)).Length];

    private enum PartsTypeGroup
    {
        Head, Makeup, Hair, Clothing
    }

    /// <summary>
    /// Exposes the active slot's layer color. Writes go through ChangeColor so linked renderers
    /// follow. With slot 0, reads give white and writes are dropped.
    /// </summary>
    public Color color
    {
        get
        {
            if (_selectedColorNumber == 0) return new Color(1.0f, 1.0f, 1.0f);
            else return _characterImage.Find("Character_" + selectedPartsType + "_" + _selectedColorNumber).GetComponent<SpriteRenderer>().color;
        }
        set
        {
            if (_selectedColorNumber == 0) return;
            ChangeColor(selectedPartsType, _selectedColorNumber, value);
        }
    }
	void Start()
    {
        // Requests a 720 by 1280 fullscreen display.
        Screen.SetResolution(720, 1280, true);

        // Every lookup below follows exact object names in the scene. Renaming any of them makes
        // Find return null, and the following GetComponent or Find call throws.
        _characterImage = GameObject.Find("CharacterImage").transform;
        _scrollbar_Parts = GameObject.Find("Canvas").transform.Find("Panel_Parts").Find("Scroll_PartsList").Find("Scrollbar Vertical").GetComponent<Scrollbar>();
        _content_Parts = GameObject.Find("Canvas").transform.Find("Panel_Parts").Find("Scroll_PartsList").Find("Viewport").Find("Content");
        _image_PartsSelector = _content_Parts.Find("Image_PartsSelector");

        _panel_Color = GameObject.Find("Canvas").transform.Find("Panel_Color");
        _colorPicker = _panel_Color.Find("PresetColorPicker").GetComponent<ColorPicker>();
        _content_Palette = _panel_Color.Find("Scroll_Palette").Find("Viewport").Find("Content");
        _button_Palette_Delete = _panel_Color.Find("Button_Palette_Delete").GetComponent<Image>();

        // The resource's root holds one element per part type. Each of those holds one element per
        // part, named after the part.
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(Resources.Load<TextAsset>("XML/PartsList").text);
        XmlElement root = xmlDoc.DocumentElement;
        for (int i = 0; i < root.ChildNodes.Count; i++)
        {
            // The element name is matched to a PartsType ignoring case, so an element named
            // eyebrow maps to Eyebrow. An unknown name makes Enum.Parse throw and ends Start
            // there.
            CommonModule.PartsType partsType = (CommonModule.PartsType)System.Enum.Parse(typeof(CommonModule.PartsType), root.ChildNodes[i].Name, true);

            PartsLists[(int)partsType] = new Dictionary<string, Parts>();
            // The foreach casts each child node to XmlElement, so a comment or text node inside a
            // type element throws.
            foreach (XmlElement child in root.ChildNodes[i])
            {
                string name = child.Name;
                bool boolReversal = false;
                // Only the presence of a child element named Reversal matters. Any other child
                // element is ignored.
                foreach (XmlNode detail in child.ChildNodes)
                {
                    switch (detail.Name)
                    {
                        case "Reversal":
                            boolReversal = true;
                            break;
                    }
                }
                // Add throws on a part name repeated within one type. LoadPartsList lays out the
                // grid in this dictionary's enumeration order.
                PartsLists[(int)partsType].Add(name, new Parts(name, boolReversal));
            }
        }
        xmlDoc = null;

        // The palette and default character are set up before the first group is selected, so
        // PartsSetting finds loaded layers. The Color panel is shown last, and Update waits on it.
        LoadPaletteColor();
        DefaultCharacter();
        SelectPartsType1("Button_PartsType1_Head");
        SelectOption("Button_Option_Color");

        // Korean keeps the labels as set in the scene; every other system language gets English
        // texts.
        if (Application.systemLanguage != SystemLanguage.Korean)
        {
            _panel_Color.Find("Toggle_Reversal").Find("Label").GetComponent<Text>().text = "Reverse";
            _panel_Color.Find("Toggle_Coincidence").Find("Label").GetComponent<Text>().text = "Color =";
            _panel_Color.Find("Button_ColorSelect_1").Find("Text").GetComponent<Text>().text = "Color 1";
            _panel_Color.Find("Button_ColorSelect_2").Find("Text").GetComponent<Text>().text = "Color 2";
            _panel_Color.Find("Button_ColorSelect_3").Find("Text").GetComponent<Text>().text = "Color 3";
            _panel_Color.Find("Button_ResetColor").Find("Text").GetComponent<Text>().text = "Reset";
        }
    }
    void Update()
    {
        // Each frame until the check passes, the picker refreshes its UI and its color is compared
        // with its R, G and B input texts divided by 255. For example, texts 255, 0 and 0 give (1,
        // 0, 0). Once they agree, the Parts panel replaces the Color panel and this object's
        // AudioSource is switched on.
        if (startScene == true)
        {
            _colorPicker.UpdateUI();
            if (_colorPicker.color == new Color(
                float.Parse(_panel_Color.Find("PresetColorPicker").Find("InputField_R").Find("Text").GetComponent<Text>().text) / 255.0f,
                float.Parse(_panel_Color.Find("PresetColorPicker").Find("InputField_G").Find("Text").GetComponent<Text>().text) / 255.0f,
                float.Parse(_panel_Color.Find("PresetColorPicker").Find("InputField_B").Find("Text").GetComponent<Text>().text) / 255.0f
                ))
            {
                startScene = false;
                SelectOption("Button_Option_Parts");
                GetComponent<AudioSource>().enabled = true;
            }
        }
    }
    /// <summary>
    /// Shows the option panel that matches the clicked button and hides the others. An empty
    /// argument means the call came from a UI event, so the name is taken from the currently
    /// selected GameObject.
    /// </summary>
    public void SelectOption(string selectName)
    {
        GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioManager>()._audio_Technosynth3);

        if (selectName == string.Empty) selectName = EventSystem.current.currentSelectedGameObject.name;
        Transform panel_Option = GameObject.Find("Panel_Option").transform;
        for (int i = 0; i < panel_Option.childCount; i++)
        {
            // Children without a Button are skipped.
            if (panel_Option.GetChild(i).GetComponent<Button>() != null)
            {
                if (panel_Option.GetChild(i).name == selectName)
                {
                    panel_Option.GetChild(i).GetComponent<Image>().sprite = _sprite_PartsType2_Selected;
                    // The panel name is Panel_ plus the segment CommonModule.SplitString returns
                    // for index 2 of the button name, so Button_Option_Parts must line up with a
                    // Panel_Parts under Canvas. Transform.Find also reaches panels that are
                    // currently inactive.
                    GameObject.Find("Canvas").transform.Find("Panel_" + CommonModule.SplitString(panel_Option.GetChild(i).name, "_", 2)).gameObject.SetActive(true);
                }
                else
                {
                    panel_Option.GetChild(i).GetComponent<Image>().sprite = _sprite_PartsType2_UnSelected;
                    GameObject.Find("Canvas").transform.Find("Panel_" + CommonModule.SplitString(panel_Option.GetChild(i).name, "_", 2)).gameObject.SetActive(false);
                }
            }
        }
        // Switching options also leaves palette delete mode.
        DeletePaletteColor(true);
    }
    /// <summary>
    /// Colors the chosen group button black and the others white, and shows only that group's
    /// second-level panel. It then reselects whichever button in that panel already has the
    /// selected sprite, so each group keeps its last part type.
    /// </summary>
    public void SelectPartsType1(string selectName)
    {
        if (selectName == string.Empty) selectName = EventSystem.current.currentSelectedGameObject.name;
        Transform panel_PartsType1 = GameObject.Find("Panel_PartsType1").transform;
        for (int i = 0; i < panel_PartsType1.childCount; i++)
        {
            if (panel_PartsType1.GetChild(i).GetComponent<Button>() != null)
            {
                if (panel_PartsType1.GetChild(i).name == selectName)
                {
                    panel_PartsType1.GetChild(i).GetComponent<Image>().color = Color.black;
                    // Parsing ignores case; a name segment that is not a PartsTypeGroup member
                    // throws.
                    selectedGroup = (PartsTypeGroup)System.Enum.Parse(typeof(PartsTypeGroup), CommonModule.SplitString(panel_PartsType1.GetChild(i).name, "_", 2), true);
                    GameObject.Find("Canvas").transform.Find("Panel_PartsType2_" + selectedGroup.ToString()).gameObject.SetActive(true);
                }
                else
                {
                    panel_PartsType1.GetChild(i).GetComponent<Image>().color = Color.white;
                    GameObject.Find("Canvas").transform.Find("Panel_PartsType2_" + CommonModule.SplitString(panel_PartsType1.GetChild(i).name, "_", 2)).gameObject.SetActive(false);
                }
            }
        }

        // GameObject.Find returns only active objects, so this lookup depends on the panel having
        // been activated in the loop above.
        Transform panel_PartsType2 = GameObject.Find("Panel_PartsType2_" + selectedGroup.ToString()).transform;
        for (int i = 0; i < panel_PartsType2.childCount; i++)
        {
            // The test compares the sprite's asset name, so _sprite_PartsType2_Selected must be
            // the asset named UI_PartsType2_Button_Selected. If no button matches, the part type
            // stays as it was and the Parts panel is not shown.
            if (panel_PartsType2.GetChild(i).GetComponent<Button>() != null && panel_PartsType2.GetChild(i).GetComponent<Image>().sprite.name == "UI_PartsType2_Button_Selected")
            {
                SelectPartsType2(panel_PartsType2.GetChild(i).name);
                break;
            }
        }
    }
    public void SelectPartsType2(string selectName)
    {
        if (selectName == string.Empty) selectName = EventSystem.current.currentSelectedGameObject.name;
        Transform panel_PartsType2 = GameObject.Find("Panel_PartsType2_" + selectedGroup.ToString()).transform;
        for (int i = 0; i < panel_PartsType2.childCount; i++)
        {
            if (panel_PartsType2.GetChild(i).GetComponent<Button>() != null)
            {
                if (panel_PartsType2.GetChild(i).name == selectName)
                {
                    panel_PartsType2.GetChild(i).GetComponent<Image>().sprite = _sprite_PartsType2_Selected;
                    // The grid is rebuilt only when the type really changes. Clicking the already
                    // selected Eyebrow button just restyles the buttons and shows the Parts panel.
                    string preserveName = selectedPartsType.ToString();
                    selectedPartsType = (CommonModule.PartsType)System.Enum.Parse(typeof(CommonModule.PartsType), CommonModule.SplitString(panel_PartsType2.GetChild(i).name, "_", 2), true);
                    if (preserveName != selectedPartsType.ToString())
                        LoadPartsList();
                }
                else
                    panel_PartsType2.GetChild(i).GetComponent<Image>().sprite = _sprite_PartsType2_UnSelected;
            }
        }

        // Always ends on the Parts panel.
        SelectOption("Button_Option_Parts");
    }
    void LoadPartsList()
    {
        // Scroll to the top before the grid is rebuilt.
        _scrollbar_Parts.value = 1;

        // Walks backwards because DestroyImmediate removes each child at once and would shift the
        // indices of the children not yet visited. The selector image has no Button and survives.
        for (int i = _content_Parts.childCount - 1; i >= 0; i--)
        {
            if (_content_Parts.GetChild(i).GetComponent<Button>() != null)
            {
                _content_Parts.GetChild(i).GetComponent<Button>().onClick.RemoveAllListeners();
                DestroyImmediate(_content_Parts.GetChild(i).gameObject);
            }
        }

        int count = 0;
        CommonModule.SetContentSize(_content_Parts, PartsLists[(int)selectedPartsType].Count, 6, _prefabs_Parts.GetComponent<RectTransform>().sizeDelta.y + 1.0f);
        foreach (KeyValuePair<string, Parts> path in PartsLists[(int)selectedPartsType])
        {
            // The new copy is found by its clone name and renamed below before the next copy is
            // made, so Find always reaches the copy just created.
            Instantiate(_prefabs_Parts, _content_Parts);
            Transform t = _content_Parts.Find("Button_Parts_(Clone)");
            CommonModule.SetContentsPosition(t, count, 6, 1.0f);
            // A real part shows its {name}_View sprite from Resources/PartsImage/{type}/.
            if (path.Value.Name != "None")
                t.GetComponent<Image>().sprite = Resources.Load<Sprite>("PartsImage/" + selectedPartsType.ToString() + "/" + path.Value.Name + "_View");
            else
            {
                switch (selectedPartsType)
                {
                    case CommonModule.PartsType.Eyebrow:
                    case CommonModule.PartsType.Mole:
                    case CommonModule.PartsType.Cheek:
                    case CommonModule.PartsType.Front:
                    case CommonModule.PartsType.Side:
                    case CommonModule.PartsType.Rear:
                    case CommonModule.PartsType.Tail:
                    case CommonModule.PartsType.Ahoge:
                    case CommonModule.PartsType.Hairpin:
                        t.GetComponent<Image>().sprite = _sprite_None[0];
                        break;
                    case CommonModule.PartsType.Highlight:
                        t.GetComponent<Image>().sprite = _sprite_None[1];
                        break;
                    default:
                        t.GetComponent<Image>().color = Color.clear;
                        break;
                }
            }
            // SelectParts reads the clicked button's name, which is why each button is renamed to
            // its part name.
            t.GetComponent<Button>().onClick.AddListener(delegate { SelectParts(); });
            t.name = path.Value.Name;
            count++;
        }
        PartsSetting();

        // Scrolls so that the row holding the current part is in view.
        string selectPartsImage = CommonModule.FindPartsName(selectedPartsType);
        for (int i = 0; i < _content_Parts.childCount; i++)
        {
            if (_content_Parts.GetChild(i).name == selectPartsImage)
            {
                // rMax counts the rows of six entries and rSelect is the 1-based row of child i,
                // both treating the selector as the one child ahead of the entries. With 30 parts,
                // childCount is 31 and rMax is 5. A part at child 1 gives rSelect 1 and value
                // (5-3-1)/(5-4) = 1, the top; one at child 7 gives rSelect 2 and value 0.
                int rMax = (_content_Parts.childCount - 2) / 6 + 1;
                int rSelect = (i - 1) / 6 + 1;
                _scrollbar_Parts.value = (rMax - 3.0f - rSelect) / (rMax - 4.0f);
                break;
            }
        }
    }
    /// <summary>
    /// Applies the clicked part to the character. It loads the part by the button's name, clears
    /// the flip on its layers 0 to 4, unticks the reverse toggle, then refreshes the color panel
    /// for the new part.
    /// </summary>
    public void SelectParts()
    {
        Debug.Log(EventSystem.current.currentSelectedGameObject.name);

        GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioManager>()._audio_Technosynth4);

        CommonModule.LoadPartsImage(selectedPartsType, EventSystem.current.currentSelectedGameObject.name, "CharacterImage");
        for (int i = 0; i <= 4; i++)
        {
            Transform t = _characterImage.Find("Character_" + selectedPartsType + "_" + i);
            if (t != null)
                t.eulerAngles = new Vector2(0, 0);
        }
        _panel_Color.Find("Toggle_Reversal").GetComponent<Toggle>().isOn = false;
        PartsSetting();
    }
    /// <summary>
    /// Brings the color panel in line with the current part of selectedPartsType. It sets the
    /// reverse toggle, the selector frame, the coincidence toggle, which of the three slot buttons
    /// are usable, and the active slot.
    /// </summary>
    private void PartsSetting()
    {
        string name = CommonModule.FindPartsName(selectedPartsType);
        // Any name other than None must be a key in the list loaded from the XML, or the indexer
        // throws KeyNotFoundException.
        if (name == "None" || PartsLists[(int)selectedPartsType][name].BoolReversal == false)
        {
            _panel_Color.Find("Toggle_Reversal").GetComponent<Toggle>().isOn = false;
            _panel_Color.Find("Toggle_Reversal").gameObject.SetActive(false);
        }
        else
        {
            _panel_Color.Find("Toggle_Reversal").gameObject.SetActive(true);
            // The toggle is ticked if any of layers 0 to 4 is turned to (0, 180). Reaching i == 4
            // without such a layer unticks it.
            for (int i = 0; i <= 4; i++)
            {
                Transform t = _characterImage.Find("Character_" + selectedPartsType + "_" + i);
                if (t != null && t.eulerAngles == new Vector3(0, 180))
                {
                    _panel_Color.Find("Toggle_Reversal").GetComponent<Toggle>().isOn = true;
                    break;
                }
                else if (i == 4) _panel_Color.Find("Toggle_Reversal").GetComponent<Toggle>().isOn = false;
            }
        }
        // Moves the selection frame onto the grid button of the current part, which must exist
        // under exactly that name.
        _image_PartsSelector.localPosition = _content_Parts.Find(name).localPosition;
        switch (selectedPartsType)
        {
            case CommonModule.PartsType.Front:
            case CommonModule.PartsType.Side:
            case CommonModule.PartsType.Rear:
            case CommonModule.PartsType.Tail:
            case CommonModule.PartsType.Ahoge:
                _panel_Color.Find("Toggle_Coincidence").gameObject.SetActive(true);
                // For hair types the toggle is ticked only when every hairImage color equals the
                // first one; three renderers with the third different leave it unticked. With
                // fewer than two renderers the loop does not run and the toggle keeps its state.
                for (int i = 1; i < hairImage.Length; i++)
                {
                    if (hairImage[0].GetComponent<SpriteRenderer>().color != hairImage[i].GetComponent<SpriteRenderer>().color)
                    {
                        _panel_Color.Find("Toggle_Coincidence").GetComponent<Toggle>().isOn = false;
                        break;
                    }
                    else if (i == hairImage.Length - 1) _panel_Color.Find("Toggle_Coincidence").GetComponent<Toggle>().isOn = true;
                }
                break;
            case CommonModule.PartsType.Pupil:
                _panel_Color.Find("Toggle_Coincidence").gameObject.SetActive(true);
                // Pupils compare only the first two pupilImage renderers.
                if (pupilImage[0].GetComponent<SpriteRenderer>().color == pupilImage[1].GetComponent<SpriteRenderer>().color)
                {
                    _panel_Color.Find("Toggle_Coincidence").GetComponent<Toggle>().isOn = true;
                }
                else _panel_Color.Find("Toggle_Coincidence").GetComponent<Toggle>().isOn = false;
                break;
            default:
                _panel_Color.Find("Toggle_Coincidence").gameObject.SetActive(false);
                break;
        }

        // A slot button is usable only if its layer exists and currently holds a sprite.
        for (int i = 1; i <= 3; i++)
        {
            Transform t = _characterImage.Find("Character_" + selectedPartsType + "_" + i);
            if (t != null && t.GetComponent<SpriteRenderer>().sprite != null)
            {
                _panel_Color.Find("Button_ColorSelect_" + i).GetComponent<Button>().enabled = true;
            }
            else
            {
                _panel_Color.Find("Button_ColorSelect_" + i).GetComponent<Button>().enabled = false;
            }
        }

        // Slot 1 becomes active when usable; otherwise slot 0, which leaves the picker untied to
        // any layer.
        if (_panel_Color.Find("Button_ColorSelect_1").GetComponent<Button>().enabled == true)
            SelectColorNumber(1);
        else
            SelectColorNumber(0);
    }
    /// <summary>
    /// Copies the reverse toggle's state to every existing layer 0 to 4 of the current type,
    /// turning it 180 degrees around Y or back to 0.
    /// </summary>
    public void ReversalImage()
    {
        bool set = _panel_Color.Find("Toggle_Reversal").GetComponent<Toggle>().isOn;
        for (int i = 0; i <= 4; i++)
        {
            Transform t = _characterImage.Find("Character_" + selectedPartsType + "_" + i);
            if (t != null)
            {
                if (set == true)
                    t.eulerAngles = new Vector3(0, 180);
                else
                    t.eulerAngles = new Vector3(0, 0);
            }
        }
    }
    /// <summary>
    /// Restores the default look. The Main Camera's AudioSource stays disabled during the reset and
    /// RefreshCharacter, and is enabled again before the click plays on this object's source.
    /// </summary>
    public void ClickDefaultCharacter()
    {
        GameObject.Find("Main Camera").GetComponent<AudioSource>().enabled = false;
        DefaultCharacter();
        CommonModule.RefreshCharacter();
        GameObject.Find("Main Camera").GetComponent<AudioSource>().enabled = true;
        GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioManager>()._audio_Technosynth3);
    }
    void DefaultCharacter()
    {
        // Clears every layer, then loads a fixed set of parts and colors, each color given as 0 to
        // 255 components divided by 255.
        CommonModule.ResetCharacterImage("CharacterImage");

        CommonModule.LoadPartsImage(CommonModule.PartsType.Head, "Head001A", "CharacterImage");
        // A Head color also goes to every skinImage renderer.
        ChangeColor(CommonModule.PartsType.Head, 1, new Color(255.0f / 255.0f, 241.0f / 255.0f, 214.0f / 255.0f));

        CommonModule.LoadPartsImage(CommonModule.PartsType.Eyebrow, "EyebrowA005-Type1", "CharacterImage");
        ChangeColor(CommonModule.PartsType.Eyebrow, 1, new Color(0.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f));

        CommonModule.LoadPartsImage(CommonModule.PartsType.Eye, "Eye001ErA", "CharacterImage");

        CommonModule.LoadPartsImage(CommonModule.PartsType.Pupil, "Pupil007A-Type1", "CharacterImage");
        ChangeColor(CommonModule.PartsType.Pupil, 1, new Color(255.0f / 255.0f, 206.0f / 255.0f, 133.0f / 255.0f));
        // Both pupil slots get one color. Whether pupilImage follows depends on the Coincidence
        // toggle and on _selectedColorNumber at this moment, since ChangeColor reads both.
        ChangeColor(CommonModule.PartsType.Pupil, 2, new Color(255.0f / 255.0f, 206.0f / 255.0f, 133.0f / 255.0f));

        CommonModule.LoadPartsImage(CommonModule.PartsType.Highlight, "Highlight009A-Type1", "CharacterImage");

        CommonModule.LoadPartsImage(CommonModule.PartsType.Mouth, "Mouth000A-001", "CharacterImage");
        ChangeColor(CommonModule.PartsType.Mouth, 1, new Color(0 / 255.0f, 0 / 255.0f, 0 / 255.0f));

        CommonModule.LoadPartsImage(CommonModule.PartsType.Cheek, "Cheek006", "CharacterImage");
        ChangeColor(CommonModule.PartsType.Cheek, 1, new Color(255.0f / 255.0f, 135.0f / 255.0f, 135.0f / 255.0f));

        CommonModule.LoadPartsImage(CommonModule.PartsType.Front, "Front002MdA", "CharacterImage");
        ChangeColor(CommonModule.PartsType.Front, 1, new Color(145.0f / 255.0f, 136.0f / 255.0f, 118.0f / 255.0f));

        CommonModule.LoadPartsImage(CommonModule.PartsType.Rear, "Rear010NzA", "CharacterImage");
        ChangeColor(CommonModule.PartsType.Rear, 1, new Color(145.0f / 255.0f, 136.0f / 255.0f, 118.0f / 255.0f));

        // These three types get a color with no part loaded, so their Character_{type}_1 objects
        // must exist after ResetCharacterImage. Otherwise Find returns null and the call throws.
        ChangeColor(CommonModule.PartsType.Ahoge, 1, new Color(145.0f / 255.0f, 136.0f / 255.0f, 118.0f / 255.0f));
        ChangeColor(CommonModule.PartsType.Tail, 1, new Color(145.0f / 255.0f, 136.0f / 255.0f, 118.0f / 255.0f));
        ChangeColor(CommonModule.PartsType.Side, 1, new Color(145.0f / 255.0f, 136.0f / 255.0f, 118.0f / 255.0f));

        CommonModule.LoadPartsImage(CommonModule.PartsType.Top, "Top001ErA", "CharacterImage");
        ChangeColor(CommonModule.PartsType.Top, 1, new Color(59.0f / 255.0f, 122.0f / 255.0f, 192.0f / 255.0f));
        ChangeColor(CommonModule.PartsType.Top, 3, new Color(255.0f / 255.0f, 171.0f / 255.0f, 171.0f / 255.0f));

        CommonModule.LoadPartsImage(CommonModule.PartsType.Bottom, "Bottom001ErA", "CharacterImage");
        ChangeColor(CommonModule.PartsType.Bottom, 1, new Color(92.0f / 255.0f, 100.0f / 255.0f, 114.0f / 255.0f));
        ChangeColor(CommonModule.PartsType.Bottom, 2, new Color(67.0f / 255.0f, 67.0f / 255.0f, 67.0f / 255.0f));
        ChangeColor(CommonModule.PartsType.Bottom, 3, new Color(177.0f / 255.0f, 144.0f / 255.0f, 52.0f / 255.0f));

        // Flips left from a previous look are cleared on every layer, not only on the ones loaded
        // here.
        for (int i = 0; i < _characterImage.childCount; i++)
        {
            _characterImage.GetChild(i).eulerAngles = new Vector2(0, 0);
        }
    }
    /// <summary>
    /// Rebuilds the swatch grid, two per row, from the PaletteColor preference.
    /// </summary>
    void LoadPaletteColor()
    {
        // Backwards for the same reason as in LoadPartsList: DestroyImmediate shifts the remaining
        // indices.
        for (int i = _content_Palette.childCount - 1; i >= 0; i--)
        {
            if (_content_Palette.GetChild(i).GetComponent<Button>() != null)
            {
                _content_Palette.GetChild(i).GetComponent<Button>().onClick.RemoveAllListeners();
                DestroyImmediate(_content_Palette.GetChild(i).gameObject);
            }
        }

        string palette = PlayerPrefs.GetString("PaletteColor", string.Empty);
        // An empty string counts as missing. After every swatch has been deleted, the next load
        // writes the default palette again.
        if(palette == string.Empty)
        {
            ResetPaletteColor();
            palette = PlayerPrefs.GetString("PaletteColor", string.Empty);
        }

        // The format is records separated by "/", each "r_g_b" with floats from 0 to 1, written
        // by PaletteRecord. The Split calls and float.Parse depend on exactly this layout.
        string[] paletteRecord = palette.Split('/');

        CommonModule.SetContentSize(_content_Palette, paletteRecord.Length, 2, _prefabs_Palette_Color.GetComponent<RectTransform>().sizeDelta.y + 1.0f);
        for (int i = 0; i < paletteRecord.Length; i++)
        {
            Instantiate(_prefabs_Palette_Color, _content_Palette);
            // Found by clone name and renamed below before the next copy, as in the parts grid.
            Transform t = _content_Palette.Find("Button_Palette_Color_(Clone)");
            CommonModule.SetContentsPosition(t, i, 2, 1.0f);
            // A record such as 0.5_1_0.75 splits into three strings. A record with fewer than
            // three parts makes the indexer throw.
            string[] rgb = paletteRecord[i].Split('_');
            t.GetComponent<Image>().color = new Color(
                float.Parse(rgb[0], CultureInfo.InvariantCulture),
                float.Parse(rgb[1], CultureInfo.InvariantCulture),
                float.Parse(rgb[2], CultureInfo.InvariantCulture)
                );
            t.GetComponent<Button>().onClick.AddListener(delegate { SelectPaletteColor(); });
            t.name = "Button_Palette_Color_" + i;
        }
    }
    /// <summary>
    /// Adds the picker's current color both to the stored string and as a new swatch at the end of
    /// the grid.
    /// </summary>
    public void SavePaletteColor()
    {
        GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioManager>()._audio_Click);

        string save;
        string palette = PlayerPrefs.GetString("PaletteColor", string.Empty);
        // The separator is added only when something is already stored: an empty string becomes
        // 1_0.5_0.5, while 0.5_0.5_1 becomes 0.5_0.5_1/1_0.5_0.5.
        if (palette != string.Empty) palette += "/";
        save = palette + PaletteRecord(_colorPicker.color);
        PlayerPrefs.SetString("PaletteColor", save);

        // The new swatch's index is the child count before it is added, which lines up with its
        // position only while the content holds swatches alone.
        int count = _content_Palette.childCount;
        Instantiate(_prefabs_Palette_Color, _content_Palette);
        Transform t = _content_Palette.Find("Button_Palette_Color_(Clone)");
        CommonModule.SetContentsPosition(t, count, 2, 1.0f);
        t.GetComponent<Image>().color = _colorPicker.color;
        t.GetComponent<Button>().onClick.AddListener(delegate { SelectPaletteColor(); });
        t.name = "Button_Palette_Color_" + count;
        CommonModule.SetContentSize(_content_Palette, _content_Palette.childCount, 2, _prefabs_Palette_Color.GetComponent<RectTransform>().sizeDelta.y + 1.0f);
        DeletePaletteColor(true);
    }
    // One palette record, "r_g_b", written with a dot on every locale.
    static string PaletteRecord(Color color)
    {
        // Alpha is not written, so swatches rebuilt by LoadPaletteColor come back opaque.
        return color.r.ToString(CultureInfo.InvariantCulture) + "_" + color.g.ToString(CultureInfo.InvariantCulture) + "_" + color.b.ToString(CultureInfo.InvariantCulture);
    }
    /// <summary>
    /// With bOff true, delete mode is forced off silently; with false the mode flips and a click
    /// plays. The button sprite then follows the mode. It returns early if Start has not yet cached
    /// the button.
    /// </summary>
    public void DeletePaletteColor(bool bOff)
    {
        if (_button_Palette_Delete == null) return;
        if (bOff == true)
        {
            bPaletteDeleteMode = false;
        }
        else
        {
            GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioManager>()._audio_Click);
            bPaletteDeleteMode = !bPaletteDeleteMode;
        }
        if (bPaletteDeleteMode == true)
        {
            _button_Palette_Delete.sprite = _sprite_Palette_Delete[1];
        }
        else
        {
            _button_Palette_Delete.sprite = _sprite_Palette_Delete[0];
        }
    }
    public void ClickResetPaletteColor()
    {
        // Removing the key makes LoadPaletteColor write and show the defaults.
        PlayerPrefs.DeleteKey("PaletteColor");
        LoadPaletteColor();
        DeletePaletteColor(true);
    }
    /// <summary>
    /// Stores 17 fixed records. The last has no trailing slash, so Split yields exactly 17
    /// swatches. The bubble sound also plays when LoadPaletteColor calls this during Start.
    /// </summary>
    void ResetPaletteColor()
    {
        GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioManager>()._audio_Bubble);
        string reset;
        reset = "1_0.945098_0.8392157/";
        reset += "1_0.9247086_0.7908572/";
        reset += "0.9790477_0.8569969_0.6400175/";
        reset += "0.8838096_0.6701465_0.4902197/";
        reset += "0.5_0.5_0.5/";
        reset += "1_0.5_0.5/";
        reset += "1_0.5_0.75/";
        reset += "1_0.5_1/";
        reset += "0.75_0.5_1/";
        reset += "0.5_0.5_1/";
        reset += "0.5_0.75_1/";
        reset += "0.5_1_1/";
        reset += "0.5_1_0.75/";
        reset += "0.5_1_0.5/";
        reset += "0.75_1_0.5/";
        reset += "1_1_0.5/";
        reset += "1_0.75_0.5";
        PlayerPrefs.SetString("PaletteColor", reset);
    }
    public void SelectPaletteColor()
    {
        GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioManager>()._audio_Technosynth4);

        if (bPaletteDeleteMode)
        {
            string save = string.Empty;
            // The swatch is destroyed before the loop, so the remaining children move into the gap
            // and the stored string is rebuilt from their colors in order. Deleting the second of
            // three swatches leaves the records of the first and third.
            DestroyImmediate(EventSystem.current.currentSelectedGameObject);
            for (int i = 0; i < _content_Palette.childCount; i++)
            {
                CommonModule.SetContentsPosition(_content_Palette.GetChild(i), i, 2, 1.0f);
                if (save != string.Empty) save += "/";
                Color saveColor = _content_Palette.GetChild(i).GetComponent<Image>().color;
                save += PaletteRecord(saveColor);
            }
            CommonModule.SetContentSize(_content_Palette, _content_Palette.childCount, 2, _prefabs_Palette_Color.GetComponent<RectTransform>().sizeDelta.y + 1.0f);
            // Deleting the last swatch stores an empty string.
            PlayerPrefs.SetString("PaletteColor", save);
            DeletePaletteColor(true);
        }
        else
        {
            // Outside delete mode, the swatch's color is only loaded into the picker.
            _colorPicker.color = EventSystem.current.currentSelectedGameObject.GetComponent<Image>().color;
            _colorPicker.UpdateUI();
        }
    }
    /// <summary>
    /// Makes slot iNum active, loads its layer color into the picker, and restyles the three slot
    /// buttons.
    /// </summary>
    public void SelectColorNumber(int iNum)
    {
        _selectedColorNumber = iNum;
        if (_selectedColorNumber != 0)
        {
            // For a non-zero iNum, the layer Character_{type}_{iNum} must exist.
            _colorPicker.color = _characterImage.Find("Character_" + selectedPartsType + "_" + _selectedColorNumber).GetComponent<SpriteRenderer>().color;
            _colorPicker.UpdateUI();
        }

        // Sprite 1 marks the active slot, 0 another usable slot and 2 an unusable one. Active and
        // unusable slots share one pair of text offsets; usable inactive slots get the mirrored
        // pair.
        for (int i = 1; i < 4; i++)
        {
            Transform t = _panel_Color.Find("Button_ColorSelect_" + i);
            if (t.GetComponent<Button>().enabled == true)
            {
                if (i == _selectedColorNumber)
                {
                    t.GetComponent<Image>().sprite = _sprite_ColorButton[1];
                    t.Find("Text").GetComponent<RectTransform>().offsetMax = new Vector2(0, -5.45f);
                    t.Find("Text").GetComponent<RectTransform>().offsetMin = new Vector2(2.45f, 0);
                }
                else
                {
                    t.GetComponent<Image>().sprite = _sprite_ColorButton[0];
                    t.Find("Text").GetComponent<RectTransform>().offsetMax = new Vector2(-2.45f, 0);
                    t.Find("Text").GetComponent<RectTransform>().offsetMin = new Vector2(0, 5.45f);
                }
            }
            else
            {
                t.GetComponent<Image>().sprite = _sprite_ColorButton[2];
                t.Find("Text").GetComponent<RectTransform>().offsetMax = new Vector2(0, -5.45f);
                t.Find("Text").GetComponent<RectTransform>().offsetMin = new Vector2(2.45f, 0);
            }
        }
        DeletePaletteColor(true);
    }
    /// <summary>
    /// When the Coincidence toggle is ticked, copies layer 1 of the current type onto the linked
    /// renderers: all hairImage for hair types, only pupilImage[1] for pupils. Unticking changes
    /// nothing.
    /// </summary>
    public void CoincidenceColor()
    {
        if (_panel_Color.Find("Toggle_Coincidence").GetComponent<Toggle>().isOn == true)
        {
            switch (selectedPartsType)
            {
                case CommonModule.PartsType.Front:
                case CommonModule.PartsType.Side:
                case CommonModule.PartsType.Rear:
                case CommonModule.PartsType.Tail:
                case CommonModule.PartsType.Ahoge:
                    for (int i = 0; i < hairImage.Length; i++)
                    {
                        hairImage[i].GetComponent<SpriteRenderer>().color = _characterImage.Find("Character_" + selectedPartsType + "_1").GetComponent<SpriteRenderer>().color;
                    }
                    break;
                case CommonModule.PartsType.Pupil:
                    pupilImage[1].GetComponent<SpriteRenderer>().color = _characterImage.Find("Character_" + selectedPartsType + "_1").GetComponent<SpriteRenderer>().color;
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Sets one layer's color, then spreads it to linked renderers by type.
    /// </summary>
    void ChangeColor(CommonModule.PartsType partsType, int iNum, Color color)
    {
        _characterImage.Find("Character_" + partsType + "_" + iNum).GetComponent<SpriteRenderer>().color = color;
        switch (partsType)
        {
            case CommonModule.PartsType.Head:
                for (int i = 0; i < skinImage.Length; i++)
                {
                    skinImage[i].GetComponent<SpriteRenderer>().color = color;
                }
                break;
            case CommonModule.PartsType.Front:
            case CommonModule.PartsType.Side:
            case CommonModule.PartsType.Rear:
            case CommonModule.PartsType.Tail:
            case CommonModule.PartsType.Ahoge:
                // Hair color spreads only from slot 1, and only while the toggle is on.
                if (iNum == 1 && _panel_Color.Find("Toggle_Coincidence").GetComponent<Toggle>().isOn == true)
                {
                    for (int i = 0; i < hairImage.Length; i++)
                    {
                        hairImage[i].GetComponent<SpriteRenderer>().color = color;
                    }
                }
                break;
            case CommonModule.PartsType.Pupil:
                // The test reads the active slot in _selectedColorNumber, not iNum. While slot 3
                // is active nothing spreads, whatever slot is written.
                if (_panel_Color.Find("Toggle_Coincidence").GetComponent<Toggle>().isOn == true && _selectedColorNumber != 3)
                {
                    for (int i = 0; i < pupilImage.Length; i++)
                    {
                        pupilImage[i].GetComponent<SpriteRenderer>().color = color;
                    }
                }
                break;
            default:
                break;
        }
        // Every color change also leaves palette delete mode.
        DeletePaletteColor(true);
    }
}
