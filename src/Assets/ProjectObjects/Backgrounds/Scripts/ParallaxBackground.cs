/*
 * Drives a parallax backdrop that sits under the hero's ground camera. Each frame Update turns
 * either the background's own movement (while the hero moves) or device tilt (otherwise) into
 * offsets xAdjust and yAdjust, clamped to fixed ranges and rounded to two decimals. Every Layer
 * then eases toward its original local position plus those offsets scaled by its multiplier, or
 * scrolls on its own if set to loop. The offsets are static, so they are shared by every
 * ParallaxBackground.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParallaxBackground : BasicBackground
{
    /// <summary>
    /// One background object and how strongly it follows the parallax offsets.
    /// </summary>
    [System.Serializable]
    public class Layer
    {
        public GameObject gObject;
        public float multiplier;
        public Vector3 origPos;
        public Vector3 endPos;

        public float speed = 5f;
        public bool detachFromCamera;
        public bool loop;

        public void UpdatePosition(float xAdjust, float yAdjust, bool useLerp = false)
        {
            Transform objTransform = gObject.transform;

            // A zero origPos counts as unset and is captured from the current local position on
            // the first call.
            if (origPos == Vector3.zero)
            {
                origPos = gObject.transform.localPosition;
            }

            // Looping layers ignore the offsets: they drift left by speed units per second and
            // jump back to origPos once x reaches endPos.x; at speed 5 and 60 frames per second
            // that is about 0.083 units per frame.
            if (loop)
            {
                objTransform.localPosition -= new Vector3(Time.deltaTime * speed, 0, 0);

                if (objTransform.localPosition.x <= endPos.x)
                {
                    objTransform.localPosition = origPos;
                }
            }
            else if (useLerp)
            {
                // Moves a Time.deltaTime fraction of the remaining distance each frame; with
                // xAdjust 4 and multiplier 0.5 the target is 2 units right of origPos.
                objTransform.localPosition = Vector3.Lerp(objTransform.localPosition, origPos + new Vector3(xAdjust * multiplier, yAdjust * multiplier, 0), Time.deltaTime);
            }
            else
            {
                objTransform.localPosition = origPos + new Vector3(xAdjust * multiplier, yAdjust * multiplier, 0);
            }
        }

        public void Destroyed()
        {
            DestroyImmediate(gObject);
            gObject = null;
        }
    }

    public List<Layer> layers;

    public HeroInstance hero;

    /// <summary>
    /// Shared offset, kept between xMin and xMax (-30 to 10); yAdjust uses -10 to 20.
    /// </summary>
    public static float xAdjust = 0f;
    private float xVelocity = 0f;
    public float xVelocityMax = 0.25f;
    private float xMax = 10;
    private float xMin = -30;

    public static float yAdjust = 0f;
    private float yVelocity = 0f;
    public float yVelocityMax = 0.25f;
    private float yMax = 20;
    private float yMin = -10;

    private Vector3 oldPos;
    private Vector3 newPos;

    public static bool UseLerp = true;

    private void OnDestroy()
    {
        foreach (Layer layer in layers)
        {
            layer.Destroyed();
        }

        layers.Clear();
        hero = null;
    }

	// Use this for initialization
	private void Start ()
    {
        hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
        // Parenting under the camera makes the backdrop move with it; layers flagged
        // detachFromCamera are unparented below so they stay in world space instead.
        transform.parent = hero.transform.FindChild("Ground Camera");
        tk2dCamera camera = transform.parent.GetComponent<tk2dCamera>();

        if (setPosToCameraCenter)
        {
            // Centers on the camera's scaled resolution and pushes the backdrop far back on z.
            transform.localPosition = new Vector3(camera.ScaledResolution.x / 2, camera.ScaledResolution.y / 2, 1200);
        }
        else
        {
            transform.localPosition = Vector3.zero;
        }
        
        foreach (Layer layer in layers)
        {
            if (layer.detachFromCamera)
            {
                layer.gObject.transform.parent = null;
            }
        }

        // Seeds the comparison so the first Update measures movement from the start position.
        oldPos = transform.position;
	}
	
	// Update is called once per frame
	private void Update ()
    {
        if (hero.actionType == HeroActionType.Move)
        {
            newPos = transform.position;

            // Check X
            if (oldPos != newPos)
            {
                // Velocity grows by deltaTime per frame in the direction the background moved,
                // capped at ±xVelocityMax, and decays by 5% when only the other axis changed.
                if (newPos.x < oldPos.x)
                {
                    xVelocity -= Time.deltaTime;
                    xVelocity = Mathf.Max(xVelocity, -xVelocityMax);
                }
                else if (newPos.x > oldPos.x)
                {
                    xVelocity += Time.deltaTime;
                    xVelocity = Mathf.Min(xVelocity, xVelocityMax);
                }
                else
                {
                    xVelocity *= 0.95f;
                }

                if (newPos.y < oldPos.y)
                {
                    yVelocity -= Time.deltaTime;
                    yVelocity = Mathf.Max(yVelocity, -yVelocityMax);
                }
                else if (newPos.y > oldPos.y)
                {
                    yVelocity += Time.deltaTime;
                    yVelocity = Mathf.Min(yVelocity, yVelocityMax);
                }
                else
                {
                    yVelocity *= 0.95f;
                }
            }

            oldPos = newPos;

            if (xAdjust <= xMax && xVelocity > 0f)
            {
                // Adds velocity, clamps to the limit, then rounds to hundredths: xAdjust 9.9 with
                // velocity 0.25 gives min(10.15, 10) = 10.
                xAdjust = (Mathf.Round(Mathf.Min(xAdjust + xVelocity, xMax) * 100)) / 100;
            }
            else if (xAdjust >= xMin && xVelocity < 0f)
            {
                xAdjust = (Mathf.Round(Mathf.Max(xAdjust + xVelocity, xMin) * 100)) / 100;
            }

            if (yAdjust <= yMax && yVelocity > 0f)
            {
                yAdjust = (Mathf.Round(Mathf.Min(yAdjust + yVelocity, yMax) * 100)) / 100;
            }
            else if (yAdjust >= yMin && yVelocity < 0f)
            {
                yAdjust = (Mathf.Round(Mathf.Max(yAdjust + yVelocity, yMin) * 100)) / 100;
            }
        }
        else
        {
            // Without hero movement, tilt sets the offset directly at 20 units per g, e.g.
            // acceleration.x of -0.5 gives -10, clamped to the range.
            if (Input.acceleration.x < 0)
            {
                xAdjust = (Mathf.Round(Mathf.Max((Input.acceleration.x * 20f), xMin) * 100)) / 100;
            }
            else if (Input.acceleration.x > 0)
            {
                xAdjust = (Mathf.Round(Mathf.Min((Input.acceleration.x * 20f), xMax) * 100)) / 100;
            }
            else
            {
                xVelocity *= 0.95f;
            }

            if (Input.acceleration.y < 0)
            {
                yAdjust = (Mathf.Round(Mathf.Max((Input.acceleration.y * 20f), yMin) * 100)) / 100;
            }
            else if (Input.acceleration.y > 0)
            {
                yAdjust = (Mathf.Round(Mathf.Min((Input.acceleration.y * 20f), yMax) * 100)) / 100;
            }
            else
            {
                yVelocity *= 0.95f;
            }

            // Any velocity left over from movement is still added on top of the tilt offset on x.
            if (xAdjust <= xMax && xVelocity > 0f)
            {
                xAdjust = (Mathf.Round(Mathf.Min(xAdjust + xVelocity, xMax) * 100)) / 100;
            }
            else if (xAdjust >= xMin && xVelocity < 0f)
            {
                xAdjust = (Mathf.Round(Mathf.Max(xAdjust + xVelocity, xMin) * 100)) / 100;
            }
        }

        for (int i = 0; i < layers.Count; i++)
        {
            // Layers are always moved with easing here.
            layers[i].UpdatePosition(xAdjust, yAdjust, true);
        }
	}
}
