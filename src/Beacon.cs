/*
 * A ship whose Start loads its data record for the Beacon type.
 */
using UnityEngine;

public class Beacon : Ship
{
	public Beacon () : base()
	{
	}

	protected override void Start ()
	{
		base.Start ();
		Stuff = Database.Instance.GetObjectByType(ActiveObjectsEnum.Beacon);
	}
}
