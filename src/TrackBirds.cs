/*
 * Plays a looping animation until the miderel's collision front comes within a trigger distance,
 * then switches once to a fly animation, starts the optional particles and audio, and scales the
 * fly speed by the miderel's velocity. OnEnable re-arms the wait and fetches the controller
 * singleton, and Update runs the distance test each frame while waiting.
 */
using UnityEngine;

public class TrackBirds : MonoBehaviour, ValidationUtility.IValidatable
{
    [SerializeField] private Animation	 m_TargetAnimation;
    [SerializeField] private string      m_LoopingAnimation;
    [SerializeField] private string      m_FlyAnimation;
    [SerializeField] private ParticleSystem    m_Particles;
    [SerializeField] private AudioPoolRandomClip       m_Audio;
    [SerializeField] private AudioSource   m_AudioSource;

    [Tooltip("Animation speed at miderel's minimum speed")]
    [SerializeField] private float        m_FlyAnimationSpeedMin	= 1.0f;
    [Tooltip("Animation speed at miderel's maximum speed")]
    [SerializeField] private float        m_FlyAnimationSpeedMax	= 1.5f;

    [SerializeField] private float        m_TriggerDistance;

    /// <summary>
    /// True until the trigger fires; clearing it makes the fly sequence run only once per enable.
    /// </summary>
    private bool                          m_Waiting = false;

    private Transform                     m_Transform;
    private MiderelController                m_Miderel;


    public void Awake()
    {
        m_Transform = transform;
    }

    void OnEnable()
    {
        m_Waiting = true;
        m_Miderel = MiderelController.Instance;
    }

    void Update()
    {
        if(m_Waiting)
        {
            // Restarts the looping clip whenever nothing is playing, so it keeps running while
            // waiting.
            if(!m_TargetAnimation.isPlaying)
                m_TargetAnimation.Play(m_LoopingAnimation);

            float sqrDistance = Vector3.SqrMagnitude(m_Miderel.GetMiderelCollisionFront() - transform.position);

            // Compares squared values, so no square root is needed: a trigger distance of 5 gives
            // 25, and a distance of 4 (16) fires. With a trigger distance of 0 this never fires.
            if(sqrDistance < (m_TriggerDistance * m_TriggerDistance))
            {
				m_Waiting = false;
                m_TargetAnimation.Play(m_FlyAnimation);

                if(m_Particles != null)
                    m_Particles.Play();

                if(m_Audio != null)
                    m_Audio.PlayClip(m_AudioSource);

                // Set animation speed based on miderel's velocity
                float t = (m_Miderel.TargetVelocity - m_Miderel.MinVelocity) / (m_Miderel.MaxVelocity - m_Miderel.MinVelocity);
                // Mathf.Lerp clamps t to 0..1, so velocities outside the range give the min or max
                // speed. With min 10, max 20 and target 15, t is 0.5, giving a speed of 1.25 with
                // the defaults.
                m_TargetAnimation[m_FlyAnimation].speed = Mathf.Lerp(m_FlyAnimationSpeedMin, m_FlyAnimationSpeedMax, t);
            }
        }
    }

    public void RunValidation()
    {
        // Validation is skipped when no animation is assigned.
        if(m_TargetAnimation != null)
        {
            if(m_TargetAnimation.GetClip(m_LoopingAnimation) == null)
            {
                throw new ValidationException("TrackBirds component expected LoopingAnimation: " + m_LoopingAnimation +
                                              " on animation:" + m_TargetAnimation.name, gameObject, null);
            }

            if(m_TargetAnimation.GetClip(m_FlyAnimation) == null)
            {
                throw new ValidationException("TrackBirds component expected FlyAnimation: " + m_FlyAnimation +
                                              " on animation:" + m_TargetAnimation.name, gameObject, null);
            }
        }
    }
}
