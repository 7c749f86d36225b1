/*
 * Each frame, eases this object's z toward two units beyond the main ball's z, leaving x and y as
 * they are. It does nothing while the snake singleton has no main ball.
 */
using DG.Tweening;
using SnakeBalls;
using UnityEngine;

namespace Scripts.UI
{
    public class SkinFollowCamera : MonoBehaviour
    {
        private float currentVelocity;

        void Start()
        {
        }

        void OnDestroy()
        {
        }

        void Update()
        {
            if (BallSnake.Instance.MainBall != null)
            {
                // SmoothDamp with a 0.5 s smooth time and no speed cap; currentVelocity carries
                // the damping state from frame to frame.
                float z = Mathf.SmoothDamp(transform.position.z, BallSnake.Instance.MainBall.transform.position.z + 2, ref currentVelocity, 0.5f, Mathf.Infinity, Time.deltaTime);
                transform.position = new Vector3(transform.position.x, transform.position.y, z);
            }
        }
    }
}
