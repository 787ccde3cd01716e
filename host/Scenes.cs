/*
 * Builds both scenes from code. Each builder makes the camera with its audio, the ads object and
 * the event system, the character images and a canvas of named panels. It wires every button,
 * toggle and picker to a method on the managers it adds to the camera, then fills those managers'
 * fields with sprites, prefabs, lists and image objects. Names matter, since Program finds
 * controls by them and the builders look up character parts by the names CharacterImage gives.
 * Canvas must run before anything reads save._prefabs_Save, and each prefab is taken out of the
 * scene as it is made.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.UI;
using uCPf;

/// <summary>
/// Builds the two scenes in code, as the engine would load them from their scene files, with each
/// control wired to what it calls (shared/scenes.md).
/// </summary>
public static class Scenes
{
    public static void CharacterMaker()
    {
        GameObject camera = MainCamera(out AudioManager audio);
        MakerManager maker = camera.AddComponent<MakerManager>();
        SaveManager save = camera.AddComponent<SaveManager>();
        // MakerManager.Update enables it once the picker is in step.
        camera.GetComponent<AudioSource>().enabled = false;
        // The character's renderers come from this object; the lines at the end of this method
        // look up its children by name.
        Transform image = CharacterImage("CharacterImage", null).transform;
        CharacterImage("CharacterPreview", null);
        Transform canvas = Canvas(save);

        Transform option = Ui("Panel_Option", canvas);
        // Every option button passes an empty string; Program.Click selects the clicked button
        // before its onClick runs.
        foreach (string name in new[] { "Parts", "Color", "Setting" })
            Button("Button_Option_" + name, option, () => maker.SelectOption(""));

        // The tabs of each group follow PartsType's order: Head, Makeup, Hair and Clothing start at these.
        string[] groups = { "Head", "Makeup", "Hair", "Clothing" };
        // The array holds one entry more than groups: group g spans first[g] to first[g + 1] - 1.
        // So Head is 0 to 5, Makeup 6 and 7, Hair 8 to 13 and Clothing 14 to 19.
        int[] first = { 0, 6, 8, 14, 20 };
        maker._sprite_PartsType2_Selected = Art("UI_PartsType2_Button_Selected");
        maker._sprite_PartsType2_UnSelected = Art("UI_PartsType2_Button_UnSelected");
        Transform type1 = Ui("Panel_PartsType1", canvas);
        for (int g = 0; g < groups.Length; g++)
        {
            Ui("Image", Button("Button_PartsType1_" + groups[g], type1, () => maker.SelectPartsType1("")), typeof(Image));
            Transform type2 = Ui("Panel_PartsType2_" + groups[g], canvas);
            for (int p = first[g]; p < first[g + 1]; p++)
            {
                // The cast gives the PartsType member's name for p, so tab names follow the enum.
                Transform tab = Button("Button_PartsType2_" + (CommonModule.PartsType)p, type2, () => maker.SelectPartsType2(""));
                // Each group's first tab starts with the selected sprite, the others with the
                // unselected one.
                tab.GetComponent<Image>().sprite = p == first[g] ? maker._sprite_PartsType2_Selected : maker._sprite_PartsType2_UnSelected;
                Ui("Image", tab, typeof(Image));
            }
        }

        Transform content = Content("Scroll_PartsList", Ui("Panel_Parts", canvas));
        Ui("Image_PartsSelector", content, typeof(Image));
        // content.parent.parent is Scroll_PartsList, so the scrollbar sits beside its Viewport.
        Ui("Scrollbar Vertical", content.parent.parent, typeof(Scrollbar));

        Transform color = Ui("Panel_Color", canvas);
        ColorPicker picker = Ui("PresetColorPicker", color, typeof(ColorPicker)).GetComponent<ColorPicker>();
        // Each colour the picker reports is copied into maker.color.
        picker.onValueChanged.AddListener(c => maker.color = c);
        // The R, G and B fields hang under the picker, each with a Text child.
        foreach (string channel in new[] { "R", "G", "B" })
            Label(Ui("InputField_" + channel, picker.transform, typeof(InputField)), "Text", string.Empty);
        Content("Scroll_Palette", color);
        Button("Button_Palette_Delete", color, () => maker.DeletePaletteColor(false));
        Button("Button_Palette_Save", color, maker.SavePaletteColor);
        Label(Button("Button_ResetColor", color, maker.ClickResetPaletteColor), "Text", "초기화");
        // The Toggle helper drops the toggle's new value and calls the method without it.
        Toggle("Toggle_Reversal", color, "반전", maker.ReversalImage);
        Toggle("Toggle_Coincidence", color, "색 맞춤", maker.CoincidenceColor);
        for (int n = 1; n <= 3; n++)
        {
            // Each pass takes its own copy, so the buttons pass 1, 2 and 3; lambdas capturing n
            // would all see 4, its value after the loop.
            int number = n;
            Label(Button("Button_ColorSelect_" + n, color, () => maker.SelectColorNumber(number)), "Text", "색상 " + n);
        }

        Transform setting = Ui("Panel_Setting", canvas);
        Button("Button_DefaultCharacter", setting, maker.ClickDefaultCharacter);
        audio._button_BGM = Button("Button_BGM", setting, audio.BGMOnOff).GetComponent<Image>();
        // The BGM button starts on the first sprite, UI_BGM_On.
        audio._button_BGM.sprite = audio._sprite_BGM[0];
        Button("Button_Quit", setting, save.QuitButton);
        Button("Button_ToPhotoStudio", setting, save.ToPhotoStudio);
        save._content_Save = Content("Scroll_Save", setting);
        save._inputfield_Save = Field("InputField_Save", setting);
        Button("Button_SaveCharacter", setting, save.SaveCharacter);
        Button("Button_LoadCharacter", setting, save.LoadCharacter);
        Button("Button_DeleteCharacter", setting, save.DeleteCharacter);
        MessageBox(canvas, save);

        maker._sprite_Palette_Delete = new[] { Art("UI_Palette_Delete_Off"), Art("UI_Palette_Delete_On") };
        maker._sprite_ColorButton = new[] { Art("UI_ColorButton_UnSelected"), Art("UI_ColorButton_Selected"), Art("UI_ColorButton_Disabled") };
        maker._sprite_None = new[] { Art("UI_None"), Art("UI_None_Highlight") };
        // Part buttons are 100 square and palette swatches 50, neither with a label.
        maker._prefabs_Parts = Prefab("Button_Parts_", 100, null);
        maker._prefabs_Palette_Color = Prefab("Button_Palette_Color_", 50, null);
        // Each name must be one that CharacterImage made, a PartsType member followed by a slot
        // from 0 to 4. Otherwise Find gives null and .gameObject throws.
        maker.skinImage = new[] { image.Find("Character_Head_0").gameObject, image.Find("Character_Head_1").gameObject };
        // The five hair renderers are all slot 1 of their types.
        maker.hairImage = Array.ConvertAll(new[] { "Front", "Side", "Rear", "Tail", "Ahoge" }, type => image.Find("Character_" + type + "_1").gameObject);
        maker.pupilImage = new[] { image.Find("Character_Pupil_1").gameObject, image.Find("Character_Pupil_2").gameObject };
    }

    public static void PhotoStudio()
    {
        GameObject camera = MainCamera(out AudioManager audio);
        SaveManager save = camera.AddComponent<SaveManager>();
        StudioManager studio = camera.AddComponent<StudioManager>();
        CharacterImage("CharacterPreview", null);
        new GameObject("BackgroundImage", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = Art("Background_Studio");
        Transform characters = new GameObject("CharacterImages").transform;
        // The selector is a child of CharacterImages and starts hidden, so GameObject.Find misses
        // it while Transform.Find still reaches it.
        new GameObject("Image_CharacterSelector", typeof(SpriteRenderer)).transform.SetParent(characters);
        characters.Find("Image_CharacterSelector").gameObject.SetActive(false);
        Transform canvas = Canvas(save);

        save._content_Save = Content("Scroll_Save", canvas);
        Button("Button_AddCharacter", canvas, save.LoadCharacterInStudio);
        // Save and studio share one list and one parent for the characters.
        save._content_CharacterImage = studio._content_CharacterImage = Content("Scroll_CharacterImage", canvas);
        save._characterImages = studio._characterImages = characters;
        save._content_Studio = Content("Scroll_Studio", canvas);
        save._inputfield_Studio = Field("InputField_Studio", canvas);
        Button("Button_StudioList", canvas, save.LoadStudioList);
        Button("Button_SaveStudio", canvas, save.SaveStudio);
        Button("Button_LoadStudio", canvas, save.LoadStudio);
        Button("Button_DeleteStudio", canvas, save.DeleteStudio);
        Button("Button_ResetStudio", canvas, () => save.ResetStudio(true));
        Button("Button_ToCharacterMaker", canvas, save.ToCharacterMaker);
        Button("Button_Quit", canvas, save.QuitButton);
        MessageBox(canvas, save);

        // The Character prefab also carries a SortingGroup, which Program.Show reports with order,
        // position, size and rotation.
        studio._prefabs_Character = CharacterImage("Character", typeof(SortingGroup));
        Engine.Prefab(studio._prefabs_Character);
        // This reuses the Button_Save_ prefab that Canvas set earlier in this method, so Canvas
        // must come first.
        studio._prefabs_CharacterList = save._prefabs_Save;
    }

    // Main Camera with its sounds, the music under "BGM Object", the banner and the event system.
    static GameObject MainCamera(out AudioManager audio)
    {
        GameObject camera = new GameObject("Main Camera", typeof(AudioSource), typeof(AudioManager));
        audio = camera.GetComponent<AudioManager>();
        audio._audio_Bubble = new AudioClip { name = "Bubble" };
        audio._audio_Click = new AudioClip { name = "Click" };
        audio._audio_Technosynth3 = new AudioClip { name = "Technosynth3" };
        audio._audio_Technosynth4 = new AudioClip { name = "Technosynth4" };
        audio._sprite_BGM = new[] { Art("UI_BGM_On"), Art("UI_BGM_Off") };
        GameObject music = new GameObject("BGM Object", typeof(AudioSource));
        music.GetComponent<AudioSource>().clip = new AudioClip { name = "BGM" };
        music.transform.SetParent(camera.transform);
        new GameObject("AdMob", typeof(AdMobManager));
        // Program.Click selects through EventSystem.current, so each scene load sets a new one
        // here.
        EventSystem.current = new GameObject("EventSystem", typeof(EventSystem)).GetComponent<EventSystem>();
        return camera;
    }

    // One child a PartsType and slot, each with a SpriteRenderer.
    static GameObject CharacterImage(string name, Type more)
    {
        // The root gets MORE as an extra component when it is not null.
        GameObject image = more == null ? new GameObject(name) : new GameObject(name, more);
        // Every PartsType member gets five children, slots 0 to 4, so N members give 5N renderers.
        foreach (CommonModule.PartsType type in Enum.GetValues(typeof(CommonModule.PartsType)))
            for (int slot = 0; slot <= 4; slot++)
                new GameObject("Character_" + type + "_" + slot, typeof(SpriteRenderer)).transform.SetParent(image.transform);
        return image;
    }

    static Transform Canvas(SaveManager save)
    {
        // The save button prefab is 60 square with a Text child, and save lists use one column.
        save._prefabs_Save = Prefab("Button_Save_", 60, "Text");
        save._int_SaveContentMaxCol = 1;
        return new GameObject("Canvas", typeof(RectTransform)).transform;
    }

    static void MessageBox(Transform canvas, SaveManager save)
    {
        // Panel_Stop starts inactive, so its O and X buttons can't be found until something shows
        // it.
        Transform stop = Ui("Panel_Stop", canvas);
        Transform box = Ui("Panel_MessageBox", stop);
        Label(box, "Text_Message", string.Empty);
        // O answers 1 and X answers 0.
        Button("Button_O", box, () => save.ClickMessageAnswer(1));
        Button("Button_X", box, () => save.ClickMessageAnswer(0));
        stop.gameObject.SetActive(false);
    }

    static GameObject Prefab(string name, float size, string label)
    {
        // Engine.Prefab below takes the prefab out of the scene, so it is never found, started or
        // updated.
        GameObject prefab = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Button));
        prefab.GetComponent<RectTransform>().sizeDelta = new Vector2(size, size);
        if (label != null) Label(prefab.transform, label, string.Empty);
        Engine.Prefab(prefab);
        return prefab;
    }

    static Transform Ui(string name, Transform parent, params Type[] types)
    {
        Type[] all = new Type[types.Length + 1];
        // RectTransform is always included, so every UI object's transform is a RectTransform.
        all[0] = typeof(RectTransform);
        types.CopyTo(all, 1);
        Transform t = new GameObject(name, all).transform;
        // SetParent moves the new object from the scene's roots into PARENT's children.
        t.SetParent(parent);
        return t;
    }

    static Transform Button(string name, Transform parent, UnityAction click)
    {
        Transform t = Ui(name, parent, typeof(Image), typeof(Button));
        t.GetComponent<Button>().onClick.AddListener(click);
        return t;
    }

    static void Label(Transform parent, string name, string text)
    {
        Ui(name, parent, typeof(Text)).GetComponent<Text>().text = text;
    }

    static void Toggle(string name, Transform parent, string label, UnityAction change)
    {
        Transform t = Ui(name, parent, typeof(Toggle));
        Label(t, "Label", label);
        t.GetComponent<Toggle>().onValueChanged.AddListener(on => change());
    }

    static InputField Field(string name, Transform parent)
    {
        Transform t = Ui(name, parent, typeof(InputField));
        Label(t, "Text", string.Empty);
        return t.GetComponent<InputField>();
    }

    // A scroll list NAME/Viewport/Content; returns the Content.
    static Transform Content(string name, Transform parent)
    {
        // Content("Scroll_Save", setting) builds setting/Scroll_Save/Viewport/Content and returns
        // the innermost.
        return Ui("Content", Ui("Viewport", Ui(name, parent)));
    }

    static Sprite Art(string name)
    {
        // A sprite made here has only a name, which is what Program.Show prints.
        return new Sprite { name = name };
    }
}
