/*
 * Keeps an enemy's health slider in sync. It is hidden at full health; otherwise it is shown and
 * eased over 0.2 seconds to the health fraction. Afterwards the whole bar deactivates if the enemy
 * has no health left. Other code must call UpdateHealthBar after health changes.
 */
using UnityEngine;
using System.Collections;


public class EnemyHealthBar : MonoBehaviour {
    public EnemyInstance enemy;
    public UISlider healthBar;
    private float adjustment;
    private Transform camTransform;
    private Transform thisTransform;

    // Use this for initialization
    void Start () {
        thisTransform.localScale = new Vector3(1, 1, 1);
        camTransform = Camera.main.transform;
        adjustment = (float)GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRoot>().manualHeight / (float)Camera.main.pixelHeight; // Had to move this here so it was instantiated after the stretched orthographic camera
    }

    void Awake ()
    {
        thisTransform = transform;
    }

    public void UpdateHealthBar()
    {
        if (healthBar != null)
        {

            if (enemy.health == enemy.maxHealth)
            {
                healthBar.transform.gameObject.SetActive(false);
            }
            else
            {
                healthBar.transform.gameObject.SetActive(true);
                // Example: 30 of 40 health eases from the slider's current value to 0.75.
                StartCoroutine(TweenHealthBar(healthBar.sliderValue, (float)enemy.health / (float)enemy.maxHealth, 0.2f));
            }
        }
    }

    public IEnumerator TweenHealthBar(float currentValue, float destinationValue, float duration)
    {
        float t = 0;

        while (t < 1)
        {
            // t grows by frame time over duration and can pass 1 on the last step, which Lerp
            // clamps.
            t += Time.deltaTime / duration;
            healthBar.sliderValue = Mathf.Lerp(currentValue, destinationValue, t);
            yield return 0;
        }

        if (enemy.health <= 0)
        {
            transform.gameObject.SetActive(false);
        }
    }


}
