/*
 * Pairs a tk2d sprite collection with a sprite name, plus optional height flags, as a plain data
 * holder.
 */
using UnityEngine;

public class SpriteInfo {

    public tk2dSpriteCollectionData collection;
    public string name;
    public bool variableHeight = false;
    public float heightOffset = 0.0f;

    public SpriteInfo() {
    }

    public SpriteInfo(tk2dSpriteCollectionData collection, string name) {
        this.collection = collection;
        this.name = name;
    }
}
