using UnityEngine;

/// <summary>
/// The scores shown on screen. MenuController seeds Score with the high score and sets MainScore to
/// Score + LevelScore every frame.
/// </summary>
public class UIManager : MonoBehaviour
{
    public static int Score;
    public static int MainScore;
    public static int LevelScore;
}
