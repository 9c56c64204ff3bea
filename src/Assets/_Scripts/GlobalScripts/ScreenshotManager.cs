/*
 * Captures the screen for sharing. Pressing K, or setting takeHiResShot, runs CaptureScreenshot.
 * That coroutine turns off every camera outside layersToRender, grabs the next rendered frame as a
 * PNG in persistentDataPath, requests Twitter authorization and shares the image with subtitle if
 * bound, then turns the cameras back on. The cameras list is shared: DisableUnwantedCameras fills
 * it with the cameras it switched off and EnableCameras re-enables whatever it holds, so
 * GetCameras, which fills it with the wanted cameras instead, must not run in between.
 * CreateLayeredTexture separately renders one camera into an off-screen texture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class ScreenshotManager : MonoBehaviour {
	public int resWidth = 2550; 
	public int resHeight = 3300;

	public LayerMask layersToRender;
	public bool takeHiResShot = false;
	public bool takingScreenshot = false;
	
	public List<Camera> cameras = new List<Camera>();
	public string subtitle = string.Empty;
	
	public void GetCameras() {
		cameras.Clear();
		foreach(Camera cam in Camera.allCameras) {
			// A camera counts as wanted when the bit for its layer is set in the mask. A camera on
			// layer 5 gives 1 << 5 = 32 and is kept if the mask includes 32.
			int layer = (1 << cam.gameObject.layer);
			if ((layer & (int)layersToRender) != 0) {
				cameras.Add(cam); 
			}
		}
	}
	
	public void DisableUnwantedCameras() {
		cameras.Clear();
		foreach(Camera cam in Camera.allCameras) {
			int layer = (1 << cam.gameObject.layer);
			if ((layer & (int)layersToRender) == 0) {
				cam.enabled = false;
				cameras.Add(cam);
			} 
		}
	}
	
	public void EnableCameras() {
		foreach(Camera cam in cameras) {
			cam.enabled = true;
		}
	}

	void LateUpdate()
	{
		// The OR keeps a request set from elsewhere, and the key is ignored while a capture is
		// running.
		takeHiResShot |= Input.GetKeyDown("k") && !takingScreenshot;
		if (takeHiResShot) {
			StartCoroutine("CaptureScreenshot");
			takeHiResShot = false;
		}
	}
	
	public IEnumerator CreateLayeredTexture() {
		Debug.Log(Time.time);
		yield return new WaitForEndOfFrame();
		Debug.Log(Time.time);
		
		GameObject _TCam = (GameObject)Instantiate(Resources.Load("SocialPlatform/TextureCam"));
		
        RenderTexture _targetTex = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
        RenderTexture _tempTex = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
        _targetTex.isPowerOfTwo = false;
        _TCam.camera.targetTexture = _targetTex;
        _targetTex.Create();
        
        GameObject _GUITexCombiner = (GameObject)Instantiate(Resources.Load("SocialPlatform/TextureCombiner"));
        _GUITexCombiner.transform.localScale = new Vector3(0, 0, 0);
        _GUITexCombiner.transform.position = new Vector3(0, 0, 0);
        _GUITexCombiner.guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
    	
    	// Only index 1 is rendered, so cameras needs at least two entries. That camera draws into
    	// _tempTex, the combiner's GUITexture shows _tempTex, and the texture camera then renders
    	// it into _targetTex.
    	for (int i = 1; i < 2; ++i) {
    		Camera c = cameras[i];
    		c.targetTexture = _tempTex;
    		_tempTex.Create();
    		_GUITexCombiner.guiTexture.texture = _tempTex;
    		RenderTexture.active = _tempTex;
    		
    		c.Render();
    		_TCam.camera.Render();
    		
    		c.targetTexture = null;
    		RenderTexture.active = null;
    	}
    	
    	// The combined result is read back from _targetTex into a Texture2D, then every temporary
    	// object and texture is released.
    	Texture2D _newTex = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
        RenderTexture.active = _targetTex;
        _newTex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        _newTex.Apply(true);
        RenderTexture.active = null;
        Destroy(_GUITexCombiner);
        Destroy(_TCam);
        _targetTex.Release();
        _tempTex.Release();
        Destroy(_newTex);
	}
	
	private System.Collections.IEnumerator CaptureScreenshot() {
		Debug.Log("Taking screenshot");
		takingScreenshot = true;
		DisableUnwantedCameras();
		// Waiting for the end of the frame lets it render without the disabled cameras before
		// ReadPixels copies the screen.
		yield return new WaitForEndOfFrame();
		Texture2D tex = new Texture2D(Screen.width, Screen.height);
		tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		tex.Apply();
		
		byte[] bytes = tex.EncodeToPNG();
		Destroy(tex);
		
		// The file name is fixed, so each capture overwrites the previous one.
		System.IO.File.WriteAllBytes(Application.persistentDataPath + "/Screenshot.png", bytes);
		Debug.Log("Screenshot complete. Attempting to authorize");
		Twitter.instance.Authorize();
		// Polls once per frame until authorization finishes; sharing happens only if the account
		// ends up bound.
		while(Twitter.instance.isAuthorizing) {
			yield return null;
		}
		Debug.Log("Authorization attempt finished");
			
		if (Twitter.instance.IsBinded) {
			Twitter.instance.ShareWithImage(subtitle, Application.persistentDataPath + "/Screenshot.png");
		}

		// Cameras are re-enabled and takingScreenshot is cleared only after the share step, so K
		// stays blocked for the whole capture.
		EnableCameras();
		Debug.Log("Finished screenshot");
		takingScreenshot = false;
	}
}
