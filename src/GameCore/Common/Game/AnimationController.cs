/*
 * Drives a character's Animator and voice sounds from the reactive streams and cells of its player
 * object. Start finds the CharController on the same object, registers this controller in a static
 * map keyed by the player object so GetHead can find its head transform, and collects every
 * subscription into one collector. OnDestroy disposes that collector and removes the map entry.
 * State, activity, speed and stun changes become Animator parameters, while attacks, hits and
 * special actions go through Play, which marks survivors busy until the base layer starts a
 * transition.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using GameCore.Data;
using GameCore.Server.Game;

namespace GameCore.Common.Game
{

    public class AnimationController : MonoBehaviour
    {
        public CharController character;
        public Animator animator;

        public GameObject avatar { get { return animator.gameObject; } }

        [NonSerializedAttribute]
        public Dictionary<string, GameObject> particles = new Dictionary<string, GameObject>();
        public GameObject ropeNode;

        public Transform head;
        public Transform footLeft;
        public Transform footRight;

        [NonSerializedAttribute]
        public GameObject bloodRound;
        /// <summary>
        /// Countdown in seconds before bloodRound is shown by Update; OnChangeSpeed zeroes it and
        /// hides bloodRound.
        /// </summary>
        float bloodRoundTimer;

        /// <summary>
        /// Shared by all instances; Dictionary.Add throws if a second controller registers the same
        /// player object before the first is destroyed.
        /// </summary>
        static Dictionary<IMapObject, AnimationController> animations = new Dictionary<IMapObject, AnimationController>();

        ConnectionCollector tails;

        void Start()
        {
            character = GetComponent<CharController>();
            // character must be fetched first, because its playerObject is the map key and the
            // source of every stream below.
            animations.Add(character.playerObject, this);

            tails = new ConnectionCollector();

            character.playerObject.attackStream.Listen(OnAttack).AddTo(tails);
            character.playerObject.damageStream.Listen(OnHit).AddTo(tails);
            character.playerObject.screamStream.Listen(OnScream).AddTo(tails);
            character.state.state.Bind(OnChangeState).AddTo(tails);
            character.state.activity.Bind(OnChangeActivity).AddTo(tails);
            character.playerObject.speedStream.Listen(OnChangeSpeed).AddTo(tails);
            character.playerObject.abilitySpeed.Bind(OnChangeAbilitySpeed).AddTo(tails);
            character.playerObject.specialActionStream.Listen(OnSpecialAction).AddTo(tails);
            character.playerObject.stunned.ListenUpdates(OnStunned).AddTo(tails);

            if (character.playerObject.state.role == Role.Survivor)
            {
                // Survivors alone get a StepController, attached to the animated avatar rather
                // than this object.
                var step = animator.gameObject.AddComponent<StepController>();
                step.Init(this);
            }
        }

        public static Transform GetHead(IMapObject character)
        {
            // Returns null for a player object whose controller has not started yet or has already
            // been destroyed.
            if (!animations.ContainsKey(character)) return null;
            return animations[character].head;
        }

        void OnDestroy()
        {
            // If Start never ran, tails is still null, so neither dispose nor map removal is
            // attempted.
            if (tails != null)
            {
                tails.Dispose();
                tails = null;
                animations.Remove(character.playerObject);
            }
        }

        void Update()
        {
            if (bloodRoundTimer > 0)
            {
                bloodRoundTimer -= Time.deltaTime;
                // Only the frame that crosses zero shows bloodRound: with 0.05 left and a 0.1 s
                // frame the timer drops to -0.05, and later frames skip it.
                if (bloodRoundTimer <= 0)
                {
                    if (bloodRound != null) bloodRound.SetActive(true);
                }
            }
        }

        void OnChangeState(PlayerState state)
        {
            // The enum's integer value is what the Animator's "state" parameter is compared
            // against.
            animator.SetInteger("state", (int)state);
            if (ropeNode != null)
            {
                // The rope is visible only while the state is Hanged.
                ReactiveUI.SetActiveSafe(ropeNode, state == PlayerState.Hanged);
            }
            switch (state)
            {

                case PlayerState.Stunned:
                    if (character.state.role == Role.Survivor) StartCoroutine(Fall());
                    break;
                case PlayerState.Dead:
                    StartCoroutine(Death());
                    break;
            }
        }

        void OnChangeActivity(PlayerActivity activity)
        {
            if (character.playerObject.state.role == Role.Survivor)
            {
                animator.SetInteger("activity", (int)activity);
            }
        }

        void OnChangeSpeed(float speed)
        {
            // While stunned or dead the speed parameter is pinned to 0 and the blood countdown is
            // left as it is; any other speed update cancels it and hides bloodRound.
            if (character.stunned || character.dead)
            {
                animator.SetFloat("speed", 0);
                return;
            }
            bloodRoundTimer = 0;
            if (bloodRound != null) bloodRound.SetActive(false);
            animator.SetFloat("speed", speed);
        }

        void OnChangeAbilitySpeed(float speed)
        {
            animator.SetFloat("abilitySpeed", speed);
        }


        void OnSpecialAction(string action)
        {
            Play(action);
        }

        void OnStunned(bool value)
        {
            animator.SetBool("stunned", value);
        }


        void OnAttack(IMapObject target)
        {
            // Only maniacs animate and sound an attack on a player; an attack on any other target
            // plays Slam for every role.
            if (target is PlayerObject)
            {
                if (character.state.role == Role.Maniac)
                {
                    Play("Attack0" + GameLogic.random.GetRandomFromRange(1, 3));
                    character.playerObject.soundStream.Send(AudioSystem.AudioList.Attack, 0);
                }
            }
            else
            {
                Play("Slam");
            }
        }

        void OnHit(string type)
        {
            Play("Hit");
            // Invoke looks the method up by name, so renaming PlaySoundScreamPain silently stops
            // this delayed scream.
            Invoke("PlaySoundScreamPain", 0.5f);
        }

        void OnScream(Scream scream)
        {
            // Failed screams make no sound; FEAR plays the fear scream and any other type the pain
            // scream.
            if (!scream.success) return;
            if (scream.type == Scream.FEAR)
            {
                PlaySoundScream();
            }
            else
            {
                PlaySoundScreamPain();
            }
        }

        IEnumerator Fall()
        {
            Play("Fall");
            yield break;
        }

        IEnumerator Death()
        {
            yield break;
        }

        /// <summary>
        /// Jumps straight to the named state; each call starts its own coroutine to clear the
        /// survivor's busy flag.
        /// </summary>
        void Play(string state)
        {
            if (character.playerObject.state.role == Role.Survivor) animator.SetBool("busy", true);
            animator.Play(state);
            StartCoroutine(WaitForAnimationEnd());
        }

        IEnumerator WaitForAnimationEnd()
        {
            // Polls once per frame until base layer 0 enters a transition; if the state never
            // transitions, busy stays true.
            while (!animator.IsInTransition(0))
            {
                yield return null;
            }
            if (character.playerObject.state.role == Role.Survivor) animator.SetBool("busy", false);
        }

        /// <summary>
        /// The voice line is picked by the character's isWoman flag.
        /// </summary>
        void PlaySoundScreamPain()
        {
            if (character.state.character.isWoman)
            {
                character.playerObject.soundStream.Send(AudioSystem.AudioList.ScreamPainWomen, 0);
            }
            else
            {
                character.playerObject.soundStream.Send(AudioSystem.AudioList.ScreamPainMen, 0);
            }
        }

        void PlaySoundScream()
        {
            if (character.state.character.isWoman)
            {
                character.playerObject.soundStream.Send(AudioSystem.AudioList.ScreamWoman, 0);
            }
            else
            {
                character.playerObject.soundStream.Send(AudioSystem.AudioList.Scream, 0);
            }
            // Uses lastUsedSource, so this has to follow the Send above directly to position that
            // scream at the character.
            AudioSystem.AudioManager.AddSound3D(AudioSystem.AudioManager.lastUsedSource, character.transform);
        }
    }
}
