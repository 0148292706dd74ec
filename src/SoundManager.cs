/*
 * Holds every AudioSource of the game in one object that survives scene loads. Each frame it mutes
 * or unmutes them from GameController's music and sound flags and the name of the loaded scene.
 * Nothing is played here; other code plays sources through the static instance.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;
    public AudioSource MenuBackgroundSound;
    public AudioSource LevelBackGroundSound;
    public AudioSource EnemySound;
    public AudioSource ButtonClick;
    public AudioSource CollectTimeBoostSound;
    public AudioSource TimerCounterSound;
    public AudioSource LevelCompleteSound;
    public AudioSource LevelOutOfTimeSound;
    public AudioSource CoinCollectSound;
    public AudioSource BonusCollectSound;
    public AudioSource FoundDorSound;
    public AudioSource FoundKeySound;
    public AudioSource PlayerDeathSound;
    public AudioSource PlayerRemoveLifeSound;
    public AudioSource BombSpawnSound;
    public AudioSource BombExplodeSound;
    public AudioSource EnemyDeathSound;
    public AudioSource DoorCreateEnemyWarningSound;
    public AudioSource EnemyBulletFireSound;
    // Use this for initialization


    void Awake()
    {
        MakeSingleton();
    }

    void MakeSingleton()
    {
        // A copy placed in each scene destroys itself, so only the first object's sources ever
        // play and they persist across loads.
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

    // Update is called once per frame
    void Update()
    {
        // Settings are polled every frame, so a change made in the menu takes effect on the next
        // frame without any callback. In scenes other than these two, mute states stay as they
        // were last set.
        if (Application.loadedLevelName == "MenuScene")
        {
            // These two are muted in the menu whatever the settings are. Mute keeps a source
            // playing silently rather than stopping it.
            LevelBackGroundSound.mute = true;
            TimerCounterSound.mute = true;
            if (GameController.instance.getMusic() == 1)
            {
                MenuBackgroundSound.mute = false;
            }
            else
            {
                MenuBackgroundSound.mute = true;
            }

            if (GameController.instance.getSound() == 1)
            {
                ButtonClick.mute = false;
            }
            else
            {
                ButtonClick.mute = true;
            }
        }
        // In the game scene, music controls only the level background track. Sound controls each
        // of the 17 effect sources.
        if (Application.loadedLevelName == "GameScene")
        {
            MenuBackgroundSound.mute = true;

            if (GameController.instance.getMusic() == 1)
            {
                LevelBackGroundSound.mute = false;
            }
            else
            {
                LevelBackGroundSound.mute = true;
            }
            // A newly added effect source must be listed in both branches, or its mute state will
            // never follow the sound setting.
            if (GameController.instance.getSound() == 1)
            {
                EnemySound.mute = false;
                ButtonClick.mute = false;
                CollectTimeBoostSound.mute = false;
                TimerCounterSound.mute = false;
                LevelCompleteSound.mute = false;
                LevelOutOfTimeSound.mute = false;
                CoinCollectSound.mute = false;
                BonusCollectSound.mute = false;
                FoundDorSound.mute = false;
                FoundKeySound.mute = false;
                PlayerDeathSound.mute = false;
                PlayerRemoveLifeSound.mute = false;
                BombSpawnSound.mute = false;
                BombExplodeSound.mute = false;
                EnemyDeathSound.mute = false;
                DoorCreateEnemyWarningSound.mute = false;
                EnemyBulletFireSound.mute = false;
            }
            else
            {
                EnemySound.mute = true;
                ButtonClick.mute = true;
                CollectTimeBoostSound.mute = true;
                TimerCounterSound.mute = true;
                LevelCompleteSound.mute = true;
                LevelOutOfTimeSound.mute = true;
                CoinCollectSound.mute = true;
                BonusCollectSound.mute = true;
                FoundDorSound.mute = true;
                FoundKeySound.mute = true;
                PlayerDeathSound.mute = true;
                PlayerRemoveLifeSound.mute = true;
                BombSpawnSound.mute = true;
                BombExplodeSound.mute = true;
                EnemyDeathSound.mute = true;
                DoorCreateEnemyWarningSound.mute = true;
                EnemyBulletFireSound.mute = true;
            }
        }
    }
}
