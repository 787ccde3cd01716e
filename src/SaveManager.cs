/*
 * Keeps character saves (.chr) and studio saves (.sav) as XML files in a folder chosen by
 * platform, and shows each kind as a list of buttons built from the files on disk. Selection has
 * no separate state: the list button tinted grey is the selected entry, and the FindSelected
 * methods read it back. Save, delete, scene change and quit all go through one shared message box.
 * The caller sets messageMode, then ShowMessageBox shows the matching text, and ClickMessageAnswer
 * later acts on that same mode. A studio file stores only the name, placement and sort order of
 * each character, and each character is rebuilt from its own .chr file when loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;
using System.Xml;

public class SaveManager : MonoBehaviour {

	/// <summary>
	/// Which prompt the message box shows, and therefore which action a Yes answer runs in
	/// ClickMessageAnswer.
	/// </summary>
	enum MessageMode
	{
		SaveError,
		DeleteChar,
		OverWriteChar,
		DeleteStudio,
		OverWriteStudio,
		ToMaker,
		ToStudio,
		Quit,
		NameEmpty,
	}
	/// <summary>
	/// Set just before each ShowMessageBox call and read again when the answer arrives, so it must
	/// not change while the box is open.
	/// </summary>
	private MessageMode messageMode;

	private string SavePath;
	/// <summary>
	/// Parent of the character list buttons; their names and grey/white tint carry the list state.
	/// </summary>
	public Transform _content_Save;
	public InputField _inputfield_Save;
	public GameObject _prefabs_Save;
	/// <summary>
	/// Number of columns in the character list layout; the studio list always uses one column.
	/// </summary>
	public int _int_SaveContentMaxCol;

	public Transform _content_Studio;
	public InputField _inputfield_Studio;

	/// <summary>
	/// Its children are list buttons named after the character objects under _characterImages;
	/// ResetStudio and LoadStudioData look characters up by those names.
	/// </summary>
	public Transform _content_CharacterImage;
	public Transform _characterImages;

	/// <summary>
	/// These three are found by name in Start, so the scene needs
	/// Canvas/Panel_Stop/Panel_MessageBox with Button_O and Text_Message.
	/// </summary>
	private Transform _panel_Stop;
	private Transform _button_O;
	private Text _text_Message;

	// Use this for initialization
	void Start () {
		switch(Application.platform)
		{
			case RuntimePlatform.Android :	case RuntimePlatform.IPhonePlayer:
				// On mobile, saves go in the app's persistent data folder. Elsewhere they go in a
				// Save folder under the data path, made below if it is missing.
				SavePath = Application.persistentDataPath + "/";
				break;
			default:
				SavePath = Application.dataPath + "/Save/";
				break;
		}
		// CreateDirectory does nothing if the folder already exists, so it is safe to call on
		// every start.
		Directory.CreateDirectory(SavePath);

		_panel_Stop = GameObject.Find("Canvas").transform.Find("Panel_Stop");
		_button_O = _panel_Stop.Find("Panel_MessageBox").Find("Button_O");
		_text_Message = _panel_Stop.Find("Panel_MessageBox").Find("Text_Message").GetComponent<Text>();

		// Only the character list is filled at start; LoadStudioList is public and runs
		// separately.
		LoadCharacterList();
	}

	void Update()
	{
		// Checking that the panel is hidden means holding Escape opens the quit prompt once, not
		// on every frame.
		if(Input.GetKey(KeyCode.Escape) && !_panel_Stop.gameObject.activeSelf)
		{
			Debug.Log("Quit");
			QuitButton();
		}
	}

	//file name check
	private bool CheckFileName(string saveName, string ext)
	{		        
	    // Any character the OS forbids in file names rejects the name with the SaveError notice.
	    var invalidChar = Path.GetInvalidFileNameChars();		
		foreach (var c in invalidChar) {
			if(saveName.IndexOf(c) != -1)
			{
				messageMode = MessageMode.SaveError;
				return false;
			}
		}
		
		//Extension
		if(saveName.IndexOf('.') != -1)
		{
			messageMode = MessageMode.SaveError;
			return false;
		}

		// For an existing file the return is false, but the mode becomes an overwrite prompt. The
		// matching entry is also selected, because ClickMessageAnswer later reads the target name
		// from the grey entry, not from the input field.
		if(File.Exists(SavePath + saveName + ext))
		{
			// Only the two known extensions turn into an overwrite prompt; any other extension
			// returns true even when the file exists.
			switch(ext)
			{
				case ".chr":
					messageMode = MessageMode.OverWriteChar;
					SelectSaveFile(saveName);
					return false;
				case ".sav":
					messageMode = MessageMode.OverWriteStudio;
					SelectStudioFile(saveName);
					return false;
			}
		}

		return true;
	}





	//
	//Message Section
	//
	void ShowMessageBox()
	{
		// Button_O is shown by default and hidden below only for SaveError and NameEmpty.
		// ClickMessageAnswer has no action for those two modes, so they work as plain notices.
		_panel_Stop.gameObject.SetActive(true);
		_button_O.gameObject.SetActive(true);

		string sMessage = string.Empty;
		// Korean text is used only when the system language is Korean; every other language gets
		// the English branch.
		if(Application.systemLanguage == SystemLanguage.Korean)
		{
			switch(messageMode)
			{
				case MessageMode.SaveError:
					sMessage = "저장하려는 이름에 사용할 수 없는 문자열이 포함되어있습니다.";
					_button_O.gameObject.SetActive(false);
					break;
				case MessageMode.DeleteChar:
				case MessageMode.DeleteStudio:
					sMessage = "정말 삭제하시겠습니까?";
					break;
				case MessageMode.OverWriteChar:
				case MessageMode.OverWriteStudio:
					sMessage = "이미 존재하는 이름입니다. \r\n 덮어쓰시겠습니까?";
					break;
				case MessageMode.ToStudio:
					sMessage = "촬영 화면으로 이동하시겠습니까?";
					break;
				case MessageMode.ToMaker:
					sMessage = "캐릭터 생성화면으로 이동하시겠습니까?";
					break;
				case MessageMode.Quit:
					sMessage = "정말 종료하시겠습니까?";
					break;
				case MessageMode.NameEmpty:
					sMessage = "이름이 입력되지 않았습니다. \r\n 이름을 입력해 주세요.";
					_button_O.gameObject.SetActive(false);
					break;
			}
		}
		else	//Default English
		{
			switch(messageMode)
			{
				case MessageMode.SaveError:
					sMessage = "This name is Incorrect. Please Check the name";
					_button_O.gameObject.SetActive(false);
					break;
				case MessageMode.DeleteChar:
				case MessageMode.DeleteStudio:
					sMessage = "Are you sure you want to delete?";
					break;
				case MessageMode.OverWriteChar:
				case MessageMode.OverWriteStudio:
					sMessage = "This name is already exists \r\n Do you want to Overwrite?";
					break;
				case MessageMode.ToStudio:
					sMessage = "Are you sure you move to Studio?";
					break;
				case MessageMode.ToMaker:
					sMessage = "Are you sure you move to Character Maker?";
					break;
				case MessageMode.Quit:
					sMessage = "Are you sure you want to quit?";
					break;
				case MessageMode.NameEmpty:
					sMessage = "No name entered. \r\n Please input the name.";
					_button_O.gameObject.SetActive(false);
					break;
			}
		}

		_text_Message.text = sMessage;
	}

	/// <summary>
	/// iAnswer 1 means Yes and runs the action for the current messageMode; any other value only
	/// closes the panel, which both paths do at the end.
	/// </summary>
	public void ClickMessageAnswer(int iAnswer)
	{
		GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioManager>()._audio_Bubble);

		if(iAnswer == 1)	//Yes
		{
			switch(messageMode)
			{
				// The delete target is whichever list entry is grey, not the input field text.
				case MessageMode.DeleteChar:
					File.Delete(SavePath + FindSelectedCharacterName() + ".chr");
					LoadCharacterList();
					break;
				case MessageMode.OverWriteChar:
					// Overwrite deletes the old file and then writes a new one under the same
					// selected name before rebuilding the list.
					string _sCharName = FindSelectedCharacterName();
					File.Delete(SavePath + _sCharName + ".chr");
					SaveCharacterData(_sCharName);
					LoadCharacterList();
					break;
				case MessageMode.DeleteStudio:
					File.Delete(SavePath + FindSelectedStudioName() + ".sav");
					LoadStudioList();
					break;
				case MessageMode.OverWriteStudio:
					string _sStudioName = FindSelectedStudioName();
					File.Delete(SavePath + _sStudioName + ".sav");
					SaveStudioData(_sStudioName);
					LoadStudioList();
					break;
				case MessageMode.ToStudio:
					// The scene change and quit are delayed in coroutines, while the panel closes
					// right away below.
					StartCoroutine(WaitBeforeMoveScene("PhotoStudio"));
					break;
				case MessageMode.ToMaker:
					StartCoroutine(WaitBeforeMoveScene("CharacterMaker"));
					break;
				case MessageMode.Quit:
					StartCoroutine(WaitBeforeQuit());
					break;
			}
		}

		//Cancel
		_panel_Stop.gameObject.SetActive(false);
	}

    IEnumerator WaitBeforeMoveScene(string sceneName) {
        // The half-second wait comes before the scene change, which is left to
        // CommonModule.MoveScene.
        yield return new WaitForSeconds(0.5f);
        CommonModule.MoveScene(sceneName);
    }

    IEnumerator WaitBeforeQuit() {
        yield return new WaitForSeconds(0.5f);
        Application.Quit();
    }

	/// <summary>
	/// Returns the label of the first grey child, or an empty string when nothing is selected.
	/// Callers treat the empty string as "no selection" and stop.
	/// </summary>
	string FindSelectedCharacterName()
	{
		for(int i = 0; i < _content_Save.childCount; i++)
		{
			if(_content_Save.GetChild(i).GetComponent<Image>().color == Color.grey)
				return _content_Save.GetChild(i).Find("Text").GetComponent<Text>().text;
		}

		return string.Empty;
	}

	string FindSelectedStudioName()
	{
		for(int i = 0; i < _content_Studio.childCount; i++)
		{
			if(_content_Studio.GetChild(i).GetComponent<Image>().color == Color.grey)
				return _content_Studio.GetChild(i).Find("Text").GetComponent<Text>().text;
		}
		
		return string.Empty;
	}



	//
	// Go to Studio or Character Maker
	//
	public void ToPhotoStudio()
	{
		GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioManager>()._audio_Technosynth3);

		messageMode = MessageMode.ToStudio;
		ShowMessageBox();
	}

	public void ToCharacterMaker()
	{
		GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioManager>()._audio_Technosynth3);

		messageMode = MessageMode.ToMaker;
		ShowMessageBox();
	}

	public void QuitButton()
	{
		GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioManager>()._audio_Technosynth3);

		messageMode = MessageMode.Quit;
		ShowMessageBox();
	}



	//
	//Char Save Section
	//
	
	//Load CharaterList
	private void LoadCharacterList()
	{
		//File Refresh
		string[] pathFiles = System.IO.Directory.GetFiles(SavePath, "*.chr");

		//Content Refresh
		for(int i = _content_Save.childCount - 1; i >= 0; i--)
		{
			_content_Save.GetChild(i).GetComponent<Button>().onClick.RemoveAllListeners();
			Destroy(_content_Save.GetChild(i).gameObject);
		}

		//Add Content
		CommonModule.SetContentSize(_content_Save, pathFiles.Length, _int_SaveContentMaxCol, _prefabs_Save.GetComponent<RectTransform>().sizeDelta.y + 1f);

		for(int i = 0; i < pathFiles.Length; i++)
		{
			Instantiate(_prefabs_Save, _content_Save);
			// The new clone is found by its default "(Clone)" name and renamed at once. Older
			// entries therefore no longer match, and the next Find returns the next fresh clone.
			Transform Obj = _content_Save.Find("Button_Save_(Clone)");
			
			// The button label and name use the file name without its extension, so "hero.chr"
			// becomes the entry "Button_Save_hero".
			string fileName = CommonModule.SplitString(Path.GetFileName(pathFiles[i]), ".", 0);
			Obj.name = "Button_Save_" + fileName;
			CommonModule.SetContentsPosition(Obj, i, _int_SaveContentMaxCol, 1f);

			Obj.Find("Text").GetComponent<Text>().text = fileName;
			// fileName is declared inside the loop, so each lambda captures its own copy and each
			// button selects its own file.
			Obj.GetComponent<Button>().onClick.AddListener(() => {	SelectSaveFile(fileName);	});
		}

		//reset character image
		CommonModule.ResetCharacterImage("CharacterPreview");

		// Clearing the input means a following Save needs a name typed again.
		if(_inputfield_Save != null)
			_inputfield_Save.text = string.Empty;
	}

	//Select and load file
	public void SelectSaveFile(string name)
	{
		// Tints the matching entry grey and every other entry white, so at most one entry stays
		// selected. It also previews the chosen character on "CharacterPreview".
		for(int i = 0; i < _content_Save.childCount; i++)
		{
			if(_content_Save.GetChild(i).name == ("Button_Save_" + name))
			{
				_content_Save.GetChild(i).GetComponent<Image>().color = Color.grey;
				if(_inputfield_Save != null)
					_inputfield_Save.text = name;

				LoadCharacterData("CharacterPreview", name);
			}
			else
				_content_Save.GetChild(i).GetComponent<Image>().color = Color.white;
		}
	}

	//Save Character
	public void SaveCharacter()
	{
		GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioManager>()._audio_Technosynth3);

		// The name is read from the input field's child Text, not from InputField.text.
		string _sCharacterName = _inputfield_Save.transform.Find("Text").GetComponent<Text>().text;
		if(_sCharacterName == string.Empty)
		{
			messageMode = MessageMode.NameEmpty;
			ShowMessageBox();
			return;
		}
		else	if(!CheckFileName(_sCharacterName, ".chr"))
		{
			ShowMessageBox();
			return;
		}

		SaveCharacterData(_sCharacterName);
		LoadCharacterList();
	}

	//Load and Select Character
	public void LoadCharacter()
	{
		//do not beep this turn
		GameObject.Find("Main Camera").GetComponent<AudioSource>().enabled = false;
		// The selected character is loaded onto the main "CharacterImage". With no selection,
		// LoadCharacterData returns at once.
		LoadCharacterData("CharacterImage", FindSelectedCharacterName());
		CommonModule.RefreshCharacter();
		GameObject.Find("Main Camera").GetComponent<AudioSource>().enabled = true;

		GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioManager>()._audio_Technosynth3);
	}

	//Delete Character
	public void DeleteCharacter()
	{
		GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioManager>()._audio_Technosynth3);

		if(FindSelectedCharacterName() == string.Empty)
			return;

		messageMode = MessageMode.DeleteChar;
		ShowMessageBox();
	}

	//Load Character in studio
	public void LoadCharacterInStudio()
	{
		GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioManager>()._audio_Technosynth4);

		string _sCharName = FindSelectedCharacterName();
		if(_sCharName == string.Empty)
			return;

		// StudioManager creates a new character object, and the image name it returns is the
		// target the saved parts are loaded onto.
		LoadCharacterData(GetComponent<StudioManager>().CreateNewCharacter(_sCharName, true), _sCharName);
	}

	//Save Character XML
	private void SaveCharacterData(string name)
	{
		XmlDocument xDoc = new XmlDocument();

		XmlElement xCharacter = xDoc.CreateElement("Character");
		xDoc.AppendChild(xCharacter);

		//each Parts
		for(int i = 0; i < System.Enum.GetValues(typeof(CommonModule.PartsType)).Length; i++)
		{
			string sPartsName = CommonModule.FindPartsName((CommonModule.PartsType)i);

			if(sPartsName != string.Empty)
			{
				bool bReverse = false;
				Color [] arrColor = new Color[4];

				// Each part has up to four pieces named Character_<Part>_1 to _4; a missing piece
				// counts as white.
				for(int j = 1; j <= 4; j++)
				{
					Transform trsParts = GameObject.Find("CharacterImage").transform.Find("Character_" + (CommonModule.PartsType)i + "_" + j);

					//Set Color
					if(trsParts != null)
					{
						// If any piece is turned to (0, 180, 0), the whole part is saved as
						// reversed.
						if(!bReverse && trsParts.eulerAngles == new Vector3(0f, 180f))
							bReverse = true;

						arrColor[j-1] = trsParts.GetComponent<SpriteRenderer>().color;
					}
					else
						arrColor[j-1] = Color.white;
				}

				//Part Type Name
				XmlElement xPartsType;
				XmlNode xNodeName;

				xPartsType = xDoc.CreateElement(((CommonModule.PartsType)i).ToString());
				xCharacter.AppendChild(xPartsType);

				//Name
				xNodeName = xDoc.CreateNode(XmlNodeType.Element, "Name", string.Empty);
				xNodeName.InnerText = sPartsName;
				xPartsType.AppendChild(xNodeName);

				//Reverse
				if(bReverse)
				{
					xNodeName = xDoc.CreateNode(XmlNodeType.Element, "Reversal", string.Empty);
					xNodeName.InnerText = bReverse.ToString();
					xPartsType.AppendChild(xNodeName);
				}

				//Save Color
				for(int j = 1; j <= 4; j++)
				{
					// Only non-white colours are stored, on a 0-255 scale, and alpha is not saved.
					// For example r = 0.5 is written as "127.5" and divided back to 0.5 on load;
					// white pieces reload from the white default.
					if(arrColor[j-1] != Color.white)
					{
						xNodeName = xDoc.CreateNode(XmlNodeType.Element, "Color_R_" + j.ToString(), string.Empty);
						xNodeName.InnerText = (arrColor[j-1].r * 255f).ToString();
						xPartsType.AppendChild(xNodeName);

						xNodeName = xDoc.CreateNode(XmlNodeType.Element, "Color_G_" + j.ToString(), string.Empty);
						xNodeName.InnerText = (arrColor[j-1].g * 255f).ToString();
						xPartsType.AppendChild(xNodeName);

						xNodeName = xDoc.CreateNode(XmlNodeType.Element, "Color_B_" + j.ToString(), string.Empty);
						xNodeName.InnerText = (arrColor[j-1].b * 255f).ToString();
						xPartsType.AppendChild(xNodeName);
					}
				}

			}
		}
		
		xDoc.Save(SavePath + name + ".chr");
		xDoc = null;
	}

	private void LoadCharacterData(string imageName, string name)
	{
		// An empty name means nothing is selected, so the image is left as it is.
		if(name == string.Empty)
			return;

		// The image is reset first, so parts missing from the file stay cleared and do not keep
		// earlier values.
		CommonModule.ResetCharacterImage(imageName);

		XmlDocument xDoc = new XmlDocument();
		// With no resolver, the loader does not fetch external DTDs or entities that the file
		// refers to.
		xDoc.XmlResolver = null;
		xDoc.Load(SavePath + name + ".chr");
		XmlElement xRoot = xDoc.DocumentElement;

		//PartsType
		for(int i = 0; i < xRoot.ChildNodes.Count; i++)
		{
			// Each child of the root must be named after a PartsType, matched without regard to
			// case; a name that does not match makes Enum.Parse throw.
			CommonModule.PartsType _cPartsType = (CommonModule.PartsType)System.Enum.Parse(typeof(CommonModule.PartsType), xRoot.ChildNodes[i].Name, true);
			string _sPartsName = string.Empty;
			bool _bReverse = false;
			// Colours start white with full alpha, and only the channels present in the file
			// overwrite them.
			Color[] _arrColor = new Color[4] {	Color.white, Color.white, Color.white, Color.white	};

			foreach (XmlNode xNode in xRoot.ChildNodes[i])
			{
				switch(xNode.Name)
				{
					case "Name":
						_sPartsName = xNode.InnerText;
						break;
					case "Reversal":
						_bReverse = bool.Parse(xNode.InnerText);
						break;
					default:
						// Names such as "Color_G_3" split into "Color", "G" and "3". The number is
						// 1-based, so this sets the green channel of piece index 2.
						string[] split = xNode.Name.Split('_');
						if(split[0] == "Color")
						{
							switch(split[1])
							{
								case "R" :
									_arrColor[int.Parse(split[2])-1].r = float.Parse(xNode.InnerText) / 255f;
									break;
								case "G" :
									_arrColor[int.Parse(split[2])-1].g = float.Parse(xNode.InnerText) / 255f;
									break;
								case "B" :
									_arrColor[int.Parse(split[2])-1].b = float.Parse(xNode.InnerText) / 255f;
									break;
							}
						}
						break;
				}
			}

			//Load Images
			CommonModule.LoadPartsImage(_cPartsType, _sPartsName, imageName);

			//Reverse Setting by parts
			for(int j = 0; j <= 4; j++)
			{
				Transform trsParts = GameObject.Find(imageName).transform.Find("Character_" + _cPartsType + "_" + j);

				if(trsParts != null)
				{
					if(_bReverse)
						trsParts.eulerAngles = new Vector2(0f, 180f);

					if(j >= 1  && j <= 4)
						trsParts.GetComponent<SpriteRenderer>().color = _arrColor[j-1];
				}
			}
		}
		
		xDoc = null;
	}



	//
	//Studio Section
	//
	public void LoadStudioList()
	{
		//File Refresh
		string[] pathFiles = System.IO.Directory.GetFiles(SavePath, "*.sav");

		//Content Refresh
		for(int i = _content_Studio.childCount - 1; i >= 0; i--)
		{
			_content_Studio.GetChild(i).GetComponent<Button>().onClick.RemoveAllListeners();
			Destroy(_content_Studio.GetChild(i).gameObject);
		}

		CommonModule.SetContentSize(_content_Studio, pathFiles.Length, 1, _prefabs_Save.GetComponent<RectTransform>().sizeDelta.y + 1f);

		//Add Content
		for(int i = 0; i < pathFiles.Length; i++)
		{
			Instantiate(_prefabs_Save, _content_Studio);
			Transform Obj = _content_Studio.Find("Button_Save_(Clone)");
			
			string fileName = CommonModule.SplitString(Path.GetFileName(pathFiles[i]), ".", 0);
			Obj.name = "Button_Save_" + fileName;
			CommonModule.SetContentsPosition(Obj, i, 1, 1f);

			Obj.Find("Text").GetComponent<Text>().text = fileName;
			Obj.GetComponent<Button>().onClick.AddListener(() => {	SelectStudioFile(fileName);	});
		}

		_inputfield_Studio.text = string.Empty;
	}

	//Reset Stage Function
	public void ResetStudio(bool bClearBackgroundImage)
	{
		GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioManager>()._audio_Technosynth3);

		//Destroy Images
		for(int i = _content_CharacterImage.childCount - 1; i >= 0; i--)
		{
			DestroyImmediate(_characterImages.Find(_content_CharacterImage.GetChild(i).name).gameObject);
			_content_CharacterImage.GetChild(i).GetComponent<Button>().onClick.RemoveAllListeners();
			DestroyImmediate(_content_CharacterImage.GetChild(i).gameObject);
		}

		//Hide Modify Panel
		_characterImages.Find("Image_CharacterSelector").gameObject.SetActive(false);

		// LoadStudio passes false, so loading a studio keeps the current background sprite.
		if(bClearBackgroundImage)
			GameObject.Find("BackgroundImage").GetComponent<SpriteRenderer>().sprite = null;
	}

	//Fine Studio file in List
	public void SelectStudioFile(string name)
	{
		for(int i = 0; i < _content_Studio.childCount; i++)
		{
			if(_content_Studio.GetChild(i).name == ("Button_Save_" + name))
			{
				_content_Studio.GetChild(i).GetComponent<Image>().color = Color.grey;
				_inputfield_Studio.text = name;
			}
			else
				_content_Studio.GetChild(i).GetComponent<Image>().color = Color.white;
		}
	}

	public void SaveStudio()
	{
		GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioManager>()._audio_Technosynth3);

		// Same checks as SaveCharacter: an empty name, bad characters or an existing .sav each
		// show a message instead of saving.
		string _sStudioName = _inputfield_Studio.transform.Find("Text").GetComponent<Text>().text;
		if(_sStudioName == string.Empty)
		{
			messageMode = MessageMode.NameEmpty;
			ShowMessageBox();
			return;
		}
		else if(!CheckFileName(_sStudioName, ".sav"))
		{
			ShowMessageBox();
			return;
		}

		SaveStudioData(_sStudioName);
		LoadStudioList();
	}

	public void LoadStudio()
	{
		string _sStudioName = FindSelectedStudioName();
		if(_sStudioName == string.Empty)
			return;

		// The stage is cleared before loading, because LoadStudioData only adds characters. The
		// selector panel is hidden after sorting the images again.
		ResetStudio(false);
		LoadStudioData(_sStudioName);
		GetComponent<StudioManager>().SortingCharacterImage();
		_characterImages.Find("Image_CharacterSelector").gameObject.SetActive(false);
	}
	
	public void DeleteStudio()
	{
		GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioManager>()._audio_Technosynth3);

		if(FindSelectedStudioName() == string.Empty)
			return;
		
		messageMode = MessageMode.DeleteStudio;
		ShowMessageBox();
	}
	
	//Save current studio
	private void SaveStudioData(string name)
	{
		XmlDocument xDoc = new XmlDocument();

		XmlElement xStudio = xDoc.CreateElement("Studio");
		xDoc.AppendChild(xStudio);

		XmlElement xCharacter = xDoc.CreateElement("Character");
		xStudio.AppendChild(xCharacter);

		// Every child of _characterImages except the selector panel is written as one
		// CharacterInfo entry.
		for(int i = 0; i < _characterImages.childCount; i++)
		{
			if(_characterImages.GetChild(i).name != "Image_CharacterSelector")
			{
				Transform trsCharacter = _characterImages.GetChild(i);

				//Character Data
				XmlElement xCharacterInfo = xDoc.CreateElement("CharacterInfo");
				xCharacter.AppendChild(xCharacterInfo);
				
				XmlNode xNodeName = xDoc.CreateNode(XmlNodeType.Element, "Name", string.Empty);
				// The object's own name is stored. On load the part before the first dot picks the
				// .chr file and the whole name finds the created object.
				xNodeName.InnerText = trsCharacter.name;
				xCharacterInfo.AppendChild(xNodeName);

				//Position
				xNodeName = xDoc.CreateNode(XmlNodeType.Element, "Position_x", string.Empty);
				xNodeName.InnerText = trsCharacter.position.x.ToString();
				xCharacterInfo.AppendChild(xNodeName);

				xNodeName = xDoc.CreateNode(XmlNodeType.Element, "Position_y", string.Empty);
				xNodeName.InnerText = trsCharacter.position.y.ToString();
				xCharacterInfo.AppendChild(xNodeName);

				//Size
				xNodeName = xDoc.CreateNode(XmlNodeType.Element, "Size", string.Empty);
				// Only scale x is saved, so size reloads as a uniform x/y scale.
				xNodeName.InnerText = trsCharacter.localScale.x.ToString();
				xCharacterInfo.AppendChild(xNodeName);

				//Rotation
				xNodeName = xDoc.CreateNode(XmlNodeType.Element, "Rotation", string.Empty);
				xNodeName.InnerText = trsCharacter.eulerAngles.z.ToString();
				xCharacterInfo.AppendChild(xNodeName);

				//SortNum
				xNodeName = xDoc.CreateNode(XmlNodeType.Element, "SortNum", string.Empty);
				xNodeName.InnerText = trsCharacter.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder.ToString();
				xCharacterInfo.AppendChild(xNodeName);
			}
		}

		xDoc.Save(SavePath + name + ".sav");
		xDoc = null;
	}

	//Load Studio data
	private void LoadStudioData(string name)
	{
		// Set when a listed character's .chr file no longer exists, so the remaining sort orders
		// can be closed up afterwards.
		bool bNotExitstsCharacter = false;
		List <int> listSortNumber = new List<int>();

		XmlDocument xDoc = new XmlDocument();
		xDoc.XmlResolver = null;
		xDoc.Load(SavePath + name + ".sav");
		XmlElement xRoot = xDoc.DocumentElement;

		//Load Character
		foreach (XmlElement xElement in xRoot.ChildNodes)
		{
			switch(xElement.Name)
			{
				case "Character":
					foreach(XmlElement xNode in xElement)
					{
						//Character Parts
						string _sCharacterName = string.Empty;

						// Entries not named CharacterInfo take the character name from the element
						// name itself; CharacterInfo entries take it from their Name child.
						if(xNode.Name != "CharacterInfo")
						{
							_sCharacterName = CommonModule.SplitString(xNode.Name, ".", 1) + "." + CommonModule.SplitString(xNode.Name, ".", 2);
						}
						else
						{
							foreach(XmlNode xDataNode in xNode)
							{
								switch(xDataNode.Name)
								{
									case "Name":
										_sCharacterName = xDataNode.InnerText;
										break;
								}
							}
						}
						
						if(System.IO.File.Exists(SavePath + CommonModule.SplitString(_sCharacterName, ".", 0) + ".chr"))
						{
							// The object is created under the full stored name and found again by
							// that name, while the parts come from the .chr file for the part
							// before the first dot.
							LoadCharacterData(GetComponent<StudioManager>().CreateNewCharacter(_sCharacterName, false), CommonModule.SplitString(_sCharacterName, ".", 0));
							Transform _trs = GameObject.Find(_sCharacterName).transform;
							Vector2 newPos = new Vector2(0f, 0f);

							//Character Setting
							foreach (XmlNode xDataNode in xNode)
							{
								switch(xDataNode.Name)
								{
									case "Position_x":
										newPos.x = float.Parse(xDataNode.InnerText);
										break;
									case "Position_y":
										newPos.y = float.Parse(xDataNode.InnerText);
										break;
									case "Size":
										_trs.localScale = new Vector2(float.Parse(xDataNode.InnerText), float.Parse(xDataNode.InnerText));
										break;
									case "Rotation":
										_trs.eulerAngles = new Vector3(0f, 0f, float.Parse(xDataNode.InnerText));
										break;
									case "SortNum":
										_trs.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = int.Parse(xDataNode.InnerText);
										break;
								}
							}
							
							// Position is set only after all nodes are read, because x and y come
							// in separate nodes; a missing one stays 0.
							_trs.position = newPos;
						}
						else
						{
							//no exists character
							bNotExitstsCharacter = true;

							//Load Character image order
							foreach (XmlNode xDataNode in xNode)
							{
								switch(xDataNode.Name)
								{
									case "SortNum":
										// Sort numbers of missing characters are kept so the gaps
										// they leave can be removed below.
										listSortNumber.Add(int.Parse(xDataNode.InnerText));
										break;
								}
							}
						}
					}
					break;
			}
		}

		xDoc = null;

		//Re-Sorting Character Images
		if(bNotExitstsCharacter)
		{

			for(int i = 0; i < _content_CharacterImage.childCount; i++)
			{
				int _nCountDown = 0;
				UnityEngine.Rendering.SortingGroup sortGroup = _characterImages.Find(_content_CharacterImage.GetChild(i).name).GetComponent<UnityEngine.Rendering.SortingGroup>();
				foreach(int nSortNum in listSortNumber)
				{
					if(sortGroup.sortingOrder > nSortNum)
						_nCountDown += 1;
				}
				// Each remaining character drops by the number of missing sort numbers below its
				// own. With 1 and 3 missing, order 4 becomes 2 and order 2 becomes 1, so the
				// orders stay consecutive.
				sortGroup.sortingOrder = sortGroup.sortingOrder - _nCountDown;
			}
		}
	}

}
