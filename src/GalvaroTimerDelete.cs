/*
 * Destroys its GameObject once timer seconds of scaled frame time have passed.
 */
using UnityEngine;

public class GalvaroTimerDelete : MonoBehaviour {

	public float timer = 1f;

	void Update()
	{
		timer -= Time.deltaTime;
		if(timer <= 0)
			GameObject.Destroy(gameObject);
	}
}
