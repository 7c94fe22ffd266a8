/*
 * Moves the sprite linearly from Pos_from to Pos_to over Duration seconds while fading alpha up to
 * Max_alpha at the midpoint and back to zero. It then restarts with a new random horizontal offset
 * between 0 and Max_x_add. Delay holds back only the first cycle, because it is counted down and
 * never reset.
 */
using UnityEngine;

public class GalvaroAnimLights : MonoBehaviour 
{
	Transform Tr;
	UI2DSprite Spr;

	public float	Delay = 0,
					Duration = 1,
					Max_x_add = 0,
					Max_alpha = 1;

	float x_add = 0;
	public Vector3 Pos_from, Pos_to;

	float 	time_pos = 0,
			deltatime, 
			time_pos_percent, time_pos_percent_h;

	void Awake()
	{
		Tr = transform;
		Spr = GetComponent<UI2DSprite>();
		SetNull();
	}
	
	void Update () 
	{
		deltatime = Time.deltaTime;
		if (Delay > 0) 
		{
			Delay -= deltatime;
			return;
		}
		time_pos_percent = (time_pos / Duration);
		
		// This is a triangle curve: 25% of the way through gives half of Max_alpha, 50% gives the
		// full value, and 75% gives half again.
		if(time_pos_percent < 0.5f)
			time_pos_percent_h = time_pos_percent * 2f;
		else
			time_pos_percent_h = (1 - time_pos_percent) * 2f;
		
		Tr.localPosition = Pos_from + (Pos_to - Pos_from) * time_pos_percent + Vector3.right * x_add;
		if (Spr != null)
			Spr.alpha = time_pos_percent_h * Max_alpha;

		time_pos += deltatime;
		// Time past Duration is not carried over, so the next pass starts from exactly zero.
		if(time_pos >= Duration)
			SetNull();
	}
	
	public void SetNull()
	{
		x_add = Random.value * Max_x_add;
		if (Spr != null)
			Spr.alpha = 0;
		
		time_pos = 0;
	}
}
