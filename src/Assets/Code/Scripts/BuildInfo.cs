/*
 * Static release flag and version number shared across the game.
 */
using UnityEngine;

public class BuildInfo : MonoBehaviour {
    public static bool isReleaseBuild = false;
    public static float versionNumber = 0;
}
