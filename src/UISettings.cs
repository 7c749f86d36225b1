/*
 * Settings dialog. Start wires the buttons and toggles, restores the toggles from the SoundOn and
 * MusicOn PlayerPrefs keys (default 1), themes the dialog by scene mode, and after 0.2 seconds
 * sizes the title backdrop to the title text. Each toggle change is passed to SoundManager and
 * saved back to its key.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UISettings : MonoBehaviour
{
    public Button _restorePurchases;
    public Toggle _toggleSound;
    public Toggle _toggleMusic;
    public Image _dialogBg;
    public Button _btnDarkClose;
    public Button _btnLightClose;

    public Image _imgTextBg;
    public Outline _outline;
    public Text _title;

    // Use this for initialization
    void Start()
    {
        _restorePurchases.onClick.AddListener(ClickRestorePurchases);
        _btnDarkClose.onClick.AddListener(ClickClose);
        _btnLightClose.onClick.AddListener(ClickClose);
        _toggleSound.onValueChanged.AddListener(ChangeSoundState);
        _toggleMusic.onValueChanged.AddListener(ChangeMusicState);
        // The listeners are attached before isOn is assigned. A stored value that differs from the
        // toggle's current state therefore fires the handler, which calls SoundManager and
        // rewrites the same key.
        int soundOn = PlayerPrefs.GetInt("SoundOn", 1);
        int musicOn = PlayerPrefs.GetInt("MusicOn", 1);
        _toggleSound.isOn = soundOn == 1 ? true : false;
        _toggleMusic.isOn = musicOn == 1 ? true : false;

        if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
        {
            _dialogBg.color = new Color(33f / 255, 62f / 255, 126f / 255);
            _btnDarkClose.gameObject.SetActive(true);
            _btnLightClose.gameObject.SetActive(false);
            this._imgTextBg.gameObject.SetActive(false);
        }
        else if (GameManager.GetInstance().SceneMode == SceneMode.LIGHT)
        {
            _dialogBg.color = new Color(1, 1, 1);
            _btnDarkClose.gameObject.SetActive(false);
            _btnLightClose.gameObject.SetActive(true);
            this._imgTextBg.gameObject.SetActive(true);
            
        }
        
        // Runs 0.2 seconds after Start, so the backdrop width comes from the title's
        // preferredWidth at that moment. The outline also takes on the title's colour.
        DelayToInvoke.GetInstance().DelayToCall(()=>
        {
            _imgTextBg.GetComponent<RectTransform>().sizeDelta = new Vector2(_title.preferredWidth, _imgTextBg.GetComponent<RectTransform>().sizeDelta.y);
            _outline.effectColor = _title.color;
        },.2f);
    }

    public void ClickRestorePurchases()
    {
        // An empty message means the loading indicator shows no message box when it times out.
        WindowManager.Instance.ShowLoadingProgress(string.Empty);
        PurchaseManager.Instance.RestoreProduct();
    }

    public void ClickClose()
    {
        Object.Destroy(gameObject);
    }

    /// <summary>
    /// The toggle value goes to MuteEffect as is, and isOn true is stored as SoundOn 1.
    /// </summary>
    public void ChangeSoundState(bool isOn)
    {
        SoundManager.GetInstance().MuteEffect(isOn);
        PlayerPrefs.SetInt("SoundOn", isOn ? 1 : 0);
    }

    /// <summary>
    /// Mirrors ChangeSoundState: the raw value goes to MuteBgm, and MusicOn stores 1 for on and 0
    /// for off.
    /// </summary>
    public void ChangeMusicState(bool isOn)
    {
        SoundManager.GetInstance().MuteBgm(isOn);
        PlayerPrefs.SetInt("MusicOn", isOn ? 1 : 0);
    }
}
