using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// The direction of the current swipe, for the swipe steering mode.
    /// </summary>
    public class GameSwipe : MonoBehaviour
    {
        private static GameSwipe instance;
        public static GameSwipe Instance
        {
            get { return instance; }
        }

        public MyTouchController myTouchController;

        /// <summary>
        /// The unit drag since the touch began, screen x to world x and screen y to world z;
        /// zero with no touch.
        /// </summary>
        public Vector3 CurrentDirection
        {
            get
            {
                if (!myTouchController.touched)
                {
                    return Vector3.zero;
                }
                Vector2 drag = myTouchController.CurrentTouchPosition - myTouchController.StartTouchPosition;
                return new Vector3(drag.x, 0, drag.y).normalized;
            }
        }

        void Awake()
        {
            instance = this;
        }
    }
}
