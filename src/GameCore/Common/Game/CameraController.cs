/*
 * Chooses which character the camera rigs follow and keeps one dynamic camera in step with one of
 * three preset cameras. Awake sets fields of view from the screen aspect and binds cameraState so
 * that each change reparents dynamicCamera and copies the chosen preset. FixedUpdate refreshes
 * each listed player's visibility as seen by the current player, then picks old-camera mode, first
 * person while the shown player is hanged, or third person. ShowPlayer retargets the followers and
 * status bar and swaps the camera-distance subscription.
 */
using UnityEngine;
using System.Collections.Generic;
using GameCore.Tools.CameraFollow;
using GameCore.UI.Map;
using GameCore.Data;
using GameCore.Tools;
using System.Linq;
using GameCore.Common.Game;
using GameCore.Common.Game.Effects;

namespace GameCore.Common.Game
{
    public class CameraController : MonoBehaviour
    {
        public List<CharController> players;
        public CharController currentPlayer;
        public SmoothFollow oldContainer;
        public SmoothFollow newContainer;
        public Light flashlight;
        public Light pointlight;
        public Camera dynamicCamera;
        public Camera thirdPersonCamera;
        public Camera firstPersonCamera;
        public Camera oldCamera;

        private FollowPlayerController _followPlayer;
        private Cell<int> cameraState = new Cell<int>();
        private System.IDisposable _cameraDistance;
        void Awake()
        {
            var aspect = (float)Screen.width / Screen.height;
            // At 1920x1080 the aspect is 1.78, giving 1920 / 1.78 / 100 = 10.8 degrees here and
            // 64.8 for first person.
            thirdPersonCamera.fieldOfView = 1920.0f / aspect / 100.0f;
            firstPersonCamera.fieldOfView = 1920.0f / aspect / 100.0f * 6.0f;
            oldCamera.fieldOfView = 1920.0f / aspect / 100.0f;

            _followPlayer = Level.instance.levelData.FollowPlayer.GetComponent<FollowPlayerController>();

            cameraState.Bind((val) =>
            {
                // 0 selects the old camera, 1 third person, and any other value first person.
                var camera = val == 0 ? oldCamera : (val == 1 ? thirdPersonCamera : firstPersonCamera);
                dynamicCamera.transform.parent = camera.transform.parent;
                dynamicCamera.CopyFrom(camera);
            });
        }
        void FixedUpdate()
        {
            players.ForEach(pl =>
            {
                // Returning only skips this element; with no current player every element is
                // skipped.
                if (currentPlayer == null || currentPlayer.playerObject == null || pl == null) return;
                pl.visible.value = currentPlayer.playerObject.GetVisible(pl.playerObject);
            });
            if (currentPlayer != null)
            {
                cameraState.value = UIMap.oldCamera ? 0 : (currentPlayer.state.state.value == PlayerState.Hanged ? 2 : 1);
            }
        }

        public void AddPlayer(CharController player)
        {
            players.Add(player);
        }
        public void NextPlayer()
        {
            // Takes the first non-null survivor in list order; since ShowPlayer moves the shown
            // player to the end, repeated calls cycle through survivors. First throws when none is
            // left.
            ShowPlayer(players.First(val => val != null && val.state.role == Role.Survivor));
        }

        public void ShowPlayer(CharController player)
        {
            currentPlayer = player;
            _followPlayer.target = currentPlayer;
            oldContainer.target = currentPlayer;
            newContainer.target = currentPlayer;
            PlayerStatusbarManager.inst.SetCurrentPlayer (player.playerObject);
            // Only the shown player's distance moves the camera: the previous listener is released.
            if (_cameraDistance != null) _cameraDistance.Dispose();
            _cameraDistance = currentPlayer.playerObject.cameraDistance.ListenUpdates(val =>
            {
                // The hidden-characters layer is shown only while MapEffect is active, and it is
                // rechecked only when the distance changes.
                if (currentPlayer.playerObject.HasEffect<MapEffect>())
                {
                    dynamicCamera.cullingMask |= 1 << LayerMask.NameToLayer("CharactersHidden");
                }
                else
                {
                    dynamicCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("CharactersHidden"));
                }
                var pos = dynamicCamera.transform.localPosition;
                // Only the height changes, tweened over half a second.
                pos.y = val;
                TweenPosition.Begin(dynamicCamera.gameObject, 0.5f, pos);
            });
            // Remove then Add moves the shown player to the end of the list, adding it if it was
            // absent.
            players.Remove(player);
            players.Add(player);
        }

        public void Reset()
        {
            // Leaves currentPlayer and the distance subscription in place.
            players.Clear();
        }
    }
}
