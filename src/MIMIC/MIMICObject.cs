using System;
using System.Collections;

namespace MIMIC
{
	/// <summary>
	/// A drawing object of the single line diagram, such as a breaker or a disconnector.
	/// </summary>
	public class MIMICObject
	{
		/// <summary>
		/// Object type number, matched against the conducting equipment names (1 is Q01).
		/// </summary>
		public byte m_byObjectType = 0;
		public UInt16 m_ui16PlaceX = 0;
		public UInt16 m_ui16PlaceY = 0;
		/// <summary>
		/// Attribute name to value, both strings.
		/// </summary>
		public Hashtable m_hAttributes = new Hashtable();
		/// <summary>
		/// Node objects of the terminals of the object.
		/// </summary>
		public ArrayList m_aNodes = new ArrayList();
	}
}
