/*
 * Sits on the root of effect prefabs and keeps one instance per character and prefab tag, created
 * on first request and reused. SetEffectState must be called again within 0.2 seconds to keep the
 * effect emitting, because Update switches emission off once that time runs out.
 * EffectForceDisable instead hides the looping systems after an optional delay.
 */
using System.Collections.Generic;
using GameCore.Common.Game;
using GameCore.UI.Prefab;
using UnityEngine;

public class ParticleEffect: MonoBehaviour
{
    public static TwoKeyDictionary<CharController, string, ParticleEffect> dictOfEffects = new TwoKeyDictionary<CharController, string, ParticleEffect>();
    private float timeToFinish = 0;

    public List<ParticleSystem> listOfEffects = new List<ParticleSystem>();

    public static void SetEffectState(CharController chControl, string prefabTag, bool isActive, bool setAsCharChild = true)
    {
        if(chControl == null)
        {
            Debug.LogError("chControl == null");
            return;
        }

        if(!dictOfEffects.ContainsKey(chControl) || !dictOfEffects[chControl].ContainsKey(prefabTag))
        {
            GameObject go = null;

            // With setAsCharChild false, the effect sits beside the character under the same
            // parent, so it does not inherit the character's rotation or scale, and its position
            // is copied on every call.
            if(setAsCharChild)
                go = PrefabObject.InstantiatePrefab(prefabTag, chControl.transform);
            else
                go = PrefabObject.InstantiatePrefab(prefabTag, chControl.transform.parent);

            go.transform.localPosition = Vector3.zero;
            go.transform.localEulerAngles = Vector3.zero;
            go.transform.localScale = Vector3.one;

            if(!dictOfEffects.ContainsKey(chControl))
            {
                dictOfEffects.Add(chControl, new Dictionary<string, ParticleEffect>());
            }
            // The prefab root must carry a ParticleEffect component; that component, not the
            // GameObject, is what gets stored and looked up later.
            dictOfEffects[chControl].Add(prefabTag, go.transform.GetComponent<ParticleEffect>());
        }

        ReactiveUI.SetActiveSafe(dictOfEffects[chControl][prefabTag].gameObject, true);

        if(!setAsCharChild)
            dictOfEffects[chControl][prefabTag].transform.localPosition = chControl.transform.localPosition;

        foreach(var e in dictOfEffects[chControl][prefabTag].listOfEffects)
        {
            if(isActive)
            {
                ReactiveUI.SetActiveSafe(e.gameObject, true);
                // A system that is stopped or has emission off is restarted, while one already
                // emitting is not restarted.
                if(!e.isPlaying || !e.enableEmission)
                {
                    e.Play();
                }
            }

            e.enableEmission = isActive;
        }
        // Reset on every call, even when turning the effect off; if no further call arrives within
        // 0.2 seconds, Update stops emission.
        dictOfEffects[chControl][prefabTag].timeToFinish = 0.2f;
    }

    public static void EffectForceDisable(CharController chControl, string prefabTag, float timer = 0)
    {
        if(!dictOfEffects.ContainsKey(chControl) || !dictOfEffects[chControl].ContainsKey(prefabTag))
        {
            return;
        }

        // ForceDisable is reached by name through Invoke, so renaming the method breaks this
        // without a compile error; unregistered pairs are ignored.
        dictOfEffects[chControl][prefabTag].Invoke("ForceDisable", timer);
    }

    private void Update()
    {
        if(timeToFinish > 0)
        {
            timeToFinish -= Time.deltaTime;
            if(timeToFinish <= 0)
            {
                foreach(var e in listOfEffects)
                {
                    e.enableEmission = false;
                }
            }
        }
    }

    private void ForceDisable()
    {
        foreach(var e in listOfEffects)
        {
            // Only looping systems are deactivated; one-shot systems are left to finish on their
            // own.
            if(e.loop)
            {
                ReactiveUI.SetActiveSafe(e.gameObject, false);
            }
        }
    }
}
