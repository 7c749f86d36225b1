/*
 * Feeds the snake when a collider enters this food item's trigger.
 */
using Scripts.Core.Message;
using UnityEngine;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/BallItem_Collider")]
    public class BallItem_Collider : MonoBehaviour
    {
        public BallItem ballItem;

        void OnTriggerEnter(Collider other)
        {
            SoundManager.GetInstance().PlayEatAudio();

            // Read before Hit returns the item to the pool, then given to the snake.
            int addValue = ballItem.Value;

            MessageHandler.Instance.notify(Messages.EAT_FOOD, ballItem);

            ballItem.Hit();
            BallSnake.Instance.Give(addValue);
        }
    }
}
