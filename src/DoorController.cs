/*
 * Drives a breakable map door: it opens and closes by player proximity, plays the open/close tween
 * and sounds, and reacts to hits from the Door data object. Assigning door copies anchor positions
 * and the hit count into the data and subscribes to its hit stream. Start must run first, because
 * that listener uses the rigidbody and collider that Start creates or finds. FixedUpdate polls
 * distances each physics step and flips Door.opened. The tween's finish callback restores
 * collision once a close completes. Every door registers itself in a static map keyed by its child
 * SpawnPoint.
 */
using GameCore.Data.MapObjects;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GameCore.Data;
using GameCore.Tools;
using GameCore.Tools.Physic;
using GameCore.Server.Game;
using System;
using GameCore.Data.Settings.Abilities;
using GameCore.Common.Game.Abilities;

public class DoorController : MonoBehaviour
{
    /// <summary>
    /// Opening radius, in the same 2D distance units that FixedUpdate measures to the nearest
    /// candidate.
    /// </summary>
    public const float openDist = 2f;
    #region Data

    private Door _door;

    public Door door
    {
        set
        {
            _door = value;
            _door.anchors = GetComponentsInChildren<AnchorPoint>().Select(val=>val.position).ToList();
            // Copies this component's hits value (3 by default, or the value set on the component)
            // into the data object when the door is assigned.
            _door.hits = hits;
            _door.hitStream.Listen(val =>
            {
                // Every hit unfreezes the body so the door can react physically; each branch below
                // freezes it again after a delay.
                rigidBody.isKinematic = false;
                if (_door.hp.value <= 0)
                {
                    // The knockback runs from the hitter toward the door, is scaled to length 8,
                    // and is applied as a top-down 3D impulse at the collider's centre.
                    var pos = _door.GetPosition() - val.GetPosition();
                    pos.SetLength(8f);
                    rigidBody.AddForceAtPosition(GeomUtils.Convert2DToTopDown(pos), collider.bounds.center, ForceMode.Impulse);
                    // The collider is switched off and moved to the Decors layer, then switched on
                    // again after 0.2 s; DisablePhysics freezes the wreck and drops collision at
                    // 1.5 s.
                    collider.enabled = false;
                    collider.gameObject.layer = LayerMask.NameToLayer("Decors");
                    Invoke("EnableCollider", .2f);
                    Invoke("DisablePhysics", 1.5f);
                }
                else
                {
                    collider.enabled = true;
                    Invoke("EnableKinematic", .2f);
                    // A door that survives the hit gets a slight wobble: the x, y and z of the
                    // rotation quaternion each shift by a random amount within ±0.025.
                    Quaternion rot = gameObject.transform.rotation;
                    rot.x += (UnityEngine.Random.value - .5f)*.05f;
                    rot.y += (UnityEngine.Random.value - .5f)*.05f;
                    rot.z += (UnityEngine.Random.value - .5f)*.05f;
                    gameObject.transform.rotation = rot;
                }
                GameCore.Common.AudioSystem.AudioManager.Play(GameCore.Common.AudioSystem.AudioList.AttackBit);
                GameCore.Common.AudioSystem.AudioManager.AddSound3D(GameCore.Common.AudioSystem.AudioManager.lastUsedSource, transform);
            });
        }
    }

    private void EnableCollider()
    {
        collider.enabled = true;
    }

    private void EnableKinematic()
    {
        rigidBody.isKinematic = true;
    }

    private void DisablePhysics()
    {
        rigidBody.isKinematic = true;
        collider.enabled = false;
    }

    #endregion
    #region Fields

    public Collider collider { get; private set; }
    public SpawnPoint spawn { get; private set;}
    #endregion

    public TweenRotation openTween;
    private Rigidbody rigidBody;
    private bool destroyed;

    private void Start()
    {
        openTween.duration = Level.instance.levelData.doorOpenTime;
        // When a tween finishes with the door still logically closed, which happens after the
        // reverse play, collisions and survivor-only opening resume.
        EventDelegate.Add(openTween.onFinished, () =>
        {
            if(destroyed) return;
            if (!_door.opened)
            {
                closedAndCollides = true;
                collider.enabled = true;
            }
        });
        rigidBody = gameObject.AddComponent<Rigidbody>();
        rigidBody.isKinematic = true;
        collider = GetComponentInChildren<Collider>();
        spawn = GetComponentInChildren<SpawnPoint>();
        // Dictionary.Add throws if two doors share a SpawnPoint.
        doors.Add(spawn, this);
    }

    public float hits = 3f;
    private bool closedAndCollides = true;

    private void FixedUpdate()
    {
        if (_door == null) return;
        if (destroyed) return;
        // Once hp drops to zero the door is latched as destroyed, and both FixedUpdate and the
        // tween callback stop acting.
        if (_door != null && _door.hp.value <= 0 && !destroyed)
        {
            destroyed = true;
            return;
        }
        // Starts above openDist, so with no candidates shouldBeOpened is false.
        float minDist = 3f;
        // While the door is open or still closing, any player keeps it open; only after a close
        // has finished do survivors alone open it.
        var candidates = !closedAndCollides ? GameLogic.players : GameLogic.survivors;
        candidates.ForEach(pl =>
        {
            var pos2d = GeomUtils.ConvertTopDownTo2D(transform.position);
            var dist = pl.GetPosition().Distance(pos2d);
            if (minDist > dist)
            {
                minDist = dist;
            }
        });
        // Example: a nearest candidate 1.5 away gives 1.5 < 2, so the door opens; at 2.0 it stays
        // or becomes closed.
        var shouldBeOpened = minDist < openDist;
        // Acts only on a change, so the tween and sound fire once per transition.
        if (_door.opened == shouldBeOpened) return;
        _door.opened = shouldBeOpened;
        if (_door.opened)
        {
            closedAndCollides = false;
            collider.enabled = false;
            openTween.PlayForward();
            GameCore.Common.AudioSystem.AudioManager.Play(GameCore.Common.AudioSystem.AudioList.DoorOpen);
            GameCore.Common.AudioSystem.AudioManager.AddSound3D(GameCore.Common.AudioSystem.AudioManager.lastUsedSource, transform);
            // The same clip plays slightly higher when opening (1.05) than when closing (0.95).
            GameCore.Common.AudioSystem.AudioManager.lastUsedSource.pitch = 1.05f;
        }
        else
        {
            openTween.PlayReverse();
            GameCore.Common.AudioSystem.AudioManager.Play(GameCore.Common.AudioSystem.AudioList.DoorOpen);
            GameCore.Common.AudioSystem.AudioManager.AddSound3D(GameCore.Common.AudioSystem.AudioManager.lastUsedSource, transform);
            GameCore.Common.AudioSystem.AudioManager.lastUsedSource.pitch = .95f;
        }
    }

    public static Dictionary<SpawnPoint, DoorController> doors = new Dictionary<SpawnPoint, DoorController>();
}
