/*
 * Each LateUpdate, shows the snake's ball count minus the head in a UI text, hides it when no
 * balls remain, and can move this object onto the head ball.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/BallSnake_BallCounter")]
	public class BallSnake_BallCounter : MonoBehaviour
	{
		public BallSnake ballSnake;

		public Text valueTextComponent;

		public bool place = true;

		public int Value
		{
			get { return ballSnake.BallCount; }
		}
		void LateUpdate()
		{
			UpdateText();
		}

		void UpdateText()
		{
			if (Value <= 0)
			{
				valueTextComponent.enabled = false;
			}
			else
			{
				valueTextComponent.enabled = true;
			}
			// One ball reads 0. Zero balls would read -1, but the text is already disabled then.
			valueTextComponent.text = (Value - 1).ToString();

			Ball mainBall = ballSnake.MainBall;
			if (mainBall != null)
			{
				if (place)
					transform.position = mainBall.transform.position;
			}
		}
	}
}
