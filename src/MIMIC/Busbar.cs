using System.Collections;

namespace MIMIC
{
	/// <summary>
	/// A busbar of the single line diagram with its connectivity nodes.
	/// </summary>
	public class Busbar
	{
		public string m_sBusbarName = null;
		/// <summary>
		/// Node objects of the busbar, named "busbar name/node name".
		/// </summary>
		public ArrayList m_aNodes = new ArrayList();
	}
}
