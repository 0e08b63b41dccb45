namespace MIMIC
{
	/// <summary>
	/// A connectivity node of the single line diagram, or the terminal of an object that
	/// connects to it.
	/// </summary>
	public class Node
	{
		public string m_sNodeName = null;
		public int m_iX = 0;
		public int m_iY = 0;
	}
}
