/*
 * Declares the contract for steppable sprite animations, chainable through prev and next, plus
 * wrap, end-point and orientation modes.
 */
using UnityEngine;

public interface ISpriteAnimatable
{
	bool StepAnim(float time);
	ISpriteAnimatable prev { get; set; }
	ISpriteAnimatable next { get; set; }
}

public enum eWrapMode
{
	ONCE, LOOP
}

public enum eEndPointsMode
{
	AUTO, AUTOCLOSED, EXPLICIT
}

public enum eOrientationMode
{
	NODE, TANGENT
}
