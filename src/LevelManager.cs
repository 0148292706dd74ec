using UnityEngine;

/// <summary>
/// The level manager that MenuController's Manager field refers to. Nothing calls a member of it.
/// </summary>
public class LevelManager : MonoBehaviour
{
}
