/*
 * Spawns drifting sprite particles as children of this object. At random intervals Update emits a
 * random count of particles, reusing deactivated ones before creating new ones, then moves every
 * live particle. Each ParticleObject owns one UI2DSprite with a random sprite, colour, start
 * position, scale, speeds and sine-wave settings. It travels along x, wobbles vertically and fades
 * in and out at the ends of its distance. When its distance is used up it deactivates and moves to
 * the reuse list.
 */
using UnityEngine;
using System.Collections.Generic;

public class GalvaroParticleGenerator : MonoBehaviour 
{
	public List<Sprite> listOfSprites = new List<Sprite>();

	public float		minGenerationPeriod = 1f,
						maxGenerationPeriod = 2f;
	float				timerGeneration;

	public int 			minCountPerGeneration = 1, 
						maxCountPerGeneration = 2;

	public Vector3		minStartPosition = Vector3.zero,
						maxStartPosition = Vector3.zero;
	public Color	 	colorOfParticles;
	public float		minSpeedVertical = 0f,
						maxSpeedVertical = 0f;
	public Vector3 		maxScale = Vector3.zero,
						minScale = Vector3.zero;

	public float		minDistance = 100f,
						maxDistance = 1000f;

	public float		minSpeed = 1f,
						maxSpeed = 1f;

	public float		minSinusoidAplitude = 1f,
						maxSinusoidAplitude = 100f;

	public float		minSinusoidPeriod = 1f,
						maxSinusoidPeriod = 100f;

	List<ParticleObject> listOfObjects = new List<ParticleObject>();
	List<ParticleObject> listOfObjectsDeactevated = new List<ParticleObject>();


	void Update()
	{
		timerGeneration -= Time.deltaTime;
		if (timerGeneration <= 0f)
		{
			// timerGeneration starts at zero, so the first batch appears on the first frame.
			timerGeneration = RandomBetween(minGenerationPeriod, maxGenerationPeriod);
			int countGeneration = NGUITools.RandomRange(minCountPerGeneration, maxCountPerGeneration);
			// A new ParticleObject registers itself in listOfObjects from its constructor, so the
			// result is not stored here. Reuse takes the last deactivated particle, and ReInit
			// removes it from that list, so each iteration gets a different one.
			for (int i = 0; i < countGeneration; i++)
				if (listOfObjectsDeactevated.Count <= 0)
					new ParticleObject(this);
				else
					listOfObjectsDeactevated[listOfObjectsDeactevated.Count - 1].ReInit();
		}

		// The loop runs backwards because UpdatePosition can remove the current particle from
		// listOfObjects; lower indices stay valid.
		int listCount = listOfObjects.Count;
		for (int i = listCount - 1; i >= 0; i--) 
			listOfObjects[i].UpdatePosition(Time.deltaTime);
	}

	/// <summary>
	/// A plain object, not a component. Each instance is kept in exactly one of the generator's two
	/// lists: listOfObjects while moving, listOfObjectsDeactevated while waiting to be reused.
	/// </summary>
	public class ParticleObject
	{
		GalvaroParticleGenerator initiator;

		public UI2DSprite spr;
		float speed, speedVertical, 
		distance, distanceleft,
		sinPeriod, sinAmplitude, stratRandomSinus;

		public ParticleObject(GalvaroParticleGenerator anch)
		{
			initiator = anch;
			PlayAnimations();
		}

