namespace MIMIC
{
	/// <summary>
	/// The direction a symbol of the single line diagram points to.
	/// </summary>
	public enum Direction
	{
		UP,
		DOWN,
		LEFT,
		RIGHT
	}
}
