/*
 * Plays one-shot effects, a looping background track and effects that follow a scene object, by
 * names read from two text manifests in Resources. Loading runs as a coroutine started in Awake;
 * until it sets isLoaded, a PlayBackground request is only remembered and started when loading
 * ends. Effects come from a pool of child AudioSources that grows when none is idle. Each frame
 * Update cross-fades the background toward the wanted clip, applies two ducking factors and
 * repositions every tracked 3D source. Manifest data and 3D lists are static; the pool and fade
 * state live on the instance found on "/StateMachine".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameCore.Common;
using GameCore.UI.Common.Gizmos;
using GameCore.UI.Map;
using GameCore.Tools;

namespace GameCore.Common.AudioSystem
{
    public class AudioManager : MonoBehaviour
    {
        public const string strResFolder = "BoundleAudio/";

        private static AudioManager instanceValue;
        public static AudioManager instance
        {
            get
            {
                if (instanceValue == null)
                {
                    // Cached after the first lookup; the leading slash restricts the search to a
                    // root-level object.
                    instanceValue = GameObject.Find("/StateMachine").GetComponent<AudioManager>();
                }
                return instanceValue;
            }
        }

        private AudioSource sound_background;
        public static AudioSource lastUsedSource;
        /// <summary>
        /// Pool of effect sources; GetFreeSource reuses idle ones and appends new ones here.
        /// </summary>
        List<AudioSource> sound_list = new List<AudioSource>();
        private float background_volume_current = 1.0f;
        private float background_volume_dumper = 1.0f;
        /// <summary>
        /// One manifest entry: volume is a percentage and delay whole seconds; background entries
        /// leave clip empty since their clips load on demand.
        /// </summary>
        private class AudioData
        {
            public AudioClip clip;
            public int variants;
            public int volume;
            public int delay;
        }

        private static Dictionary<String, AudioData> dataBG = new Dictionary<String, AudioData>();
        /// <summary>
        /// Effect variants by base name; a name is added only if at least one of its clips loaded.
        /// </summary>
        private static Dictionary<String, List<AudioData>> dataSND = new Dictionary<String, List<AudioData>>();
        private static Dictionary<AudioSource, Transform> dataSounds3D = new Dictionary<AudioSource,Transform>();
        private static bool isLoaded = false;
        private static float soundsVolumeSettings = 1;
        private static float backgroundVolumeSettings = 0;
        private float background_volume_undump_time = -1.0f;
        private float background_volume_dumper_seconds = -1.0f;

        private float bgActualLevel = 1.0f;
        /// <summary>
        /// Long ducking factor set through DumpBGMusic; it eases toward targetTotalBGAudioDumper.
        /// </summary>
        private float totalBGAudioDumper = 1.0f;
        private float targetTotalBGAudioDumper = 1.0f;
        /// <summary>
        /// The clip the background should end up on; UpdateBgMusic swaps to it after the old clip
        /// fades out.
        /// </summary>
        private AudioClip bgActualClip;
        /// <summary>
        /// Cross-fade level from 0 to 1, rising while the wanted clip plays and falling while a
        /// swap is pending.
        /// </summary>
        private float bgAudioDumper = 0.0f;
        /// <summary>
        /// Short ducking factor driven by timeOfDumpFx, kept between bgAudioDumperFX_min and 1.
        /// </summary>
        private float bgAudioDumperFX = 1.0f;
        private const float bgAudioDumperFX_min = 0.25f;
        private const float bgAudioDumperFX_speed = 2.0f;
        [NonSerialized]
        public float timeOfDumpFx;
        private static String startBgName = AudioList.BackgroundMain;
        private static String currentBgName = String.Empty;
        /// <summary>
        /// Manifest level (0 to 1) of the clip now playing; bgNextAmplutude holds the level of the
        /// clip waiting to be swapped in.
        /// </summary>
        private float bgCurrentAmplutude;
        private float bgNextAmplutude;
        /// <summary>
        /// Distance bands for UpdateSound3D: volume fades across 100 to 3000, while the pan and
        /// extra attenuation factor comes from 50 to 500.
        /// </summary>
        private const float minAudioDistance = 100.0f;
        private const float maxAudioDistance = 3000.0f;
        private const float minPitchDistance = 50.0f;
        private const float maxPitchDistance = 500.0f;
        private const float distanceFactor = 7.0f;

        /// <summary>
        /// Playback positions by clip name, so a track resumes where it stopped when it comes back.
        /// </summary>
        private Dictionary<String, Single> bgDictSoundPositions = new Dictionary<String, Single>();

        private void Awake()
        {
            // Keeps audio and the loading coroutine running without focus and stops the screen
            // from sleeping.
            Application.runInBackground = true;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            // Loading starts here, so the PlayBackground call below only records the name until
            // the manifests are read.
            Init();

            GameObject bg_object = new GameObject("background", new Type[] { typeof(AudioSource) });
            bg_object.transform.parent = gameObject.transform;
            sound_background = bg_object.GetComponent<AudioSource>();
            sound_background.loop = true;
            UpdateSoundsVolumeSetting();
            UpdateBgVolumeSetting();

            PlayBackground(AudioList.BackgroundMain);
        }

        void Update()
        {
            UpdateBgMusic();
            UpdateSounds3D();
        }

        private static AudioSource GetFreeSource()
        {
            // Returns the first idle pooled source after resetting loop, pan, volume and pitch,
            // which earlier 3D updates or callers may have changed.
            foreach (AudioSource source in instance.sound_list)
            {
                if (source.isPlaying == false)
                {
                    source.loop = false;
                    source.panStereo = 0.0f;
                    source.volume = 1;
                    source.pitch = 1;
                    return source;
                }
            }

            // With no idle source a child named sound#N is created, N being the pool size before
            // adding, so the first is sound#0.
            GameObject sound = new GameObject("sound#" + instance.sound_list.Count, new Type[] { typeof(AudioSource) });
            sound.transform.parent = instance.transform;
            AudioSource newSource = sound.GetComponent<AudioSource>();
                    newSource.loop = false;
            newSource.panStereo = 0.0f;
            newSource.volume = 1;
            newSource.pitch = 1;
            instance.sound_list.Add(newSource);
            return newSource;
        }

        public void Init()
        {
            try
            {
                StartCoroutine(LoadData());

                UpdateSoundsVolumeSetting();
                UpdateBgVolumeSetting();
            }
            catch (Exception ex)
            {
                Debug.LogError("FATAL ERROR: " + ex.Message);
            }
        }

        /// <summary>
        /// The background manifest is parsed in one go, but the effect manifest yields a frame per
        /// line because each line can load several clips.
        /// </summary>
        IEnumerator LoadData()
        {
            TextAsset list = Resources.Load<TextAsset>(strResFolder + "SoundManifestBackground");
            String[] sounds = list.text.Split('\n');

            foreach (String s in sounds)
            {
                ParseAudioLine(s, true);
            }

            list = Resources.Load<TextAsset>(strResFolder + "SoundManifest");
            sounds = list.text.Split('\n');

            foreach (String s in sounds)
            {
                ParseAudioLine(s, false);
                yield return null;
            }

            isLoaded = true;

            // Starts the track requested during loading, BackgroundMain unless PlayBackground
            // named another.
            if (startBgName != null)
            {
                PlayBackground(startBgName);
            }
        }

        /// <summary>
        /// Expects exactly four space-separated fields: name, variant count, volume percent and
        /// delay seconds; any other shape or a non-integer field logs and skips the line.
        /// </summary>
        private static void ParseAudioLine(String s, bool isBG)
        {
            if (String.IsNullOrEmpty(s)) return;
            string[] split = s.Split(' ');
            if (split.Length != 4)
            {
                Debug.LogError("WRONG NUMBER ARGUMENTS: " + s);
                return;
            }

            int variants = 0;
            int volume = 0;
            int delay = 0;
            string name = split[0];

            if (!Int32.TryParse(split[1], out variants))
            {
                Debug.Log("wrong variants parameter type");
                return;
            }
            if (!Int32.TryParse(split[2], out volume))
            {
                Debug.Log("wrong volume parameter type");
                return;
            }
            if (!Int32.TryParse(split[3], out delay))
            {
                Debug.Log("wrong delay parameter type");
                return;
            }

            if (isBG)
            {
                AudioData data = new AudioData();
                data.variants = variants;
                data.volume = volume;
                data.delay = delay;
                // Names must be unique within each manifest, since Dictionary.Add throws on a
                // repeated key.
                dataBG.Add(name, data);
            }
            else
            {
                List<AudioData> soundVarienList = new List<AudioData>();
                for (int n = 0; n < variants; n++)
                {
                    AudioClip clip = null;
                    // Several variants load name1 to nameN, a single one the bare name; e.g. "hit
                    // 3 80 0" loads hit1, hit2 and hit3.
                    String clipName = name + ((variants > 1) ? (n + 1).ToString() : String.Empty);

                    clip = Resources.Load<AudioClip>(strResFolder + clipName);

                    if (clip == null) continue;

                    AudioData data = new AudioData();
                    data.clip = clip;
                    // Renamed to the base name so UpdateSound3D can find the manifest entry from
                    // source.clip.name.
                    data.clip.name = name;
                    data.variants = variants;
                    data.volume = volume;
                    data.delay = delay;
                    soundVarienList.Add(data);
                }
                if (soundVarienList.Count > 0)
                {
                    dataSND.Add(name, soundVarienList);
                }
            }
        }

        public static void Play(String name)
        {
            Play(name, -1.0f);
        }
            
        public static void Play(String name, float V_delay)
        {
            try
            {
                if (dataSND.ContainsKey(name))
                {
                    AudioSource source = GetFreeSource();
                    // The int overload of Range excludes its upper bound, so every variant index
                    // can come up.
                    AudioData data = dataSND[name][UnityEngine.Random.Range(0, dataSND[name].Count)];
                    source.clip = data.clip;
                    // Manifest percent times the user setting, e.g. 80 and 0.75 give 0.6.
                    source.volume = (float)data.volume / 100.0f * soundsVolumeSettings;
                    // -1, the value the one-argument overload passes, selects the manifest delay.
                    if (V_delay == -1.0f)
                    {
                        source.PlayDelayed((float)data.delay);
                    }
                    else
                    {
                        source.PlayDelayed(V_delay);
                    }
                    lastUsedSource = source;
                }
                else
                {
                    Debug.Log("Звук не найден: " + name);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("System.Exception ex = " + ex.Message);
            }
        }

        //=============================================================================
        //
        //  Sounds
        //
        //=============================================================================

        public static float SoundsVolume
        {
            set
            {
                PlayerPrefs.SetFloat("AudioManager_EffectsVolume", value);
                soundsVolumeSettings = value;
            }
            get { return soundsVolumeSettings; }
        }

        public static void SoundsOnOff(bool on)
        {
            // Stores the on/off flag, then reloads the effects volume from its own key, defaulting
            // to 0.75.
            PlayerPrefs.SetInt("SaveManager.Keys.SoundOnOffValue", (!on) ? 0 : 1);
            UpdateSoundsVolumeSetting();
        }

        public static void UpdateSoundsVolumeSetting()
        {
            soundsVolumeSettings = PlayerPrefs.GetFloat("AudioManager_EffectsVolume", 0.75f);
        }

        public static void DumpAllSounds()
        {
            foreach (AudioSource source in instance.sound_list)
            {
                source.Stop();
            }

            instance.sound_background.Stop();
        }

        /// <summary>
        /// Fades a source linearly to silence over time seconds and stops it, ending early if the
        /// source stops by itself.
        /// </summary>
        private IEnumerator DumpSoundProcess(AudioSource source, float time)
        {
            float timer = 0;
            float volume = source.volume;
            while (timer < time && source.isPlaying)
            {
                source.volume = Mathf.Lerp(volume, 0, timer / time);

                timer += Time.deltaTime;

                yield return null;
            }
            source.Stop();

            yield break;
        }


        //=============================================================================
        //
        //   Background Music
        //
        //=============================================================================

        public static float BackgroundVolume
        {
            set
            {
                backgroundVolumeSettings = value;

                PlayerPrefs.SetFloat("AudioManager_BackgroundVolume", backgroundVolumeSettings);
            }
            get { return backgroundVolumeSettings; }
        }

        public static void PlayBackground(String nameKey)
        {
            // Before loading ends only the latest requested name is kept.
            if (!isLoaded)
            {
                startBgName = nameKey;
                return;

            }
            // Asking again for the current track only restarts a stopped source; it never reloads
            // or picks another variant.
            if (string.Compare(currentBgName, nameKey) == 0)
            {
                if (instance.sound_background != null && !instance.sound_background.isPlaying)
                {
                    instance.sound_background.Play();
                }
                return;
            }
            currentBgName = nameKey;
            try
            {
                if (instance.sound_background == null)
                    return;

                if (dataBG.ContainsKey(nameKey))
                {
                    if (dataBG[nameKey].variants < 2)
                    {
                        instance.SetBgMusic(Resources.Load<AudioClip>(strResFolder + nameKey), dataBG[nameKey].volume);
                    }
                    else
                    {
                        // Multi-variant tracks load nameKey followed by an index from
                        // NGUITools.RandomRange.
                        instance.SetBgMusic(Resources.Load<AudioClip>(strResFolder + nameKey + NGUITools.RandomRange(0, dataBG[nameKey].variants - 1)), dataBG[nameKey].volume);
                    }
                }
                else
                {
                    // Names missing from the manifest still load by bare name, at full level 100.
                    instance.SetBgMusic(Resources.Load<AudioClip>(strResFolder + nameKey), 100);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("System.Exception ex = " + ex.Message);
            }
        }

        public static void BackGroundOnOff(bool on)
        {
            PlayerPrefs.SetInt("SaveManager.Keys.MusicOnOffValue", (!on) ? 0 : 1);
            UpdateBgVolumeSetting();
        }

        public static void UpdateBgVolumeSetting()
        {
            BackgroundVolume = PlayerPrefs.GetFloat("AudioManager_BackgroundVolume", 0.75f);
        }

        private void SetBgMusic(AudioClip newClip, float amplitude)
        {
            // Only records the wanted clip and its level, e.g. 80 becomes 0.8; UpdateBgMusic does
            // the change. A clip with the same name as the current target is ignored.
            if (bgActualClip == null || bgActualClip.name != newClip.name)
            {
                bgActualClip = newClip;
                bgNextAmplutude = amplitude * 0.01f;
            }
        }

        public static void SetTimeOfDumpFx(float val)
        {
            if (instance.timeOfDumpFx < val)
            {
                instance.timeOfDumpFx = val;
            }
        }

        public static void DumpBGMusic(float val)
        {
            if (instance == null)
                return;
            // UpdateBgMusic eases toward this target rather than jumping to it.
            instance.targetTotalBGAudioDumper = val;
        }

        private void UpdateBgMusic()
        {
            // With the wanted clip in place the fade rises by smoothDeltaTime, reaching 1 in about
            // a second.
            if (sound_background.clip == bgActualClip)
            {
                bgAudioDumper += Time.smoothDeltaTime;
                if (bgAudioDumper > 1.0f)
                {
                    bgAudioDumper = 1.0f;
                }
            }
            else
            {
                // Otherwise the old clip fades out first and the swap waits until the fade hits 0;
                // with no wanted clip the background stays silent.
                bgAudioDumper -= Time.smoothDeltaTime;
                if (bgAudioDumper < 0.0f)
                {
                    bgAudioDumper = 0.0f;
                    if (bgActualClip != null)
                    {
                        if (sound_background.clip != null)
                        {
                            if (bgDictSoundPositions.ContainsKey(sound_background.clip.name))
                            {
                                bgDictSoundPositions[sound_background.clip.name] = sound_background.time;
                            }
                            else
                            {
                                bgDictSoundPositions.Add(sound_background.clip.name, sound_background.time);
                            }
                        }

                        sound_background.clip = bgActualClip;
                        // The new clip's level takes effect only from the swap, so the fading clip
                        // keeps its own level.
                        bgCurrentAmplutude = bgNextAmplutude;
                        if (sound_background.clip != null)
                        {
                            if (bgDictSoundPositions.ContainsKey(sound_background.clip.name))
                            {
                                sound_background.time = bgDictSoundPositions[sound_background.clip.name];
                            }
                        }
                        // A saved position near the end restarts from 0, e.g. anything past 108 s
                        // on a 120 s track.
                        if (sound_background.time > 0.9f * sound_background.clip.length)
                        {
                            sound_background.time = 0.0f;
                        }
                        sound_background.Play();
                    }
                }
            }
            
            // The short duck runs only while no DumpBGMusic duck is in force; otherwise it is
            // discarded.
            if(targetTotalBGAudioDumper >= 1.0f)
            {
                if (timeOfDumpFx > 0)
                {
                    timeOfDumpFx -= Time.deltaTime;
                    
                    // (1 - fx) / speed is the time needed to climb back to 1; once the remaining
                    // duck time drops below it the timer is cleared so recovery finishes on time.
                    // At the 0.25 floor that is 0.375 s.
                    if (timeOfDumpFx < (1.0f - bgAudioDumperFX) / bgAudioDumperFX_speed)
                    {
                        timeOfDumpFx = 0f;
                    }
                    else if (bgAudioDumperFX > bgAudioDumperFX_min)
                    {
                        // Falls at 2 per second, so going from 1 to the 0.25 floor takes 0.375 s.
                        bgAudioDumperFX -= bgAudioDumperFX_speed * Time.deltaTime;
                        if (bgAudioDumperFX < bgAudioDumperFX_min)
                        {
                            bgAudioDumperFX = bgAudioDumperFX_min;
                        }
                    }
                }
                else
                {
                    timeOfDumpFx = 0;
                    bgAudioDumperFX += bgAudioDumperFX_speed * Time.deltaTime;
                    if (bgAudioDumperFX > 1.0f)
                    {
                        bgAudioDumperFX = 1.0f;
                    }
                }
            }
            else
            {
                timeOfDumpFx = 0f;
                bgAudioDumperFX = 1.0f;
            }
            if (totalBGAudioDumper > targetTotalBGAudioDumper)
            {
                // Moves 3 per second toward the target, e.g. from 1 to 0.4 in 0.2 s, clamped so it
                // never overshoots.
                totalBGAudioDumper -= Time.deltaTime * 3f;
                if (totalBGAudioDumper < targetTotalBGAudioDumper)
                {
                    totalBGAudioDumper = targetTotalBGAudioDumper;
                }
            }
            else if (totalBGAudioDumper < targetTotalBGAudioDumper)
            {
                totalBGAudioDumper += Time.deltaTime * 3f;
                if (totalBGAudioDumper > targetTotalBGAudioDumper)
                {
                    totalBGAudioDumper = targetTotalBGAudioDumper;
                }
            }

            if (sound_background.clip != null && dataBG.ContainsKey(sound_background.clip.name))
            {
                bgActualLevel = dataBG[sound_background.clip.name].volume * 0.01f;
            }
            // User volume is squared for a gentler low end, e.g. 0.75 gives 0.5625 before the fade
            // factors and the track's manifest level.
            sound_background.volume = bgAudioDumper * backgroundVolumeSettings * backgroundVolumeSettings * bgAudioDumperFX * totalBGAudioDumper * bgCurrentAmplutude;
        }

        //=============================================================================
        //
        //   3D sound
        //
        //=============================================================================
        
        private static List<AudioSource> listOfSources3D = new List<AudioSource>();
        private static Dictionary<AudioSource, Transform> dictOfSources3D = new Dictionary<AudioSource, Transform>();
        private static Camera cameraOfTargets = null;
        private static Camera cameraOfUI = null ;
        
        public static void UpdateSound3D(AudioSource source, Transform target)
        {
            // A finished source, or one whose target is gone or inactive, is dropped from tracking
            // and stopped if it was tracked.
            if (source.isPlaying == false || target == null || !target.gameObject.activeInHierarchy)
            {
                RemoveSound3D(source);
                return;
            }

            // Both cameras are looked up once and cached in static fields for every later source.
            if(cameraOfTargets == null)
            {
                cameraOfTargets = NGUITools.FindCameraForLayer(target.gameObject.layer);
            }
            if(cameraOfUI == null)
            {
                cameraOfUI = GameObject.Find("/UI Root/Camera").GetComponent<Camera>();
            }

            // delta is the target's offset from the map's audio pointer as returned by
            // UIFollowTarget.GetActualPosition; its length drives volume and pan.
            Vector3 delta = UIFollowTarget.GetActualPosition(cameraOfTargets, cameraOfUI, target, UIMap.inst.trAudioPointer);
            float dist = delta.magnitude;

            float pitch = MathUtils.FloatLerp(dist, minPitchDistance, maxPitchDistance);
            // Attenuates by up to bgAudioDumperFX_min, scaled by the pitch factor.
            float additionalVolume = 1.0f - bgAudioDumperFX_min * pitch;

            if (dataSND.ContainsKey(source.clip.name))
            {
                // The first variant's manifest level applies to every variant of that name.
                additionalVolume *= (float)dataSND[source.clip.name][0].volume / 100.0f;
            }
            // The seventh power makes the falloff steep: a lerp result of 0.5 leaves about 0.008.
            // The user setting is squared, as for music.
            source.volume = Mathf.Pow(MathUtils.FloatLerp(dist, minAudioDistance, maxAudioDistance, 1.0f, 0.0f), distanceFactor) * additionalVolume * soundsVolumeSettings * soundsVolumeSettings;

            // Horizontal over vertical offset, sign-flipped below the pointer, then scaled by the
            // pitch factor; e.g. x 30 and y -60 give 0.5. A zero y gives an infinite ratio that
            // the clamp turns into 1 or -1.
            float panning = delta.x / delta.y;
            if(delta.y < 0.0f)
            {
                panning *= -1.0f;
            }
            
            if (panning > 1.0f) panning = 1.0f;
            if (panning < -1.0f) panning = -1.0f;

            source.panStereo = panning * pitch;
        }

        public static void AddSound3D(AudioSource source, Transform target)
        {
            AddSound3D(source, target, true);
        }

        public static void AddSound3D(AudioSource source, Transform target, bool isFollow)
        {
            if (source.isPlaying == false || target == null || !target.gameObject.activeInHierarchy)
            {
                RemoveSound3D(source);
                return;
            }

            // A tracked source is retargeted; a new one is tracked only when isFollow is true,
            // otherwise it is positioned once here and then left alone.
            if (listOfSources3D.Contains(source))
            {
                dictOfSources3D[source] = target;
            }
            else if (isFollow)
            {
                listOfSources3D.Add(source);
                dictOfSources3D.Add(source, target);
            }

            UpdateSound3D(source, target);
        }

        public static void RemoveSound3D(AudioSource source)
        {
            // Only tracked sources are stopped; an untracked source passed here keeps playing.
            if (listOfSources3D.Contains(source))
            {
                source.loop = false;
                source.Stop();
                listOfSources3D.Remove(source);
                dictOfSources3D.Remove(source);
            }
        }

        private static void UpdateSounds3D()
        {
            // Runs backwards because UpdateSound3D can remove the current entry.
            for (int i = listOfSources3D.Count-1; i >= 0; i--)
            {
                UpdateSound3D(listOfSources3D[i], dictOfSources3D[listOfSources3D[i]]);
            }
        }
    }
}
