/*
 * Checks that the music and sound settings default to on and persist through PlayerPrefs, that a
 * second GameController destroys itself, and that the first one outlives a scene load.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GameControllerTests
{
    [Fact]
    public void SettingsAndHighScoreAreSavedAndOneControllerLives()
    {
        if (GameController.instance != null)
        {
            // Removes a controller left by an earlier test, so the one made below becomes the
            // first.
            Object.Destroy(GameController.instance.gameObject);
        }
        PlayerPrefs.DeleteAll();
        GameController first = new GameObject("GameController").AddComponent<GameController>();
        Assert.Equal(1, first.getMusic());
        Assert.Equal(1, first.getSound());
        first.setMusic(0);
        first.setSound(0);
        GameController duplicate = new GameObject("GameController").AddComponent<GameController>();
        Assert.True(duplicate == null);
        SceneManager.LoadScene("GameScene");
        Assert.False(first == null);
        Assert.Same(first, GameController.instance);

        Object.Destroy(first.gameObject);
        // The destroyed first controller still sits in instance but compares equal to null, so
        // this Awake takes over.
        GameController second = new GameObject("GameController").AddComponent<GameController>();
        Assert.Same(second, GameController.instance);
        Assert.Equal(0, second.getMusic());
        Assert.Equal(0, second.getSound());
        PlayerPrefs.SetInt("HighScore", 250);
        Assert.Equal(250, second.GetHighScores());
    }
}
