/*
 * Drives one character's scene object from its PlayerObject. Init must run first: it wires stream
 * listeners into tails, which OnDestroy disposes, and for our own player these listeners update
 * effect icons, the status bar, gold, hearts and pickup notices; it then caches the
 * CharacterController, avatar and renderers. Move and Magnet only set targets, and FixedUpdate
 * applies them through UpdatePosition, which moves the Unity CharacterController and writes
 * position, rotation, speed and the moved flag back into state. When moved becomes false,
 * DisableWalkability adds a penalty area to the A* graph around the character. CheckVisibility
 * fades materials toward the alpha chosen by visible, and UpdateSounds loops activity sounds and
 * plays a warning near a visible maniac.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Common.Game.Items;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Tools;
using GameCore.UI.Common.Gizmos;
using GameCore.UI.Map;
using GameCore.UI.Map.Abilities;
using Net;
using Pathfinding;
using UniRx;
using UnityEngine;
using Effect = GameCore.Common.Game.Effects.BaseEffect;
using Object = UnityEngine.Object;

namespace GameCore.Common.Game
{
	public class CharController : MonoBehaviour
	{
        /// <summary>
        /// Init sets this for the controller whose PlayerObject is ours. The pickup listener
        /// compares against it before changing stored gold or heart energy.
        /// </summary>
        public static CharController ourCharController;
		/// Current player
		public PlayerObject playerObject;

		/// Character's model
		public GameObject avatar;

		/// <summary>
		/// Lerp rates per second, multiplied by the step delta: magnetDamping 10 at a 0.02 s step
		/// closes 20% of the remaining gap per step.
		/// </summary>
		public float magnetDamping = 10;
		public float rotationDamping = 10;
		public float alphaDamping = 5;

		/// Specular, cause of stencil chars
		private MaterialRenderer[] _meshRenderers;

		/// Elevator or canteen
		private SpawnPoint _hang;

		/// Target speed
		private float _targetVelocity;

		/// Target rotation angle
		private float _targetRotation;

		/// Unity CharacterController
		private CharacterController _charController;
		/// <summary>
		/// Non-null while a 1000-penalty area is applied to the A* graph; blocked reports this, and
		/// EnableWalkability removes it.
		/// </summary>
		private GraphUpdateObject _graphUpdate;
		/// <summary>
		/// Countdown reset to 0.1 s on every moving step, so the reported speed stays non-zero
		/// through brief stalls.
		/// </summary>
		private float stillMoving;

		/// Visible or not
		public Cell<bool> visible = new Cell<bool>();
		/// <summary>
		/// _targetAlpha is only ever 1 or 0, set from visible; _alpha starts at 0, so
		/// CheckVisibility fades a visible character in.
		/// </summary>
		private float _targetAlpha = 1;
		private float _alpha;

		/// <summary>
		/// Point.Empty means no magnet target; any non-zero Move clears it.
		/// </summary>
		private Point _magnetPoint = Point.Empty;

		public ConnectionCollector tails = new ConnectionCollector();

		public PlayerData state { get { return playerObject.state; } }
		public CharactersStorage.CharacterData data { get { return playerObject.data; } }

		public List<Cell<BaseItem>> slots { get { return playerObject.slots; } }

		public List<BaseAbility> abilities { get { return playerObject.abilities; } }

		/// <summary>
		/// The multiplier is clamped to [0, 1.5] and a stun forces it to 0. Example: data.speed 4
		/// with a multiplier of 2 gives 4 × 1.5 = 6.
		/// </summary>
		public float speed { get {
			float multiplier = Mathf.Clamp(playerObject.speedMultiplier, 0, 1.5f);
			if(playerObject.HasEffect<StunEffect>()) multiplier = 0;
            return data.speed * multiplier;
        }}

		public bool blocked { get { return _graphUpdate != null; } }

		public bool stunned { get { return playerObject.stunned.value; } }
		public bool dead { get { return state.state.value == PlayerState.Dead; } }

        /// <summary>
        /// Subscriptions added to tails stop when this object is destroyed; _charController and
        /// avatar are set here, and UpdatePosition relies on them.
        /// </summary>
        public void Init(PlayerObject playerObject)
        {
			this.playerObject = playerObject;

			if(playerObject.isOurPlayerObject) ourCharController = this;
			
            // Recovery time from any ability goes through Recover, which keeps the larger of the
            // current and the new value.
            playerObject.abilities.ToList().ForEach(ability => {
				ability.recoverStream.Listen(Recover).AddTo(tails);
			});

			// When hanging ends, the spawn point reserved by Hang is released so it is no longer
			// ignored.
			playerObject.state.isHanged.ListenUpdates(val => {
				if(!val && _hang != null) {
					_hang.ignore = false;
					_hang = null;
				}
			}).AddTo(tails);

			// Attaches the source just played to this transform, so the sound follows the
			// character.
			playerObject.soundStream.Listen((soundName, dealy) => {
				AudioManager.Play(soundName, dealy);
				AudioManager.AddSound3D (AudioManager.lastUsedSource, this.transform);
			}).AddTo(tails);

			// The effect follows the progress flag; on false it is also force-disabled with no
			// delay.
			playerObject.teleportProgressStream.Listen(progressValue => {
				ParticleEffect.SetEffectState(this, "DarkCloudPlayerTeleportation", progressValue, true);

				if(!progressValue)
				{
					ParticleEffect.EffectForceDisable(this, "DarkCloudPlayerTeleportation", 0f);
				}
			}).AddTo(tails);


            if (playerObject.isOurPlayerObject)
            {
                // Any change to the effects refreshes three icons and the high-energy visual.
                playerObject.effects.updateStream.Listen(val =>
                {
                    CheckEffect<EnergyDrinkEffect>(UIMapEffectsIcons.EffectType.EnergyDrink);
                    CheckEffect<PoisonKnifeEffect>(UIMapEffectsIcons.EffectType.Poison);
                    CheckEffect<StunEffect>(UIMapEffectsIcons.EffectType.Stun);
                    HighEnergyEffect.SetEffectState(this, playerObject.effects.OfType<EnergyDrinkEffect>().Any());
                }).AddTo(tails);

                playerObject.recoverProgress.Listen(progressValue => {
                    PlayerStatusbarManager.inst.UpdateCurrentPlayerStatusBarRecover(progressValue);
                }).AddTo(tails);       

                // Hearts take precedence: a drop carrying both hearts and gold counts only the
                // heart. Gold is saved to storage at once.
                playerObject.notBaseItemStream.Listen((gold, heart) => {
                    if (heart > 0)
                    {
                        if (ourCharController == this)
                        {
                            StoragePlayerData.inst.heartEnergy++;
                        }
                        UIMapTopLine.inst.SetInfo($"[A5A5A5FF]Найдена [-] жизнь[A5A5A5FF]", 3);                       
                    }
                    else if (gold > 0)
                    {
                        if (ourCharController == this)
                        {
                            StoragePlayerData.inst.gold += gold;
                            CharactersStorage.Save();
                        }
                        UIMapTopLine.inst.SetInfo($"[A5A5A5FF]Найдено [-]" + gold + " золота[A5A5A5FF]", 3);
                    }
                }).AddTo(tails);


					playerObject.speedUpStream.Listen((target, value) =>
					{
						UIAbilityButton.PlayNumericAnimation(target, value);
					}).AddTo(tails);

					// The XP animation plays only when the flag matches our role: survival XP for
					// survivors, other XP for maniacs.
					playerObject.expStream.Listen((value, isSurvival) =>
					{
						if (isSurvival)
						{
							if(playerObject.state.role == Role.Survivor)
							{
								UIMapNumericAnimationExp.inst.Init(value);
							}
						}
						else if(playerObject.state.role == Role.Maniac)
						{
							UIMapNumericAnimationExp.inst.Init(value);
						}
					}).AddTo(tails);

	                

					// Each slot update that holds an item shows a pickup notice and sends
					// statistic request 8.
					foreach(var item in slots)
					{
						item.ListenUpdates(rec =>
						{
							if(rec != null && rec.item != null)
							{
								UIMapTopLine.inst.SetInfo($"[A5A5A5FF]Найден предмет \"[-]" + rec.item.title + "[A5A5A5FF]\"", 3);
								StatisticRequest.Send(8);
							}
						});
					}

				

			}

			_charController = GetComponent<CharacterController>();
			avatar = GetComponent<AnimationController>().avatar;
			SetPosition(state.position.value);

			// A survivor's CharacterController ignores collision with every object tagged Exit.
			if(playerObject.state.role == Role.Survivor)
            {
                GameObject[] exits = GameObject.FindGameObjectsWithTag("Exit");
                foreach (GameObject exit in exits)
                {
                    Physics.IgnoreCollision(this._charController, exit.GetComponent<Collider>());
                }
            }

            playerObject.moved.Bind(val => {
				if(!val) DisableWalkability();
			}).AddTo(tails);

			// Keeps each renderer's original shared material, so fades interpolate from the
			// original rather than from an already-faded material.
			_meshRenderers = GetComponentsInChildren<Renderer>().Select(val => {
				var renderer = new MaterialRenderer();
				renderer.renderer = val;
				renderer.material = val.sharedMaterial;
				return renderer;
			}).ToArray();

			visible.Bind (val => {
				_targetAlpha = val ? 1 : 0;
			}).AddTo (tails);
		}

		/// <summary>
		/// Shows the icon with the duration of the first matching effect, or -1 when none is
		/// active.
		/// </summary>
		private void CheckEffect<T>(UIMapEffectsIcons.EffectType effectType)
		{
			var effect = playerObject.effects.OfType<T>().FirstOrDefault();
			if(effect != null)
			{
				UIMapEffectsIcons.inst.Show(effectType, (effect as BaseEffect).duration);
			}
			else
			{
				UIMapEffectsIcons.inst.Show(effectType, -1);
			}
		}

		void OnDestroy()
		{
			if(tails != null) { tails.Dispose(); tails = null; }
		}

		public void SetPosition(Point position)
		{
			transform.position = position.Convert2DToTopDown();
		}

		/// <summary>
		/// Only sets targets. A zero-length move sets velocity to 0 but keeps the last heading and
		/// any magnet point; a non-zero move cancels the magnet and sets the heading.
		/// </summary>
		public void Move(Point move)
		{
			_targetVelocity = move.Length() <= 0 ? 0 : speed;
			
			if(move.Length() > 0)
			{
				_magnetPoint = Point.Empty;
			}
			
			if(move.Length() > 0) _targetRotation = move.Direction();
		}

        public void Magnet(Point point)
        {
            _magnetPoint = point;
        }

		/// <summary>
		/// The point stays ignored until the isHanged listener sees hanging end.
		/// </summary>
		public void Hang(SpawnPoint spawnPoint)
		{
			SetPosition(spawnPoint.position);
			_hang = spawnPoint;
			_hang.ignore = true;
		}

        public void SetDeathProgress(float value)
        {
            playerObject.deathStream.Send(value);
        }

		public void SetState(PlayerState st)
		{
			state.state.value = st;
		}

		public void SetActivity(PlayerActivity activity)
		{
			state.activity.value = activity;
		}

		/// <summary>
		/// Plays the drop sound either way. Gold or hearts go through notBaseItemStream; otherwise
		/// the item goes to ItemProcessor.
		/// </summary>
		public void CollectDrop(DropObject item)
		{
			playerObject.soundStream.Send (AudioList.ItemDrop, 0);

			if(item.goldCount > 0 || item.heartCount > 0)
				playerObject.notBaseItemStream.Send(item.goldCount, item.heartCount);
			else
				ItemProcessor.AddItem(playerObject, item.item);
		}

		/// <summary>
		/// Never shortens recovery: time 1 with 2.5 left keeps 2.5. UpdatePosition counts it down
		/// and blocks movement while it is positive.
		/// </summary>
		public void Recover(float time)
		{
			state.recovery.value = Math.Max(time, state.recovery.value);
		}

		/// <summary>
		/// Reapplies the same bounds with a zero penalty before forgetting the area.
		/// </summary>
		public void EnableWalkability()
		{
			if(!blocked) return;

			_graphUpdate.addPenalty = 0;
			AstarPath.active.UpdateGraphs(_graphUpdate);
			_graphUpdate = null;
		}

        /// <summary>
        /// Removes any earlier area first, so at most one exists. Expand(0.2) grows the bounds'
        /// total size by 0.2, which is 0.1 per side.
        /// </summary>
        public void DisableWalkability()
        {
			EnableWalkability();

			Bounds rect = _charController.bounds;
			rect.Expand(0.2f);
			_graphUpdate = new GraphUpdateObject(rect);
			_graphUpdate.addPenalty = 1000;
			AstarPath.active.UpdateGraphs(_graphUpdate);
        }

		/// <summary>
		/// Called inside FixedUpdate, Time.deltaTime returns the fixed step. Without an avatar,
		/// looping sounds stop and movement is skipped.
		/// </summary>
		void FixedUpdate()
		{
			UpdateSounds(avatar == null);
			if(avatar == null) return;
	
			UpdatePosition(Time.deltaTime);
		}

		private void UpdatePosition(float delta)
		{
			// Both countdowns run every step and may go below zero.
			state.recovery.value -= delta;
			stillMoving -= delta;

			// Player-controlled characters turn smoothly; AI characters snap to the target angle.
			float rotation = !playerObject.state.ai ? Mathf.LerpAngle(state.rotation.value, _targetRotation, rotationDamping * delta) : _targetRotation;
            Point move = Point.FromAngle(rotation) * _targetVelocity;
			move = move.SetLength(speed);

			Vector3 prevPos = transform.position;
			
			// Moves only once recovery has run out. The step offset upward and gravity are added,
			// and the whole move is scaled by delta.
			if(state.recovery.value <= 0) {
				Vector3 charMove = (GeomUtils.Convert2DToTopDown(move, 0) + Vector3.up * _charController.stepOffset + Physics.gravity) * delta;
				_charController.Move (charMove);
			}
			
			// A displacement over 0.01 units counts as moving, and facing then follows the
			// heading. Otherwise any in-progress ability with a target turns the character toward
			// it, and the last such ability wins.
			bool moved = (transform.position - prevPos).magnitude > 0.01;

			if(moved) {
				rotation = move.Direction();
				stillMoving = 0.1f;
			}
			else
			{
				foreach (var ability in playerObject.abilities)
				{
					if (ability.inProcess && ability.target != null)
					{
						rotation = playerObject.Direction(ability.target);
					}
				}
			}
			

			// Reports 0 only when the character has stopped and the 0.1 s grace has expired.
			playerObject.speedStream.Send (!moved && stillMoving <= 0 ? 0 : speed);
			playerObject.moved.value = moved;

			// The magnet pulls the transform directly, after the controller move, toward the
			// ground point from the raycast, and clears itself within 0.15 units.
			if (!_magnetPoint.empty)
			{
				Vector3 p = GeomUtils.HeightRaycast(_magnetPoint, default(Point));
				transform.position = Vector3.Lerp(transform.position, p, magnetDamping * delta);
				
				var v = p - transform.position;
				if(v.magnitude < 0.15f) _magnetPoint = Point.Empty;
			}			

			state.position.value = transform.position.ConvertTopDownTo2D();
			state.rotation.value = rotation;

			Vector3 vec = transform.localEulerAngles;
            // The model's yaw is the state rotation plus 90 degrees.
            vec.y = state.rotation.value+90;
            transform.localEulerAngles = vec;
		}

		public static void SetLayerRecursively(GameObject go, int layerNumber)
		{
			// The true argument includes inactive children.
			foreach (Transform trans in go.GetComponentsInChildren<Transform>(true)) {
				trans.gameObject.layer = layerNumber;
			}
		}

		/// <summary>
		/// Endless coroutine that the caller must start. Renderer.material gives each renderer its
		/// own instance, blended from the original toward the level's empty material by 1 - _alpha.
		/// Updates stop once _alpha is within 0.01 of the target.
		/// </summary>
		public IEnumerator CheckVisibility()
		{
			// Transparency
			while (true) {
				if(Mathf.Abs(_targetAlpha - _alpha) > 0.01f)
				{
					_alpha = Mathf.Lerp(_alpha, _targetAlpha, alphaDamping * Time.deltaTime);
					foreach(var renderer in _meshRenderers)
					{
						renderer.renderer.material.Lerp(renderer.material, Level.instance.emptyMaterial, 1 - _alpha);
					}
				}
				yield return null;
			}
		}

		/// <summary>
		/// The looping activity source currently owned; null when there is none.
		/// </summary>
		private AudioSource audioSource;

		/// <summary>
		/// An activity of None cancels like a missing avatar. Heal/Free, Repair and Open each loop
		/// a sound at a lowered pitch, started only if no loop is playing, so switching between
		/// these activities keeps the current loop.
		/// </summary>
		private void UpdateSounds(bool isCancelAll)
		{
			if(!isCancelAll && state.activity.value == PlayerActivity.None)
			{
				isCancelAll = true;
			}

			if(isCancelAll && audioSource != null)
			{
				audioSource.loop = false;
				audioSource.Stop();
				audioSource = null;
			}
			else if(!isCancelAll)
			{
				if(state.activity.value == PlayerActivity.Heal || state.activity.value == PlayerActivity.Free
				   || state.activity.value == PlayerActivity.Repair || state.activity.value == PlayerActivity.Open)
				{
					if(audioSource == null || !audioSource.isPlaying || !audioSource.loop)
					{
						float pitch = 1;

						switch(state.activity.value)
						{
							case PlayerActivity.Free:
							case PlayerActivity.Heal:
								AudioManager.Play (AudioList.PlayerRevive);
								pitch = 0.6f;
								break;
							case PlayerActivity.Repair:
								AudioManager.Play (AudioList.PlayerRepair);
								pitch = 0.5f;
								break;
							case PlayerActivity.Open:
								AudioManager.Play (AudioList.OpenChest);
								pitch = 0.4f;
								break;

						}

						audioSource = AudioManager.lastUsedSource;
						AudioManager.AddSound3D (AudioManager.lastUsedSource, this.transform);
						audioSource.loop = true;
						audioSource.pitch = pitch;
					}
				}
			}

			// Only for the level's own survivor. While a visible maniac is on screen and within 6
			// units, the timer is reset to 6 every step, so the laugh repeats only after the
			// maniac has been out of that condition for 6 s. With no maniac at all, the timer is
			// set to 1.
			if(Level.instance.characterController == this && state.role == Role.Survivor) {
				lastManiakEvent -= Time.fixedDeltaTime;

				var maniak = Level.instance.GetNearestTarget(state.position.value, Role.Maniac);
				float dist = maniak == null ? 0 : maniak.state.position.value.Distance(state.position.value);

				if(maniak != null && maniak.visible.value && dist < distanceWarningSound)
				{
					if(maniak.CheckCharacterOnScreen())
					{
						if(lastManiakEvent <= 0)
						{
							StatisticRequest.Send(12);
							AudioManager.Play (AudioList.EvilLaugh);
						}
						lastManiakEvent = timeBetweenWarningSound;
					}
				}
				else
				{
					if(maniak == null)
					{
						lastManiakEvent = 1;
					}
				}
			}
		}

		private float lastManiakEvent;
		private const float distanceWarningSound = 6;
		private const float timeBetweenWarningSound = 6;

		public bool CheckCharacterOnScreen()
		{
			return CheckCharacterOnScreen (this);
		}

		/// <summary>
		/// On screen means x more than 100 from each side, y above 0 and y below the height minus
		/// 200, in UIFollowTarget's coordinates.
		/// </summary>
		public static bool CheckCharacterOnScreen(CharController character)
		{
			var position = UIFollowTarget.GetActualPosition (character.transform);

			var nativeScreenHeight = Galvaro.Tools.GalvaroComonTool.screenHeight;

			var nativeScreenWidth = Galvaro.Tools.GalvaroComonTool.screenWidth;

			if (position.x > 100 && position.x < (nativeScreenWidth - 100) && position.y > 0 && position.y < (nativeScreenHeight - 200)) 
			{
				return true;
			}
			return false;
		}

    }
}
