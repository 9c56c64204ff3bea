using UnityEngine;

public class UIBuffIcon : MonoBehaviour
{
	public UISprite icon;
	public UILabel label;
	public UISprite background;
	
	float duration = 0.6f; //the duration of the drop animation
	public float moveTime = 0.0f;
	
	bool dropping = false;
	bool shining = false;
	
	float startLocalPositionY;
	
	public GameObject sourceTarget;
	
	float timeSinceLastShiny = 0.0f;
	
	float timeBetweenShiny = 0.3f; //how much time betwen pulses
	float shinyDuration = 0.6f; //length of non-new shining
	
	int shinyCount = 0;

	[HideInInspector] public string refID;
	
	Vector3 startSize;

	//empowered by what
	[HideInInspector] public string buffDescription;
	[HideInInspector] public string buffName;
	
	//Used to show a popup window with information regarding a certain state
	[HideInInspector] public int buffNumber;
	
	void OnTapped() {
		transform.parent.SendMessage("ShowBuffInfoWindow", buffNumber, SendMessageOptions.DontRequireReceiver);
	}
	
	// Use this for initialization
	void Start ()
	{
		//Save our start local position so that this sprite can easily reset itself
		startLocalPositionY = transform.localPosition.y;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(dropping){
			moveTime += Time.deltaTime;
			transform.localPosition = new Vector3(transform.localPosition.x, Mathf.Lerp(startLocalPositionY, startLocalPositionY - 300.0f, moveTime*moveTime*moveTime), transform.localPosition.z);
			
			float alpha = Mathf.Lerp(1.0f, 0.0f, 1.0f*(moveTime/duration));
			background.alpha = alpha;
			icon.alpha = alpha;
			label.alpha = alpha;

			//Wait for the move to finish, then reset the sprite to the start position
			if(moveTime > duration){
				dropping = false;
				sourceTarget.SendMessage("DropFinished", SendMessageOptions.DontRequireReceiver);
				transform.localPosition = new Vector3(transform.localPosition.x, startLocalPositionY, transform.localPosition.z);
				background.alpha = 1.0f;
				icon.alpha = 1.0f;
				label.alpha = 1.0f;
			}
		}else if(shining == true){
			//Handle the shining animation
			if(timeSinceLastShiny >= timeBetweenShiny){
				//Duplicate the background sprite
				GameObject dupe = (GameObject)GameObject.Instantiate(background.transform.gameObject, background.transform.position+(new Vector3(0.0f, 0.0f, -10.0f)), Quaternion.identity);
				
				//Parent it to the same parent and position it in the same location.
				dupe.transform.parent = background.transform.parent;
				dupe.transform.localPosition = background.transform.localPosition;
				dupe.transform.localScale = background.transform.localScale;
				
				//Add a scale and alpha tween and play it forward.
				dupe.AddComponent<TweenScale>();
				TweenScale tween = dupe.GetComponent<TweenScale>();
				tween.duration = shinyDuration;
				tween.from = startSize;
				tween.to = startSize * 2.0f;
				tween.Play(true);
				
				dupe.AddComponent<TweenAlpha>();
				TweenAlpha tweenAlpha = dupe.GetComponent<TweenAlpha>();
				tweenAlpha.duration = shinyDuration;
				tweenAlpha.from = 1.0f;
				tweenAlpha.to = 0.0f;
				tweenAlpha.Play(true);
				
				//Schedule this object to delete itself
				dupe.AddComponent<DeleteMeInTime>();
				dupe.GetComponent<DeleteMeInTime>().duration = shinyDuration;
				
				//Reset the time since last shine and increment count
				timeSinceLastShiny = 0.0f;
				shinyCount++;
			}
			
			//If we have shine the requested amount of times, stop the shining
			if(shinyCount >= 4){
				shining = false;}
			
			timeSinceLastShiny += Time.deltaTime;
		}
	}
	
	//Starts the fall-off-hud animation
	void StartDropAnimation(GameObject source){
		moveTime = 0.0f;
		dropping = true;
		sourceTarget = source;
	}
	
	//Starts a new shining animation
	void StartNewAnimation(){
		moveTime = 0.0f;
		shining = true;
		shinyCount = 0;
		startSize = background.transform.localScale;
	}
}
