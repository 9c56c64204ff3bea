using UnityEngine;
using System.Collections.Generic;

// A mission's themes by level depth. GetTheme picks at random among the themes whose depth range holds the depth (among all of them past the ranges); the last one is the final level's.
public class MapThemeSelector : ScriptableObject
{
	public List<MapThemeSelectorElement> uniqueThemes;

	public MapTheme GetTheme(int depth)
	{
		List<MapThemeSelectorElement> candidates = uniqueThemes.FindAll(element => depth >= element.minimumDepth && depth <= element.maximumDepth);
		if (candidates.Count == 0)
			candidates = uniqueThemes;
		return candidates[Random.Range(0, candidates.Count)].theme;
	}
}
