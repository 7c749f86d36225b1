/*
 * Animates one piece of flying debris. StartAnimation randomizes its speed along a direction, its
 * grey tint, scale and rotation, then a coroutine waits up to half a second before Update starts
 * moving it. Update pushes the piece along its direction each frame while a pull that grows with
 * elapsed time drags it down.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Scripts.UI
{
    public class UIDebris : MonoBehaviour
    {

        float _x;
        float _y;
        public Image _debris;
        float speedX;
        float speedY;

        float _scaleX;
        float _scaleY;
        float _scaleZ;
        float _gravity = 40;

        bool _isAnimated = false;
        float _time = 0;
        // Use this for initialization
        void Start()
        {

        }

        public void StartAnimation(float angle)
        {
            SetDirection(angle);
            _isAnimated = false;
            _time = 0;
            float colorValue = Random.Range(0.5f, 1);
            _debris.color = new Color(colorValue, colorValue, colorValue);
            // Speeds and scale set after this call still take effect before any motion, because
            // DelayPlay yields before enabling it.
            StartCoroutine("DelayPlay");
            speedX = Random.Range(40f, 60f);
            speedY = Random.Range(40f, 60f);
            _scaleX = Random.Range(0.1f, 1.5f);
            _scaleY = Random.Range(0.1f, 1.5f);
            _scaleZ = Random.Range(0.1f, 1.5f);
            transform.localScale = new Vector3(_scaleX, _scaleY, _scaleZ);
            transform.localRotation = Quaternion.Euler(Random.Range(0.0f, 45.0f), Random.Range(0.0f, 45.0f), Random.Range(0.0f, 360.0f));
        }

        IEnumerator DelayPlay()
        {
            yield return new WaitForSeconds(Random.Range(0.0f, 0.5f));
            _isAnimated = true;
        }

        // Update is called once per frame
        void Update()
        {
            if (_isAnimated)
            {
                _time += Time.deltaTime;
                // The horizontal and vertical steps are per frame, while gravity × _time grows
                // with seconds elapsed. At angle 90 with speedY 50, the piece rises about 50 units
                // per frame until, after 1.25 s, 40 × 1.25 cancels that and it starts falling.
                this.transform.position = new Vector3(transform.position.x + _x * speedX, transform.position.y + _y * speedY - _gravity * _time, transform.position.z);
            }
        }

        private void InitUI()
        {

        }

        public void SetDirection(float angle)
        {
            _x = Mathf.Cos(angle * 3.14f / 180);
            _y = Mathf.Sin(angle * 3.14f / 180);
        }

        void OnDestroy()
        {

        }

        public void UpdateSkinInfoNode(params object[] objs)
        {

        }
    }
}
