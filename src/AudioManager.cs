/*
 * Keeps background music looping and lets a UI button toggle it. Update restarts the child "BGM
 * Object" source whenever the flag is on and nothing is playing, so switching back on needs no
 * Play call. BGMOnOff flips the flag and swaps the button sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioManager : MonoBehaviour
{
    public AudioClip _audio_Bubble;
    public AudioClip _audio_Technosynth3;
    public AudioClip _audio_Technosynth4;
    public AudioClip _audio_Click;
    /// <summary>
    /// Index 0 is shown while music is on, index 1 while it is off.
    /// </summary>
    public Sprite[] _sprite_BGM;
    public Image _button_BGM;
    AudioSource BGMAudio;

    bool BGMon = true;

    // Use this for initialization
    void Start()
    {
        BGMAudio = transform.Find("BGM Object").GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        if (BGMon == true && BGMAudio.isPlaying == false)
        {
            BGMAudio.Play();
        }
    }

    public void BGMOnOff()
    {
        BGMon = !BGMon;

        if (BGMon == false)
        {
            _button_BGM.sprite = _sprite_BGM[1];
            BGMAudio.Stop();
        }
        else if (BGMon == true)
        {
            _button_BGM.sprite = _sprite_BGM[0];
        }
    }
}
