/*
 * Replaces a ship's ordinary death with a slow mega-explosion. Die strips the ship down to its
 * Transform and this script, spawns the blast prefab and starts ExplosionGrow. Over six seconds
 * the coroutine scales the blast, fades its materials and lens flare, and kills the player ship
 * and nearby mobs as the sphere reaches them.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;

public class IndustrialShip : Mob
{
	public bool exploded;

	protected override void Awake()
	{
		base.Awake();
		// Overwrites the explosion prefab that base Awake loaded, so it must come after
		// base.Awake.
		this.explosion = Resources.Load("_Bundle/LevelsBundle/Models/Explosions/MegaExplosivePrefab_1", typeof(GameObject)) as GameObject;
	}

	public override void Die()
	{
		// Die can still be called directly while the blast grows, so the flag makes every call
		// after the first do nothing.
		if (this.exploded)
			return;

		this.exploded = true;
		GameBehaviour.Instance.RemoveObject(this);

		// A speed of zero turns Ship.Update's position lerp into a no-op, so the husk stays where
		// it is during the blast.
		this.agility = 1000;
		this.speed = 0;

		// Removing every other component leaves this script alive, so it can keep running the
		// coroutine.
		foreach (var c in this.transform.GetComponents<Component>())
	        if (!(c is Transform) && !(c is IndustrialShip))
	            Destroy(c);

		// With armor at zero, TakeDamage returns at once, so later hits cannot reach Die again.
		this.Shield = 0;
		this.Armor = 0;

		GameObject explosion = Instantiate(this.explosion) as GameObject;
		explosion.transform.position = this.transform.position;
		this.StartCoroutine(this.ExplosionGrow(explosion));
		// Seven seconds outlasts the six-second blast, so the coroutine on this object can finish
		// before it is destroyed.
		Destroy(this.gameObject, 7f);
	}

	IEnumerator ExplosionGrow(GameObject expl)
	{
		var rend = expl.GetComponentsInChildren<Renderer>();
		var lens = expl.GetComponentInChildren<LensFlare>();

		if (Options.Instance.Effects)
		{
			expl.AddComponent<AudioSource>();
			var clips = expl.GetComponent<SoundHolder>().AudioClips;
			expl.audio.PlayOneShot(clips[UnityEngine.Random.Range(0, clips.Length)]);
		}

		lens.color = Color.white;
		lens.brightness = 0;
		var duration = 6f;
		var endTime = Time.timeSinceLevelLoad + duration;
		var resultSize = Vector3.one * 300;
		var startSize = Vector3.one;

		// Sorted nearest first, so on any frame the mob that gets hit is the closest one inside
		// the radius.
		var ships = GameBehaviour.Instance.GetObjects<Mob>().OrderBy(o => Vector3.Distance(o.transform.position, this.transform.position)).ToList();

		while (Time.timeSinceLevelLoad < endTime)
		{
			// diff runs from 1 down to 0. At 3 s it is 0.5, so perc is 0.5³ = 0.125 and the scale
			// is 1 + 299 × 0.125 ≈ 38.4. The sphere grows slowly and then fast toward 300, and the
			// flare's sin(diff·π)·2.5 peaks near 2.5 at that midpoint.
			var diff = (endTime-Time.timeSinceLevelLoad)/duration;
			// From the midpoint on, the ship's child objects are destroyed on every frame.
			if (diff < 0.5f)
	        {
	            foreach (Transform child in this.transform)
	                Destroy(child.gameObject);
	        }

			var perc = (1-diff);
        	perc *= perc*perc;
			lens.brightness = Mathf.Sin(diff * 3.14f) * 2.5f;

			expl.transform.localScale = Vector3.Lerp(startSize, resultSize, perc);

			foreach (var r in rend)
				r.material.SetFloat("_active", diff);

			if (GameBehaviour.Instance.PlayerShip != null)
			{
	            var distPlayer = Vector3.Distance(GameBehaviour.Instance.PlayerShip.transform.position, expl.transform.position);
				// The blast's current scale serves as its radius, so the player is hit once the
				// distance falls inside it.
				if (distPlayer < expl.transform.localScale.y)
	            {
	                Controls.instance.Shake();
	                GameBehaviour.Instance.PlayerShip.TakeDamage(1000000, WeaponTypeEnum.None, ShipClassEnum.None);
	            }
			}

	        foreach (var m in ships)
	        {
	            try
	            {
	                var dist = Vector3.Distance(m.transform.position, this.transform.position);
					if (dist < expl.transform.localScale.x)
	                {
	                    m.TakeDamage(1000000, WeaponTypeEnum.None, ShipClassEnum.None);
	                    // Changing the list while enumerating it would make the next foreach step
	                    // throw, so the loop breaks right away; at most one mob is damaged per
	                    // frame.
	                    ships.Remove(m);
	                    break;
	                }
	            }
	            catch (Exception ex)
	            {
	                Debug.LogWarning("error in mega explosion deal damage. " + ex.Message);
	            }
	        }

			yield return new WaitForSeconds(Time.deltaTime);
		}

		Destroy(expl);
	}
}
