using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// The "DamageIndicators" object: enemies queue their hits in dataQueue; each is shown in turn as a number
// (or "immune"/"evaded") that rises from where the hit landed and fades out.
public class DamageIndicatorManager : MonoBehaviour
{
	public Queue<DamageIndicatorData> dataQueue = new Queue<DamageIndicatorData>();

	// A UILabel with a TweenPosition and a TweenAlpha
	public GameObject indicatorPrefab;
	public float interval = 0.2f;
	public float riseHeight = 40f;
	public float duration = 1f;
	public Color normalColor = Color.white;
	public Color criticalColor = Color.red;

	private float nextTime;

	void Update()
	{
		if(dataQueue.Count > 0 && Time.time >= nextTime)
		{
			nextTime = Time.time + interval;
			ShowIndicator(dataQueue.Dequeue());
		}
	}

	void ShowIndicator(DamageIndicatorData data)
	{
		GameObject indicator = Instantiate(indicatorPrefab) as GameObject;
		indicator.transform.parent = transform;
		indicator.transform.position = data.position;

		UILabel label = indicator.GetComponent<UILabel>();
		if(data.targetIsEvading)
		{
			label.text = Localization.instance.Get("worldText_evaded");
		}
		else if(data.targetIsImmune)
		{
			label.text = Localization.instance.Get("worldText_immune");
		}
		else
		{
			label.text = data.damage.ToString();
		}
		label.color = data.attackIsCritical ? criticalColor : normalColor;

		TweenPosition rise = indicator.GetComponent<TweenPosition>();
		rise.from = indicator.transform.localPosition;
		rise.to = rise.from + new Vector3(0f, riseHeight, 0f);
		rise.duration = duration;
		rise.Reset();
		rise.Play(true);

		TweenAlpha fade = indicator.GetComponent<TweenAlpha>();
		fade.from = 1f;
		fade.to = 0f;
		fade.duration = duration;
		fade.Reset();
		fade.Play(true);

		StartCoroutine(RemoveIndicator(indicator));
	}

	IEnumerator RemoveIndicator(GameObject indicator)
	{
		yield return new WaitForSeconds(duration);
		Destroy(indicator);
	}
}
