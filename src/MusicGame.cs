/*
 * Keeps one music player across scene loads: the first instance stays and sets its AudioSource
 * from PlayerPrefs, and later copies destroy themselves.
 */
using UnityEngine;

public class MusicGame : MonoBehaviour {
	private AudioSource music;
	private static GameObject MusicGO;

    void Awake() {
        DontDestroyOnLoad(gameObject);
        if (MusicGO == null) {
            MusicGO = gameObject;
            music = GetComponent<AudioSource>();
            int musicPress = PlayerPrefs.GetInt("Music",0);//0= Enable, 1=Disable
			int firstInstall = PlayerPrefs.GetInt("FIRST_INSTALL", 1);
            // With no keys saved, the defaults 0 and 1 leave the music stopped.
            if (musicPress == 0 && firstInstall!=1) {
                music.Play();
            } else {
                music.Stop();
            }
        } else {
            DestroyObject(gameObject);
        }
    }

    public void SetMusic(bool activate) {
        if (activate) {
            music.Play();
        } else {
            music.Stop();
        }
    }

	/// <summary>
	/// Clamps to the 0..1 range: 1.5 becomes 1 and -0.2 becomes 0.
	/// </summary>
	public void SetVolume(float _volumen){
		float volumen = _volumen;

		if (volumen > 1) {
			volumen = 1;
		} else if (volumen < 0) {
			volumen = 0;
		}

		music.volume = volumen;
	}
}
