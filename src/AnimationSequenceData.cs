//! Represents an animation state.
/*!
 * Contains the necessary information to use an animation.
 */
public class AnimationSequenceData
{
	/// <summary>
	/// Null when the state has no intro or outro sequence.
	/// </summary>
	public string StartSequence;
	public string MiddleSequence;
	public string EndSequence;
	public bool Looping;
}
