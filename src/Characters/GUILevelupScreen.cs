using System.Collections;
using UnityEngine;

namespace Characters
{
    /// <summary>
    /// Level-up film of a performer: a camera circles the performer while the new level is shown,
    /// then the screen closes by itself.
    /// </summary>
    public class GUILevelupScreen : GUIBase
    {
        public UILabel LblLevel;

        [SerializeField]
        [Tooltip("Camera that films the performer")]
        private Camera filmCamera;

        [SerializeField]
        private ParticleSystem particleLevelUp;

        [SerializeField]
        private AudioClip soundLevelUp;

        [SerializeField]
        [Tooltip("Seconds the film is shown")]
        private float showTime = 4f;

        [SerializeField]
        [Tooltip("Degrees per second the camera circles the performer")]
        private float orbitSpeed = 10f;

        private Transform filmTarget;

        /// <summary>
        /// Places the film camera distance units away from the anchor, turned angle degrees about
        /// the up axis from the direction the performer faces and moved height units up, and
        /// points it at the anchor. With no anchor the performer itself is filmed.
        /// </summary>
        public void Show(GameObject character, Transform anchor, float distance, float angle, float height)
        {
            filmTarget = anchor != null ? anchor : character.transform;
            Vector3 direction = Quaternion.Euler(0f, angle, 0f) * character.transform.forward;
            filmCamera.transform.position = filmTarget.position + direction * distance + Vector3.up * height;
            filmCamera.transform.LookAt(filmTarget);
            filmCamera.gameObject.SetActive(true);

            Open();

            if (particleLevelUp != null)
            {
                particleLevelUp.Play();
            }
            if (soundLevelUp != null)
            {
                AudioManager.PlaySound(soundLevelUp);
            }

            StopAllCoroutines();
            StartCoroutine(Film());
        }

        private IEnumerator Film()
        {
            float time = 0f;
            while (time < showTime)
            {
                time += Time.deltaTime;
                if (filmTarget != null)
                {
                    filmCamera.transform.RotateAround(filmTarget.position, Vector3.up, orbitSpeed * Time.deltaTime);
                    filmCamera.transform.LookAt(filmTarget);
                }
                yield return null;
            }
            Close();
        }

        public void OnClickClose()
        {
            Close();
        }

        public override void Close()
        {
            StopAllCoroutines();
            filmTarget = null;
            if (filmCamera != null)
            {
                filmCamera.gameObject.SetActive(false);
            }
            base.Close();
        }
    }
}
