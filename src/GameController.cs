using UnityEngine;

/// <summary>
/// Persistent settings holder. The music and sound settings (1 on, 0 off) and the high score live
/// in PlayerPrefs, so they last from one run to the next.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController instance;

    void Awake()
    {
        // As with SoundManager, the first instance survives scene loads and a later one destroys
        // itself.
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    // Both settings are on until one is saved.
    public int getMusic()
    {
        return PlayerPrefs.GetInt("Music", 1);
    }

    public void setMusic(int value)
    {
        PlayerPrefs.SetInt("Music", value);
    }

    public int getSound()
    {
        return PlayerPrefs.GetInt("Sound", 1);
    }

    public void setSound(int value)
    {
        PlayerPrefs.SetInt("Sound", value);
    }

    public int GetHighScores()
    {
        return PlayerPrefs.GetInt("HighScore");
    }
}
