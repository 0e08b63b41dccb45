namespace MIMIC
{
	/// <summary>
	/// The feeder triangle symbol of the single line diagram and the node it is connected to.
	/// </summary>
	public class Triangle
	{
		public int m_iPosX = 0;
		public int m_iPosY = 0;
		public Direction m_eDirection = Direction.UP;
		public Node m_Node = null;
	}
}
