using UnityEngine;
using System.Collections;

// An enemy's behaviour component: EnemyInstance calls Init when it takes it up and runs ProcessAI as its turn.
public class BaseAIBehaviour : MonoBehaviour {
	public virtual void Init(EnemyInstance enemy) {
	}

	public virtual IEnumerator ProcessAI(EnemyInstance enemy) {
		yield break;
	}
}
