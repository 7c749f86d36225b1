// Stand-in for the RapidBlurEffect camera image effect: switched on and off, draws nothing.
using UnityEngine;

public class RapidBlurEffect : MonoBehaviour
{
}
