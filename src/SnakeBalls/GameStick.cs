using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// The steering drag that MyTouchController measures.
    /// </summary>
    public class GameStick : MonoBehaviour
    {
        private static GameStick instance;
        public static GameStick Instance
        {
            get { return instance; }
        }

        public MyTouchController myTouchController;
        // Horizontal in centimetres when true, in pixels when false.
        public bool usePhysical;

        /// <summary>
        /// The horizontal drag since the touch began.
        /// </summary>
        public float Horizontal
        {
            get
            {
                float pixels = myTouchController.CurrentTouchPosition.x - myTouchController.StartTouchPosition.x;
                return usePhysical ? pixels / Screen.dpi * 2.54f : pixels;
            }
        }

        void Awake()
        {
            instance = this;
        }
    }
}
