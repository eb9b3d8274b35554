// Small working replacement for the NGUI widgets the scripts use: labels and sliced sprites keep
// their text and colour, and the two tweens move their object between from and to over duration.
using AnimationOrTween;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISlicedSprite : UIWidget
{
}

public abstract class UITweener : MonoBehaviour
{
	public float duration = 0.5f;
	public Direction direction = Direction.Reverse;
	private float factor;

	public void Play(bool forward)
	{
		direction = forward ? Direction.Forward : Direction.Reverse;
	}

	void Update()
	{
		factor = System.Math.Clamp(factor + (int)direction * Time.deltaTime / duration, 0, 1);
		Sample(factor);
	}

	protected abstract void Sample(float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;

	protected override void Sample(float factor) { transform.position = from + (to - from) * factor; }
}

public class TweenRotation : UITweener
{
	public Vector3 from, to;

	protected override void Sample(float factor) { transform.localEulerAngles = from + (to - from) * factor; }
}
