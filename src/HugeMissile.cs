/*
 * A ship that starts facing and moving in random directions and blows up when it comes within
 * ExplosionRange of its desired position or when Die is called. Die acts once: it zeroes defences,
 * unregisters the ship, hides its child renderers and starts a coroutine on this object. That
 * coroutine grows a loaded explosion prefab over six seconds, fading its materials and lens flare
 * and shaking the camera while the player is inside it.
 */
using UnityEngine;
using System.Collections;

public class HugeMissile : Ship
{
	private bool explosing;
	public float ExplosionRange;
	
	public HugeMissile() : base()
	{
	}

	protected override void Awake() 
	{
		base.Awake();
		explosion = Resources.Load("_Bundle/LevelsBundle/Models/Explosions/MegaExplosivePrefab_2", typeof(GameObject)) as GameObject;
		TrailRenderer tr = base.transform.GetComponentInChildren<TrailRenderer>();
		if (tr != null)
		{
			tr.startWidth *= 5;
			tr.endWidth *= 5;
		}
	}

	protected override void Start ()
	{
		base.Start ();
		
		transform.localRotation = Quaternion.LookRotation(Random.onUnitSphere.normalized);
		ActualMovingDirection = Random.insideUnitSphere.normalized;
	}
	
	protected override void Update ()
	{
		base.Update ();
		// A zero desiredPosition counts as having no target, so the range check is skipped.
		if (desiredPosition != Vector3.zero && Vector3.Distance(desiredPosition, transform.position) <= ExplosionRange)
		{
			Die ();
		}
	}
	
	private IEnumerator ExplosionGrow(GameObject expl)
	{
		Renderer[] rend = expl.GetComponentsInChildren<Renderer>();
		LensFlare lens = expl.GetComponentInChildren<LensFlare>();
		if (Options.Instance.Effects)
		{
			expl.AddComponent<AudioSource>();
			AudioClip[] clips = expl.GetComponent<SoundHolder>().AudioClips;
			expl.audio.PlayOneShot(clips[Random.Range(0, clips.Length)]);
		}
		lens.brightness = 0;
		float duration = 6;
		float endTime = Time.timeSinceLevelLoad + duration;
		Vector3 resultSize = Vector3.one * 300;
		Vector3 startSize = Vector3.one;
		while (Time.timeSinceLevelLoad < endTime)
		{
			// diff runs from 1 down to 0 and perc = (1-diff)^3, so at half time (diff 0.5) perc is
			// 0.125 and the scale is 1 + 299*0.125 ≈ 38.4; most of the growth comes late.
			float diff = (endTime-Time.timeSinceLevelLoad)/duration;
			float perc = 1 - diff;
			perc = perc * perc*perc;
			// Brightness follows sin(diff*3.14)*2.5, peaking near 2.5 halfway and near 0 at both
			// ends.
			lens.brightness = Mathf.Sin(diff*3.14f)*2.5f;
			expl.transform.localScale = Vector3.Lerp(startSize, resultSize, perc);
			foreach(Renderer r in rend)
			{
				r.material.SetFloat("_active", diff);
			}
			// The player counts as inside the blast while closer than the explosion's current y
			// scale.
			if (GameBehaviour.Instance.PlayerShip != null && Vector3.Distance(GameBehaviour.Instance.PlayerShip.transform.position, expl.transform.position) < expl.transform.localScale.y)
			{
				Controls.instance.Shake();
			}
			yield return new WaitForSeconds(Time.deltaTime);
		}
		Destroy(expl);
	}
	
	bool exploded;
	public override void Die ()
	{
		// The exploded flag makes repeated calls return at once, so one missile spawns a single
		// explosion.
		if (exploded)
			return;
		exploded = true;
		Shield = 0;
		Armor = 0;
		GameObject go = Instantiate(explosion) as GameObject;
		go.transform.position = transform.position;
		StartCoroutine(ExplosionGrow(go));
		GameBehaviour.Instance.RemoveObject(this);
		agility = 1000;
		speed = 0;
		Transform child = transform.FindChild("Rocket");
		if (child != null)
			Destroy(child.audio);
		foreach(Transform t in transform)
		{
			if (t.renderer != null)
				t.renderer.enabled = false;
		}
		// The delay outlasts the 6 s growth, so the coroutine running on this object can finish
		// first.
		Destroy (gameObject, 7);
	}
}
