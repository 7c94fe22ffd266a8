/*
 * Plays a smoke effect on demand. While the smoke plays, it fires a burst effect picked from the
 * list, with a thunder sound, at randomised intervals. The interval countdown runs only while the
 * smoke is playing.
 */
using System.Collections.Generic;
using GameCore.Common.AudioSystem;
using GameCore.Tools;
using UnityEngine;

namespace Particles
{
    public class GeneratorEffectsController: MonoBehaviour
    {
        private const float timerValue = 1.5f;
        private const float timerVariation = 0.5f; //percent value to random,  0.15 = +-15%

        public ParticleSystem smoke;
        public List<ParticleSystem> listOfEffects = new List<ParticleSystem>();
        private float timer = timerValue;

        public void Play()
        {
            if(!smoke.isPlaying)
            {
                smoke.Play();
            }
        }

        public void Stop()
        {
            // timer keeps its current value, so after the next Play the first burst comes when
            // that remainder runs out.
            smoke.Stop();
        }

        private void Update()
        {
            if(smoke.isPlaying)
            {
                timer -= Time.deltaTime;

                if(timer <= 0)
                {
                    // Random.value runs from 0 to 1, so the factor runs from 0.5 to 1.5 and the
                    // next burst comes after 0.75 to 2.25 seconds.
                    timer = timerValue * (1 + (Random.value * 2 - 1) * timerVariation);

                    var ps = listOfEffects.Random();
                    ps.Play();

                    // Iterating the transform also plays each direct child's particle system, so
                    // every direct child needs one.
                    foreach(Transform t in ps.transform)
                    {
                        t.GetComponent<ParticleSystem>().Play();
                    }

                    AudioManager.Play(AudioList.Thunder);
                    // Must follow Play so that lastUsedSource is the thunder source, which is then
                    // passed with this transform to AddSound3D.
                    AudioManager.AddSound3D(AudioManager.lastUsedSource, transform);
                }
            }
        }
    }
}
