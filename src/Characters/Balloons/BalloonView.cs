/*
 * Floating balloon object. It is created paused and unclickable, and StartBalloon gives it a
 * lifetime in seconds. Each physics step it rises until that time runs out and it destroys itself.
 * Collecting it raises OnCollected, spawns an explosion and destroys it. Both paths end in
 * OnDestroy, which raises OnDestroyed.
 */
using UnityEngine;

namespace Characters.Balloons
{
    internal class BalloonView : MonoBehaviour
    {
        public delegate void Action(BalloonView view);
        internal int ID { get; set; }

        private static readonly Vector3 Speed = new Vector3(0, 0.009f, 0);
        private static readonly Color[] Colors = new[] { Color.blue, Color.green, Color.red, Color.yellow };

        private static int _iterator;

        public event Action OnCollected;
        public event Action OnDestroyed;

        public bool Paused { get; set; }
        public bool CanClick;

        private AnimationCurve _curve;
        private float _time;

        public void Collect()
        {
            // Nothing happens unless clicking is enabled and someone listens to OnCollected.
            if (OnCollected == null || !CanClick) return;
            OnCollected(this);
            Instantiate(BalloonManager.ExplodeParticleFx, transform.position, Quaternion.identity);
            Destroy(gameObject);
        }

        public void StartBalloon(float time)
        {
            Paused = false;
            CanClick = true;
            _time = time;
        }

        private void Start()
        {
            _curve = BalloonManager.BallonFlyingCurve;
        }

        private void Awake()
        {
            Paused = true;
            CanClick = false;
        }

        private void FixedUpdate()
        {
            if (Paused) return;
            if (_time <= 0)
            {
                Destroy(gameObject);
                return;
            }
            // The curve is sampled at a tenth of the height: at y = 5 it reads Evaluate(0.5), and
            // that value scales the 0.009 upward step. Translate moves in local space.
            transform.Translate(_curve.Evaluate(transform.position.y * 0.1f) * Speed);
            _time -= Time.fixedDeltaTime;
        }

        /// <summary>
        /// Runs for expiry, collection and any other destruction, such as a scene unload.
        /// </summary>
        private void OnDestroy()
        {
            if (OnDestroyed == null) return;
            OnDestroyed(this);
        }
    }
}
