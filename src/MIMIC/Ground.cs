namespace MIMIC
{
	/// <summary>
	/// A ground symbol of the single line diagram.
	/// </summary>
	public class Ground
	{
		public int m_iPosX = 0;
		public int m_iPosY = 0;
		public Direction m_eDirection = Direction.UP;

		public Ground(int iPosX, int iPosY, Direction eDirection)
		{
			m_iPosX = iPosX;
			m_iPosY = iPosY;
			m_eDirection = eDirection;
		}
	}
}
