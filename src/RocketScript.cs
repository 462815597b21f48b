/*
 * Guided rocket launched by Ship's missile fire. Each frame it steers toward its target with a
 * slowly wandering sideways bias. It detonates and applies the launcher's damage on proximity or
 * trigger contact, and coasts to a stop once the target is gone. Explode leaves the trail behind
 * so the trail can fade after the rocket is removed.
 */
using UnityEngine;

public class RocketScript : MonoBehaviour 
{
    public float Speed;
    public Ship Target;
    /// <summary>
    /// Kept apart from Target so that transform-only attacks still guide; Update refreshes it from
    /// Target while Target exists.
    /// </summary>
    public Transform TargetTransform;
    private GameObject explosion;
    private Vector3 randomDirection;
    private float x;
    private float y;
    private float z;
    private float lastSpeed;

    public ShipClassEnum LauncherClass;
    public Weapon WeaponLauncher;
    private TrailRenderer trail;
    private GameObject parent;

    void Start()
    {
        explosion = Resources.Load("_Bundle/LevelsBundle/Models/Explosions/ExplosionRocketPrefab", typeof(GameObject)) as GameObject;

        var trailWidth = 0.2f;
        trail = transform.FindChild("trail3").GetComponent<TrailRenderer>();
        trail.startWidth = trailWidth;
        trail.endWidth = trailWidth;
        audio.mute = !Options.Instance.Effects;
    }

    void Update()
    {
        audio.mute = !Options.Instance.Effects;
        // When the target object is destroyed, Unity's null check makes both references compare
        // null, and the rocket falls through to coasting.
        if (Target != null)
        {
            TargetTransform = Target.transform;
        }

        if (TargetTransform != null)
        {
            var startDistance = Vector3.Distance(transform.position, TargetTransform.position);
            // With Speed 5 and 10 units to go, the ratio 0.5 clamps up to 5 units per second.
            // Inside 1 unit the ratio rises, up to 1000, so the final approach speeds up.
            var time = Mathf.Clamp(Speed / startDistance, 5f, 1000);
            lastSpeed = time;

            // x, y and z drift toward fresh random values in [-0.5, 0.5), which gives a slow
            // wobble rather than jitter.
            x = Mathf.Lerp(x, Random.value - 0.5f, Time.deltaTime * 0.5f);
            y = Mathf.Lerp(y, Random.value - 0.5f, Time.deltaTime * 0.5f);
            z = Mathf.Lerp(z, Random.value - 0.5f, Time.deltaTime * 0.5f);

            randomDirection = Vector3.Lerp(randomDirection, new Vector3(x, y, z), Time.deltaTime * 0.1f);
            randomDirection.Normalize();

            Vector3 randomVec = Vector3.Cross(transform.forward, randomDirection.normalized);
            Vector3 targetDir2 = (TargetTransform.position-transform.position).normalized;
            Vector3 tpos = (targetDir2 + randomVec).normalized;

            Vector3 targetDir = Vector3.zero;

            // Within 2 units the rocket turns straight at the target at double rate. If the wobble
            // would pull it more than about 45° off (dot below 0.7), it aims straight at the
            // target; otherwise it follows the wobbling heading.
            if (Vector3.Distance(transform.position, TargetTransform.position) < 2)
                targetDir = Vector3.Lerp(transform.forward, targetDir2, Time.deltaTime * time * 2);
            else if (Vector3.Dot(targetDir2, tpos) < 0.7f)
                targetDir = Vector3.Lerp(transform.forward, targetDir2, Time.deltaTime * time);
            else
                targetDir = Vector3.Lerp(transform.forward, tpos, Time.deltaTime * time);

            transform.forward = targetDir;

            var dist = transform.forward * Time.deltaTime * time;
            transform.position += dist;

            // Proximity fuse with a random radius below 0.5, tested here and one step ahead.
            // Explode only schedules destruction, so HitTarget still runs this frame.
            if (Vector3.Distance(transform.position, TargetTransform.position) < Random.value * 0.5f || Vector3.Distance(transform.position + dist, TargetTransform.position) < Random.value * 0.5f)
            {
                Explode();
                HitTarget();
            }
            return;
        }
        // With no target the speed decays by half roughly every 0.35 s, and the rocket is removed
        // without exploding once it drops below 0.1.
        lastSpeed = Mathf.Lerp(lastSpeed, 0, Time.deltaTime * 2);
        var dist1 = transform.forward * Time.deltaTime * lastSpeed;
        transform.position += dist1;

        if (lastSpeed < 0.1f)
            Destroy(this.gameObject);
    }

    public void Detonate()
    {
        Explode();
    }

    private void HitTarget()
    {
        if (Target != null)
        {
            Target.TakeDamage(WeaponLauncher.Damage, WeaponTypeEnum.Missile, LauncherClass);
            if (Target is ShipMy)
                Controls.instance.Shake();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Layer 10 objects stop the rocket without damage, while a layer 8 collider must be the
        // target itself to take damage.
        if (other.gameObject.layer == 10)
        {
            Explode();
        }
        if (other.gameObject.layer == 8 && other.transform == TargetTransform)
        {
            HitTarget();
            Explode();
        }
    }

    private void Explode()
    {
        // A failure while spawning the effect or its sound is swallowed, so the trail detach and
        // self-destruction below still run.
        try
        {
            GameObject explosionGo = Instantiate(explosion) as GameObject;
            explosionGo.transform.position = this.transform.position;
            Destroy(explosionGo, 3f);

            if (Options.Instance.Effects)
            {


                explosionGo.AddComponent<AudioSource>();
                AudioClip[] clips = explosionGo.GetComponent<SoundHolder>().AudioClips;

                explosionGo.audio.PlayOneShot(clips[UnityEngine.Random.Range(0, clips.Length)]);
            }
        }
        catch (System.Exception)
        {
            
        }
        // Unparenting keeps the trail alive for 3 s after the rocket is gone.
        trail.transform.parent = null;
        Destroy(trail.gameObject, 3f);
        Destroy(this.gameObject);
    }
}
