/*
 * Keeps one high-energy particle effect per character, created on first use as a child of that
 * character and reused afterwards. Only emission is switched, so turning the effect off stops new
 * particles while existing ones finish.
 */
using System.Collections.Generic;
using GameCore.Common.Game;
using GameCore.UI.Prefab;
using UnityEngine;

public class HighEnergyEffect: MonoBehaviour
{
    public static void SetEffectState(CharController chControl, bool isActive)
    {
        if(chControl == null)
        {
            Debug.LogError("chControl == null");
            return;
        }

        if(!dictOfEffects.ContainsKey(chControl))
        {
            GameObject go = PrefabObject.InstantiatePrefab("HighEnergyEffect", chControl.transform);
            go.transform.localPosition = Vector3.zero;
            go.transform.localEulerAngles = Vector3.zero;
            go.transform.localScale = Vector3.one;
            // Only the particle system on the prefab's first child is stored; its parent, the
            // spawned root, is what gets reactivated on each call.
            dictOfEffects.Add(chControl, go.transform.GetChild(0).GetComponent<ParticleSystem>());
        }

        ReactiveUI.SetActiveSafe(dictOfEffects[chControl].transform.parent, true);
        dictOfEffects[chControl].enableEmission = isActive;
    }

    public static Dictionary<CharController, ParticleSystem> dictOfEffects = new Dictionary<CharController, ParticleSystem>();
}
