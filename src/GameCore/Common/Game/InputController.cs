/*
 * Turns a held mouse button or the first touch into move commands for the MoveController on the
 * same object. While the press lasts, each physics tick casts a ray from the screen point against
 * the floor and object layers, and sends the hit as a new destination. This continues until a UI
 * hit or an accepted input makes the rest of the press ignored.
 */
using UnityEngine;
using System.Linq;
using GameCore.Data;
using GameCore.Tools;

namespace GameCore.Common.Game
{
    using Controller;

    public class InputController : MonoBehaviour
    {
        MoveController controller;
        bool ignoreInputs;
        bool continuous;

        void Awake()
        {
            controller = GetComponent<MoveController>();
        }

        void FixedUpdate()
        {
            if (Input.touchSupported)
            {
                TouchInput();
            }
            else
            {
                MouseInput();
            }
        }

        void TouchInput()
        {
            // Lifting every touch clears the flags, so the next press is read again.
            if(!Input.touches.Any())
            {
                ignoreInputs = false;
                continuous = false;
                return;
            }

            if(ignoreInputs)
            {
                return;
            }

            var touch = Input.touches.First();
            Check(touch.position);
        }

        void MouseInput()
        {
            if (!Input.GetMouseButton(0))
            {
                ignoreInputs = false;
                continuous = false;
                return;
            }

            if (ignoreInputs)
            {
                return;
            }

            Check(Input.mousePosition);
        }

        void Check(Vector3 input)
        {
            // Once a press passes over UI, it is ignored until release.
            if(UICamera.Raycast(input))
            {
                ignoreInputs = true;
                return;
            }

            var ray = Camera.main.ScreenPointToRay(input);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit, float.PositiveInfinity, LayerMask.GetMask("Floor", "Objects")))
            {
                var point = GeomUtils.ConvertTopDownTo2D(hit.point);

                var accepted = controller.Input(point);
                continuous = true;
                // MoveController returns true only when the character is stunned, and that also
                // ends reading of this press.
                if (accepted)
                {
                    ignoreInputs = true;
                }
            }
        }
    }
}
