// Stand-in for 2D Toolkit (tk2dTextMesh, tk2dCamera, tk2dSpriteAnimator): no rendering; the text mesh holds its text and colour, the camera gives the screen it covers, the animator whether it plays.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text;
	public Color color = Color.white;

	// Applies the text to the mesh: there is no mesh.
	public void Commit()
	{
	}
}

public class tk2dCamera : MonoBehaviour
{
	public Vector2 ScaledResolution
	{
		get { return new Vector2(Screen.width, Screen.height); }
	}
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public bool Playing;

	public void Play()
	{
		// Sets the flag only, where 2D Toolkit plays a clip.
		Playing = true;
	}
}
