using UnityEngine;

/// <summary>
/// Plays the music and the sound effects. The scene holds one; GetInstance returns null before
/// its Awake.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private static SoundManager instance = null;

    // The music's clip and looping are set on its source in the inspector.
    public AudioSource _bgmSource;
    public AudioSource _effectSource;
    // Hits play on their own source, so their pitch leaves the other effects alone.
    public AudioSource _hitSource;

    public AudioClip _startClip;
    public AudioClip _furyStartClip;
    public AudioClip _eatClip;
    public AudioClip _deathClip;
    public AudioClip _brokenClip;
    public AudioClip _hitClip;

    void Awake()
    {
        instance = this;
    }

    public static SoundManager GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// Applies the settings UISettings saves; a missing key counts as on.
    /// </summary>
    public void Init()
    {
        MuteEffect(PlayerPrefs.GetInt("SoundOn", 1) == 1);
        MuteBgm(PlayerPrefs.GetInt("MusicOn", 1) == 1);
    }

    public void PlayBgmAudio()
    {
        _bgmSource.Play();
    }

    public void StopBgmAudio()
    {
        _bgmSource.Stop();
    }

    public void PlayFuryStartAudio()
    {
        _effectSource.PlayOneShot(_furyStartClip);
    }

    public void PlayStartAudio()
    {
        _effectSource.PlayOneShot(_startClip);
    }

    public void PlayEatAudio()
    {
        _effectSource.PlayOneShot(_eatClip);
    }

    public void PlayDeathAudio()
    {
        _effectSource.PlayOneShot(_deathClip);
    }

    public void PlayBrokenAudio()
    {
        _effectSource.PlayOneShot(_brokenClip);
    }

    /// <summary>
    /// The index counts consecutive hits (0..10); each one plays a semitone higher.
    /// </summary>
    public void PlayhitAudio(int index)
    {
        _hitSource.pitch = Mathf.Pow(2f, index / 12f);
        _hitSource.PlayOneShot(_hitClip);
    }

    /// <summary>
    /// UISettings passes its toggle's isOn, so true means the effects are heard.
    /// </summary>
    public void MuteEffect(bool isOn)
    {
        _effectSource.mute = !isOn;
        _hitSource.mute = !isOn;
    }

    /// <summary>
    /// True means the music is heard, as in MuteEffect.
    /// </summary>
    public void MuteBgm(bool isOn)
    {
        _bgmSource.mute = !isOn;
    }
}
