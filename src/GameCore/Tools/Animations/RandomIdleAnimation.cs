/*
 * Plays the animator's "Idle" state at random intervals by chaining Invoke calls, each scheduled 5
 * to 20 seconds after the previous one.
 */
using UnityEngine;

namespace GameCore.Tools.Animations
{
    public class RandomIdleAnimation : MonoBehaviour
    {
        private Animator animator;

        private void Awake()
        {
            animator = GetComponent<Animator>();
            Postpone();
        }

        private void Postpone()
        {
            Invoke("Animate", Random.Range(5.0f, 20.0f));
        }

        private void Animate()
        {
            // Without an Animator on the object the chain ends here, since Postpone is not called
            // again.
            if (animator == null)
            {
                return;
            }

            animator.Play("Idle");
            // Rescheduling after each play keeps the loop going with a fresh random delay.
            Postpone();
        }

        private void OnDestroy()
        {
            animator = null;
        }
    }
}
