/// <summary>
/// Static switches for audio and device options: Sound, Music and Voice map on/off to an
/// AudioManager channel volume, while Notification and PowerMode persist as 0/1 ints in
/// PlayerPrefs.
/// </summary>
public class GameSettings
{
  /// <summary>
  /// Volume written when a channel is switched on; a channel set to some other nonzero volume
  /// elsewhere still reads as on.
  /// </summary>
  private const float SOUND_VOLUME = 0.5f;
  private const float MUSIC_VOLUME = 0.5f;
  private const float VOICE_VOLUME = 0.5f;

  public static bool Sound
  {
    get
    {
      var volume = SingletonMonoBehaviour<AudioManager>
        .Instance.GetVolume(AudioManager.E_AudioChanel.Sound);
      // Any nonzero volume counts as on; only exactly 0 reads as off.
      return volume != 0 ? true : false;
    }
    set
    {
      // Switching off writes 0, so the previous volume is lost; switching back on always restores
      // 0.5.
      SingletonMonoBehaviour<AudioManager>
        .Instance.SetVolume(AudioManager.E_AudioChanel.Sound, value ? SOUND_VOLUME : 0f);
    }
  }

  public static bool Music
  {
    get
    {
      var volume = SingletonMonoBehaviour<AudioManager>
        .Instance.GetVolume(AudioManager.E_AudioChanel.Music);
      return volume != 0 ? true : false;
    }
    set
    {
      SingletonMonoBehaviour<AudioManager>
        .Instance.SetVolume(AudioManager.E_AudioChanel.Music, value ? MUSIC_VOLUME : 0f);
    }
  }

  public static bool Voice
  {
    get
    {
      var volume = SingletonMonoBehaviour<AudioManager>
        .Instance.GetVolume(AudioManager.E_AudioChanel.Voice);
      return volume != 0 ? true : false;
    }
    set
    {
      SingletonMonoBehaviour<AudioManager>
        .Instance.SetVolume(AudioManager.E_AudioChanel.Voice, value ? VOICE_VOLUME : 0f);
    }
  }

  public static bool Notification
  {
    // Defaults to on (1) when the key was never saved; any stored nonzero value reads as on.
    get { return UnityEngine.PlayerPrefs.GetInt("settings_notification", 1) == 0 ? false : true; }
    set { UnityEngine.PlayerPrefs.SetInt("settings_notification", value == true ? 1 : 0); }
  }

  public static bool PowerMode
  {
    // Defaults to off (0); unlike Notification, only a stored value of exactly 1 reads as on.
    get { return UnityEngine.PlayerPrefs.GetInt("settings_powerMode", 0) == 1 ? true : false; }
    set { UnityEngine.PlayerPrefs.SetInt("settings_powerMode", value == true ? 1 : 0); }
  }
}
