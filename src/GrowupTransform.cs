/*
 * Scales its object from a start size toward an end size: StartGrow sets the sizes and a deadline,
 * and Update eases the scale until that deadline passes.
 */
using UnityEngine;

public class GrowupTransform : MonoBehaviour
{
	float StartSize;
	float EndSize;
	float Duration;
	float endTime;
	
	public void StartGrow(float startSize, float endSize, float duration)
	{
		StartSize = startSize;
		EndSize = endSize;
		Duration = duration;
		transform.localScale = Vector3.one * StartSize;
		endTime = Time.timeSinceLevelLoad + Duration;
	}
	
	void Update()
	{
		if (Time.timeSinceLevelLoad < endTime)
		{
			// result rises from 0 to 1 over the duration and is applied to the current scale, so
			// at halfway (value 0.5) the scale closes half of the remaining gap in that frame.
			float value = (endTime - Time.timeSinceLevelLoad) / Duration;
			float result = 1-value;
			Debug.Log(result);
			transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * EndSize, result);
		}
	}
}
