/*
 * Copies its inspector release flag into BuildInfo.isReleaseBuild during Awake.
 */
using UnityEngine;

public class BuildSetting : MonoBehaviour {
    public bool isReleaseBuild = false;
    void Awake() {
        BuildInfo.isReleaseBuild = isReleaseBuild;
    }
}
