/*
 * Asset that lists which background prefab goes with each Environment value, as pairs edited in
 * the inspector.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackgroundHandler : ScriptableObject {

    [System.Serializable]
    public class BackgroundElement
    {
        public Environment environment;
        public GameObject prefab;
    }

    public List<BackgroundElement> backgrounds = new List<BackgroundElement>();
}
