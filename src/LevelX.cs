/*
 * A minimal level that runs the base setup and reports a win four seconds after Start.
 */
using UnityEngine;
using System.Collections;

public class LevelX : LevelClass
{
	public LevelX () : base()
	{
	}

	protected override void Start ()
	{
		base.Start ();
		StartCoroutine(GameScript());
	}

	IEnumerator GameScript()
	{
		yield return new WaitForSeconds(1);
		yield return new WaitForSeconds(3);
		GameBehaviour.Instance.EndGame(true);
	}
}
