/*
 * Flies each coin image along a Bezier curve from originalPoint to targetPoint, bent through a
 * random control point per coin. StartAnimation rebuilds four parallel per-coin lists (running
 * flag, progress, step, control point). A coroutine then switches the coins on one by one, 0.01 s
 * apart. Update advances every running coin and hides it once it arrives.
 */
using Scripts.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIAnimatedCoins : MonoBehaviour
{
    public RectTransform originalPoint;
    public RectTransform targetPoint;

    public Image[] _animateCoins;

    /// <summary>
    /// The per-coin lists are indexed like _animateCoins and stay empty until StartAnimation fills
    /// them, which is why Update checks the count first.
    /// </summary>
    private List<bool> _runBezierCurve = new List<bool>();

    private List<Vector3> _controlPoints = new List<Vector3>();

    private List<float> _currentProgress = new List<float>();

    private List<float> _stepUpdateRate = new List<float>();

    void Update()
    {
        for (int i = 0; i < _animateCoins.Length; i++)
        {
            if (_runBezierCurve.Count > i && _runBezierCurve[i])
            {
                _animateCoins[i].transform.position = Math.CalculateCubicBezierPoint(_currentProgress[i], originalPoint.position, _controlPoints[i], targetPoint.position);
                // Progress advances per frame, not per second, and the step grows by 0.0002 each
                // frame up to 0.04. Starting at 0.02, a coin reaches 1 after about 42 frames;
                // starting at 0.04, after 25 frames.
                _currentProgress[i] += _stepUpdateRate[i];
                _stepUpdateRate[i] += 0.0002f;
                if (_stepUpdateRate[i] > 0.04f)
                    _stepUpdateRate[i] = 0.04f;
                // On arrival the coin's progress is reset, a fresh random step is drawn, and the
                // coin stops and is hidden.
                if (_currentProgress[i] >= 1.0f)
                {
                    _currentProgress[i] = 0.0f;
                    _stepUpdateRate[i] = Random.Range(0.02f, 0.04f);
                    _runBezierCurve[i] = false;
                    _animateCoins[i].gameObject.SetActive(false);
                }
            }
        }
    }

    public void StartAnimation()
    {
        _runBezierCurve.Clear();
        _currentProgress.Clear();
        _stepUpdateRate.Clear();
        _controlPoints.Clear();

        for (int i = 0; i < _animateCoins.Length; i++)
        {
            _runBezierCurve.Add(false);
            _currentProgress.Add(0.0f);
            _stepUpdateRate.Add(Random.Range(0.02f, 0.04f));
        }

        for(int i = 0; i < _animateCoins.Length; i++)
        {
            float angle = Random.Range(0.0f, 360.0f);
            float distance = Random.Range(300.0f, 1000.0f);
            // Degrees are converted to radians. The 300–1000 unit distance from originalPoint sets
            // how far the curve bows out, and z is fixed at 0.
            float x = Mathf.Cos(angle * 3.14f / 180.0f) * distance;
            float y = Mathf.Sin(angle * 3.14f / 180.0f) * distance;
            _controlPoints.Add(new Vector3(originalPoint.position.x + x, originalPoint.position.y + y, 0.0f));
        }
        RunBezierAnimation();
    }

    private void RunBezierAnimation()
    {
        // Starts the coroutine by its string name, so renaming DelayRunAction without changing
        // this string stops the animation from ever running.
        StartCoroutine("DelayRunAction");
    }

    private IEnumerator DelayRunAction()
    {
        // Each coin starts 0.01 s (at least one frame) after the previous one, so with 20 coins
        // the last one starts about 0.2 s after the first.
        for (int i = 0; i < _animateCoins.Length; i++)
        {
            _runBezierCurve[i] = true;
            _animateCoins[i].gameObject.SetActive(true);
            yield return new WaitForSeconds(0.01f);
        }
    }
}
