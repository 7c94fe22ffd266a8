/*
 * Counts elapsed seconds into a shared FloatCell with a per-frame coroutine run on the
 * ActionManager singleton; Start begins counting, Stop halts it, and Reset zeroes the value
 * without stopping.
 */
using System.Collections;
using GameCore.Common;
using UnityEngine;

namespace GameCore.Server.Game
{
	public class GameTimer
	{
		public FloatCell time = new FloatCell();

		private Coroutine tickRoutine;

		public GameTimer()
		{
			Reset();
		}

		public void Start()
		{
			tickRoutine = ActionManager.Instance.StartCoroutine(Tick());
		}

		public void Stop()
		{
			// Calling Stop before Start, or twice, does nothing because the handle is null.
			if (tickRoutine != null) {
				ActionManager.Instance.StopCoroutine(tickRoutine);
				tickRoutine = null;
			}
		}

		public void Reset()
		{
			time.value = 0;
		}

		private IEnumerator Tick()
		{
			while (true) {

				// Adds the frame's scaled delta, so the count pauses while Time.timeScale is 0.
				time.value += Time.deltaTime;

				yield return null;
			}
		}
	}
}