		public void ReInit()
		{
			initiator.listOfObjectsDeactevated.Remove(this);
			spr.gameObject.SetActive(true);
			PlayAnimations();
		}
		void PlayAnimations()
		{
			// The sprite child is created on first use only, and reuses keep the same GameObject.
			if (spr == null)
				spr = NGUITools.AddMissingComponent<UI2DSprite>(NGUITools.AddChild(initiator.gameObject));
			
			spr.depth = 5;
			// Any sprite in the list can be chosen; an empty listOfSprites makes this index fail.
			spr.sprite2D = initiator.listOfSprites[UnityEngine.Random.Range(0, initiator.listOfSprites.Count)];
			// The widget takes the size of the sprite's whole texture.
			spr.width = spr.sprite2D.texture.width;
			spr.height = spr.sprite2D.texture.height;
			spr.color = initiator.colorOfParticles;
			// Half the time up to 0.3 is added to every channel, alpha included. Otherwise up to
			// 0.3 is subtracted, and Color.black then adds 1 to alpha only, so the colour gets
			// darker.
			if (UnityEngine.Random.value < 0.5f)
				spr.color += Color.white * 0.3f * UnityEngine.Random.value;
			else
			{
				spr.color -= Color.white * 0.3f * UnityEngine.Random.value;
				spr.color += Color.black;
			}
			spr.transform.localScale = GalvaroParticleGenerator.RandomBetween(Vector3.one * 0.5f, Vector3.one);

			spr.transform.localPosition = GalvaroParticleGenerator.RandomBetween(initiator.minStartPosition, initiator.maxStartPosition);
			spr.transform.localScale = GalvaroParticleGenerator.RandomBetween(initiator.minScale, initiator.maxScale);

			speed = GalvaroParticleGenerator.RandomBetween(initiator.minSpeed, initiator.maxSpeed);
			speedVertical = GalvaroParticleGenerator.RandomBetween(initiator.minSpeedVertical, initiator.maxSpeedVertical);
			// distance keeps the total length for the fade thresholds, while distanceleft counts
			// down as the particle moves.
			distanceleft = distance = GalvaroParticleGenerator.RandomBetween(initiator.minDistance, initiator.maxDistance);

			sinPeriod = GalvaroParticleGenerator.RandomBetween(initiator.minSinusoidPeriod, initiator.maxSinusoidPeriod);
			sinAmplitude = GalvaroParticleGenerator.RandomBetween(initiator.minSinusoidAplitude, initiator.maxSinusoidAplitude);
			stratRandomSinus = UnityEngine.Random.value * 10f;
			initiator.listOfObjects.Add(this);
		}

		public void UpdatePosition (float ttime)
		{
			float currentSpeedX = speed * ttime;
			// The vertical speed follows sin(distanceleft / sinPeriod), so the wobble is tied to
			// the distance travelled along x, not to time. A sinPeriod of 100 gives one full wave
			// about every 628 units (2π·100). sinAmplitude acts as a speed per second, not as a
			// height.
			float currentSpeedY = Mathf.Sin(distanceleft / sinPeriod) * sinAmplitude * ttime;

			spr.transform.localPosition += Vector3.right * currentSpeedX + Vector3.up * (currentSpeedY + speedVertical * ttime);

			distanceleft -= currentSpeedX;
			// The particle fades in over the first 10% of its distance and out over the last 10%.
			// With a distance of 1000, both 950 left and 50 left give an alpha of 0.5.
			if (distanceleft <= 0f)
			{
				initiator.listOfObjects.Remove(this);
				initiator.listOfObjectsDeactevated.Add(this);

				spr.gameObject.SetActive(false);
			}
			else
				if (distanceleft < distance * 0.1f)
				spr.alpha = 1f - (distance * 0.1f - distanceleft) / (distance * 0.1f);
			else if (distanceleft > distance * 0.9f)
				spr.alpha = 1f - (distanceleft - distance * 0.9f) / (distance * 0.1f);
			else
				spr.alpha = 1f;
		}
	}
	
	public static float RandomBetween (float a, float b)
	{
		// a and b may come in either order: (10, 2) yields values from 2 to 10.
		return a + Random.value * (b - a);
	}
	
	public static Vector3 RandomBetween (Vector3 a, Vector3 b)
	{
		// Each axis is drawn independently, so the result is a random point in the box spanned by
		// a and b, not on the line between them.
		return new Vector3( RandomBetween(a.x, b.x),
		                   RandomBetween(a.y, b.y),
		                   RandomBetween(a.z, b.z));
	}
}
