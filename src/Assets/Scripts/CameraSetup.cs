/*
 * Moves a camera rig toward target offsets and zoom levels, and shakes it on request. Awake
 * records the rig as the static instance, which lets RumbleScreen reach it without a reference.
 * SetNewTarget records start and end values for position and orthographic size. LateUpdate blends
 * these over moveDuration and snaps to the end through Arrive. The shake is added on top of
 * restPosition each frame, so the resting point never drifts.
 */
using UnityEngine;

// The hero's camera rig (tag CameraSetup): pans and zooms to a target and shakes on explosions.
public class CameraSetup : MonoBehaviour
{
	private static CameraSetup instance;
	
	private Camera cam;
	private Vector3 homePosition;
	private float homeSize;
	
	private Vector3 restPosition;
	private Vector3 fromPosition;
	private Vector3 toPosition;
	private float fromSize;
	private float toSize;
	private float moveTime;
	private float moveDuration;
	
	private float rumbleTime;
	private int rumbleStrength;
	
	void Awake()
	{
		instance = this;
		cam = GetComponentInChildren<Camera>();
		homePosition = restPosition = transform.localPosition;
		homeSize = cam != null ? cam.orthographicSize : 0f;
	}
	
	/// <summary>
	/// The instance is cleared only if it is still this rig, so a newer rig is kept.
	/// </summary>
	void OnDestroy()
	{
		if(instance == this)
		{
			instance = null;
		}
	}
	
	// x, y: offset from the rig's home position; z: zoom factor (0 keeps the zoom); w: seconds to get there
	public void SetNewTarget(Vector4 target)
	{
		fromPosition = restPosition;
		toPosition = homePosition + new Vector3(target.x, target.y, 0f);
		fromSize = cam != null ? cam.orthographicSize : 0f;
		// Zoom divides the home size. For example, z 2 with homeSize 10 gives 5. A z of 0 or below
		// keeps the current size.
		toSize = target.z > 0f ? homeSize / target.z : fromSize;
		moveTime = 0f;
		moveDuration = target.w;
		if(moveDuration <= 0f)
		{
			Arrive();
		}
	}
	
	public void ResetCamera()
	{
		SetNewTarget(new Vector4(0f, 0f, 1f, 0.5f));
	}
	
	public static void RumbleScreen(int strength)
	{
		if(instance != null)
		{
			instance.rumbleStrength = strength;
			// For example, strength 3 shakes for 0.6 s with offsets of up to ±24 units on each
			// axis.
			instance.rumbleTime = 0.2f * strength;
		}
	}
	
	void LateUpdate()
	{
		if(moveTime < moveDuration)
		{
			moveTime += Time.deltaTime;
			if(moveTime >= moveDuration)
			{
				Arrive();
			}
			else
			{
				restPosition = Vector3.Lerp(fromPosition, toPosition, moveTime / moveDuration);
				if(cam != null)
				{
					cam.orthographicSize = Mathf.Lerp(fromSize, toSize, moveTime / moveDuration);
				}
			}
		}
		
		Vector3 shake = Vector3.zero;
		if(rumbleTime > 0f)
		{
			rumbleTime -= Time.deltaTime;
			shake = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * (8f * rumbleStrength);
		}
		transform.localPosition = restPosition + shake;
	}
	
	private void Arrive()
	{
		moveDuration = 0f;
		restPosition = toPosition;
		if(cam != null)
		{
			cam.orthographicSize = toSize;
		}
	}
}
