using UnityEngine;

public class Trigonometry 
{
	public static float FromRadToDeg(float rad)
	{
	    return rad/Mathf.PI*180;
	}

	public static float FromDegToRad(float deg)
	{
	    return deg/180*Mathf.PI;
	}

	/// <summary>
	/// Maps any angle into [-180, 180], e.g. 190 to -170.
	/// </summary>
	public static float FormatAngleNegative(float angle)
	{
		// C# % keeps the dividend's sign, so the result may be negative and both corrections are
		// needed.
		angle %= 360;
		if (angle > 180)
		{
			angle -= 360;
		}
		if (angle < -180)
		{
			angle += 360;
		}
	    return angle;
	}

	/// <summary>
	/// Maps into [0, 360), e.g. -90 to 270.
	/// </summary>
	public static float FormatAnglePositive(float angle)
	{
		angle %= 360;
		if (angle < 0)
		{
			angle += 360;
		}
		return angle;
	}

	public static float ClampAngle(float angle, float min, float max)
	{
		angle = FormatAngleNegative (angle);
		
		// Serves as the middle between two values, if the angle is even negative, that means that we are referring to the left side
		// When between the angles, rotation happens to the right (Faster rotation throw 360)

		float middle_angle_between = FormatAngleNegative((max - min) / 2 + 180 + min);
		
		// Expects min and max within [-180, 180]; angles between them return unchanged.
		if (angle >= min && angle <= max)
		{
			return angle;
		}

		// The middle lies below min when negative and above max otherwise; angles between it and
		// the nearer bound clamp to that bound, the rest to the other one.
		if (middle_angle_between < 0)
		{
			if (angle > middle_angle_between && angle < min)
			{
				return min;
			}
			return max;
		}
		if (middle_angle_between >= 0)
		{
			if (angle > max && angle <= middle_angle_between)
			{
				return max;
			}
			return min;
		}
		return 0;
	}
	
	/// <summary>
	/// Degrees from +x toward +z in [0, 360), e.g. (0, 1) gives 90, (1, -1) gives 315, (0, 0) gives
	/// 0.
	/// </summary>
	public static float GetAngleByCoords(float x, float z)
	{		
		float rad = 0;
		if (x > 0 && z>= 0)
		{
		    rad = Mathf.Atan(z/x);
		}
		if (x > 0 && z<0)
		{
            rad = Mathf.Atan(z/x) + Mathf.PI*2;
		}
		if (x<0)
		{
            rad = Mathf.Atan(z/x) + Mathf.PI;
		}
		if (x == 0 && z > 0)
		{
		    rad = Mathf.PI/2;
		}
		if (x == 0 && z<0)
		{
            rad = Mathf.PI*1.5f;
		}

	    return FromRadToDeg(rad);
	}

	/// <summary>
	/// Returns the root of the summed squared weighted ends, negated if either is negative, e.g. 3
	/// to 4 at 0.5 gives 2.5.
	/// </summary>
	public static float SLerp(float from, float to, float percent)
	{
		percent = Mathf.Clamp(percent, 0, 1);
		float res = Mathf.Sqrt(from*(1-percent)*(from*(1-percent)) + to*percent*(to*percent));
		if (from < 0 || to < 0)
		{
			res *= -1;
		}
		Debug.Log("from:" +  from + ", to:" +  to + ",perc:" + percent + ", " + res);
	    return res;
	}
}
