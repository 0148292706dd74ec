/*
 * Runs the main menu: on start it checks for a network connection, sets the music and sound button
 * sprites from GameController's settings and loads the stored high score. Button handlers show and
 * hide panels, toggle audio settings, open a store page and load the "Loding" scene. Every few
 * plays, GamePlay shows a rate dialog instead of loading the scene. The settings toggle's open and
 * close animations are staggered by coroutines that wait in real time. The Escape key closes the
 * settings, or else shows the exit panel.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake only while it is still null, so the first MenuController to wake is kept. A
    /// later one is not assigned.
    /// </summary>
    public static MenuController instance;
    [HideInInspector]
    public LevelManager Manager;
    public GameObject ExitPanel;
    public GameObject GamePlayButton;
    public GameObject GameTitleText;
    public GameObject InformationPanel;
    public GameObject InfoBtn;
    public GameObject RateUsBtn;
    public GameObject rateUsDialog;
    [SerializeField]
    private Button MusicButton;
    [SerializeField]
    private Button SoundButton;
    [SerializeField]
    private Sprite[] MusicButtonSprite;
    [SerializeField]
    private Sprite[] SoundButtonSprite;
    public Toggle setting;
    [SerializeField]
    private Animator musicAnim;
    [SerializeField]
    private Animator soundAnim;
    [SerializeField]
    private Animator infoAnim;
    /// <summary>
    /// True while the information or more-games panel is open. While it is set, Update ignores the
    /// Escape key.
    /// </summary>
    private bool IsOtherPanelOpen;
    /// <summary>
    /// Set once in Start. It decides whether GamePlay may show the rate dialog and whether
    /// RateUsfromDialog records that the player rated.
    /// </summary>
    private bool isInterNetConnection;

    // Use this for initialization

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    void Start()
    {
        // GetHtmlFromUri returns an empty string on any failure, so an empty result counts as
        // offline.
        string res = GetHtmlFromUri("http://google.com");
        if (res == String.Empty)
        {
            isInterNetConnection = false;
        }
        else
        {
            // A reply only counts as a connection if its first 80 characters contain this marker.
            // Any other page, such as a captive-portal reply, leaves the flag false.
            if (!res.Contains("schema.org/WebPage"))
            {
                isInterNetConnection = false;
            }
            else
            {
                isInterNetConnection = true;
            }
        }

        musicAnim.Play("MusicIdleAnim");
        soundAnim.Play("SoundIdleAnim");
        infoAnim.Play("InformationIdleAnim");
        // The sprite arrays are indexed directly by the stored flag, so each array needs an entry
        // for every value getMusic and getSound can return (0 and 1 here).
        MusicButton.GetComponent<Image>().sprite = MusicButtonSprite[GameController.instance.getMusic()];
        SoundButton.GetComponent<Image>().sprite = SoundButtonSprite[GameController.instance.getSound()];
        UIManager.Score = GameController.instance.GetHighScores();
    }

    // Update is called once per frame
    void Update()
    {
        // Recomputed every frame, so MainScore always reflects the latest LevelScore on top of the
        // stored high score.
        UIManager.MainScore = UIManager.Score + UIManager.LevelScore;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!IsOtherPanelOpen)
            {
                // If the settings toggle is open, Escape only collapses it. It uses a 0.1 second
                // delay and skips the music close animation that OpenSettingOnOff plays.
                if (setting.isOn)
                {
                    StartCoroutine(WaitSoundOffCoroutine(0.1f));
                    StartCoroutine(WaitMusicOffCoroutine(0.1f));
                    setting.isOn = false;
                }
                else
                {
                    // Showing the exit panel hides all the other menu controls. ExitNo restores
                    // them.
                    setting.isOn = false;
                    ExitPanel.SetActive(true);
                    setting.gameObject.SetActive(false);
                    InfoBtn.SetActive(false);
                    RateUsBtn.SetActive(false);
                    GamePlayButton.SetActive(false);
                    GameTitleText.SetActive(false);
                }

            }
        }
    }

    public void GamePlay()
    {
        if (GameController.instance.getSound() == 1)
        {
            SoundManager.instance.ButtonClick.Play();
        }

        // "IsRateUs" holds how many plays remain before the rate dialog is due. The first play
        // ever only seeds it with 3.
        if (!PlayerPrefs.HasKey("IsRateUs"))
        {
            PlayerPrefs.SetInt("IsRateUs", 3);
            SceneManager.LoadScene("Loding");
        }
        else
        {
            // For example, the stored value goes 3 to 2 on the second play and 2 to 1 on the
            // third. On the fourth play it reaches 0, so the dialog becomes due and the counter
            // resets to 3.
            int playsLeft = PlayerPrefs.GetInt("IsRateUs");
            playsLeft--;
            Debug.Log("Rate Index : " + PlayerPrefs.GetInt("IsRateUs"));

            if (playsLeft == 0)
            {
                PlayerPrefs.SetInt("IsRateUs", 3);
                // When the dialog opens, no scene is loaded here. Its own buttons,
                // RateUsfromDialog and CloseRateUsDialog, load "Loding".
                if (isInterNetConnection)
                {
                    // Once "RateDone1" exists, the dialog is never shown again and every play goes
                    // straight to loading.
                    if (!PlayerPrefs.HasKey("RateDone1"))
                    {
                        Debug.Log("RateDone");
                        OpenRateUsDialog();
                    }
                    else
                    {
                        SceneManager.LoadScene("Loding");
                    }
                }
                else
                {
                    SceneManager.LoadScene("Loding");
                }
            }
            else
            {
                PlayerPrefs.SetInt("IsRateUs", playsLeft);
                SceneManager.LoadScene("Loding");
            }
        }
    }

    /// <summary>
    /// Fetches at most the first 80 characters of the response body. Any exception, including
    /// non-2xx statuses that GetResponse throws, yields an empty string.
    /// </summary>
    public string GetHtmlFromUri(string resource)
    {
        string html = string.Empty;
        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(resource);

        try
        {
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
            {
                // This accepts statuses 200 through 298. Anything else leaves html empty without
                // throwing.
                bool isSuccess = (int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200;
                if (isSuccess)
                {
                    using (StreamReader sr = new StreamReader(resp.GetResponseStream()))
                    {
                        //We are limiting the array to 80 so we don't have
                        //to parse the entire html document
                        char[] cs = new char[80];
                        sr.Read(cs, 0, cs.Length);
                        foreach (char ch in cs)
                        {
                            // All 80 buffer slots are appended, whatever count Read returned.
                            html += ch;
                        }
                    }
                }
            }
        }
        catch
        {
            return String.Empty;
        }
        return html;
    }

    public void RateUsfromDialog()
    {
        rateUsDialog.SetActive(false);
        // Marks the rating as done only when online, so an offline tap lets the dialog come back
        // on a later cycle.
        if (isInterNetConnection)
        {
            PlayerPrefs.SetInt("RateDone1", 1);
        }
        Application.OpenURL("market://details?id=com.example.bombermanblast");
        SceneManager.LoadScene("Loding");
    }

    /// <summary>
    /// Declining only hides the dialog. "RateDone1" stays unset, so the dialog comes back after the
    /// next three plays.
    /// </summary>
    public void CloseRateUsDialog()
    {
        rateUsDialog.SetActive(false);
        SceneManager.LoadScene("Loding");
    }

    public void OpenRateUsDialog()
    {
        rateUsDialog.SetActive(true);
    }

    public void LoadLevel()
    {
        Application.LoadLevel("GameScene");
    }

    public void InforMationPanelOpen()
    {
        if (GameController.instance.getSound() == 1)
        {
            SoundManager.instance.ButtonClick.Play();
        }
        IsOtherPanelOpen = true;
        InformationPanel.SetActive(true);
        setting.isOn = false;
        setting.gameObject.SetActive(false);
        GamePlayButton.SetActive(false);
        InfoBtn.SetActive(false);
        RateUsBtn.SetActive(false);
        GameTitleText.SetActive(false);
    }

    public void InforMationPanelClose()
    {
        if (GameController.instance.getSound() == 1)
        {
            SoundManager.instance.ButtonClick.Play();
        }
        IsOtherPanelOpen = false;
        InformationPanel.SetActive(false);
        setting.gameObject.SetActive(true);
        GamePlayButton.SetActive(true);
        InfoBtn.SetActive(true);
        RateUsBtn.SetActive(true);
        GameTitleText.SetActive(true);
    }

    public void ExitYes()
    {
        if (GameController.instance.getSound() == 1)
        {
            SoundManager.instance.ButtonClick.Play();
        }
        Application.Quit();
    }
    public void RateUs()
    {
        Application.OpenURL("market://details?id=com.example.bombermanblast");
    }
    public void ExitNo()
    {
        if (GameController.instance.getSound() == 1)
        {
            SoundManager.instance.ButtonClick.Play();
        }
        ExitPanel.SetActive(false);
        setting.gameObject.SetActive(true);
        GameTitleText.SetActive(true);
        InfoBtn.SetActive(true);
        RateUsBtn.SetActive(true);
        GamePlayButton.SetActive(true);
    }

    /// <summary>
    /// Expects setting.isOn to already hold the new state. When it is true the panel is opening,
    /// and when false it is closing.
    /// </summary>
    public void OpenSettingOnOff(float time)
    {
        SoundManager.instance.ButtonClick.Play();
        if (setting.isOn)
        {
            // Both interaction and the component are disabled so the toggle cannot be flipped
            // mid-animation. WaitMusicCoroutine restores interactable and
            // WaitForSettingButtonEnable restores enabled.
            setting.interactable = false;
            setting.enabled = false;
            StartCoroutine(WaitSoundCoroutine(time));
            StartCoroutine(WaitMusicCoroutine(time));
            // This wait uses scaled time, unlike the other waits, so it stalls if Time.timeScale
            // is 0.
            StartCoroutine(WaitForSettingButtonEnable());
        }
        else
        {
            // When closing, the music animation plays at once and the sound one follows after time
            // + 0.05 s. Interaction returns after time + 0.2 s.
            setting.interactable = false;
            musicAnim.Play("MusicOnAnimationOff");
            StartCoroutine(WaitSoundOffCoroutine(time));
            StartCoroutine(WaitMusicOffCoroutine(time));
        }
    }

    public void MusicOnOff()
    {
        SoundManager.instance.ButtonClick.Play();
        // Values other than 0 or 1 are left unchanged, but the sprite lookup below still uses
        // them.
        if (GameController.instance.getMusic() == 0)
        {
            GameController.instance.setMusic(1);
        }
        else if (GameController.instance.getMusic() == 1)
        {
            GameController.instance.setMusic(0);
        }
        MusicButton.GetComponent<Image>().sprite = MusicButtonSprite[GameController.instance.getMusic()];
    }
    public void SoundOnOff()
    {
        SoundManager.instance.ButtonClick.Play();
        if (GameController.instance.getSound() == 0)
        {
            GameController.instance.setSound(1);
        }
        else if (GameController.instance.getSound() == 1)
        {
            GameController.instance.setSound(0);
        }
        SoundButton.GetComponent<Image>().sprite = SoundButtonSprite[GameController.instance.getSound()];
    }

    public void MoreGameOption()
    {
        SoundManager.instance.ButtonClick.Play();
        // Only hides the menu controls and blocks Escape. MoreGameOptionPanelClose reverses this.
        IsOtherPanelOpen = true;
        setting.isOn = false;
        setting.gameObject.SetActive(false);
        GamePlayButton.SetActive(false);
        InfoBtn.SetActive(false);
        RateUsBtn.SetActive(false);
        GameTitleText.SetActive(false);
    }

    public void GameLinkOpen(string LinkUrl)
    {
        Application.OpenURL(LinkUrl);
    }

    public void MoreGameOptionPanelClose()
    {
        SoundManager.instance.ButtonClick.Play();
        IsOtherPanelOpen = false;
        setting.gameObject.SetActive(true);
        GamePlayButton.SetActive(true);
        InfoBtn.SetActive(true);
        RateUsBtn.SetActive(true);
        GameTitleText.SetActive(true);
    }
    //Coroutine For OpenSetting 
    IEnumerator WaitSoundCoroutine(float time)
    {
        // The sound animation starts 0.15 s before the music one, giving a staggered reveal.
        yield return StartCoroutine(MyCoroutine.WaitForRealSeconds(time + 0.05f));
        soundAnim.Play("SoundOnAnimation");
    }
    IEnumerator WaitMusicCoroutine(float time)
    {
        yield return StartCoroutine(MyCoroutine.WaitForRealSeconds(time + 0.2f));
        musicAnim.Play("MusicOnAnimation");
        setting.interactable = true;
    }
    //Coroutine For CloseSetting 

    IEnumerator WaitSoundOffCoroutine(float time)
    {
        yield return StartCoroutine(MyCoroutine.WaitForRealSeconds(time + 0.05f));
        soundAnim.Play("SoundOnAnimationOff");
    }
    IEnumerator WaitMusicOffCoroutine(float time)
    {
        yield return StartCoroutine(MyCoroutine.WaitForRealSeconds(time + 0.2f));
        setting.interactable = true;
    }


    IEnumerator WaitForSettingButtonEnable()
    {
        // 0.9 s is enough to outlast both open animations for small time values.
        yield return new WaitForSeconds(0.9f);
        setting.enabled = true;
    }
}

public static class MyCoroutine
{
    /// <summary>
    /// Waits using realtimeSinceStartup, so it keeps running while Time.timeScale is 0. For
    /// example, a start at 10.0 with time 0.15 resumes on the first frame at or after 10.15. A time
    /// of 0 or less ends without yielding.
    /// </summary>
    public static IEnumerator WaitForRealSeconds(float time)
    {
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + time)
        {
            yield return null;
        }
    }
}
