/// <summary>
/// Curves for the towers' stats.
/// </summary>
public class MathFunctions {
	
	/// <summary>
	/// The value at x of the straight line through (x1, y1) and (x2, y2).
	/// </summary>
	public float LinearFunction(float x1, float y1, float x2, float y2, float x)
	{
		return y1 + (y2 - y1) * (x - x1) / (x2 - x1);
	}
}
