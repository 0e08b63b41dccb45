using System;
using System.Collections;
using System.Xml;

namespace MIMIC
{
	/// <summary>
	/// Reads a single line diagram ("mimic") file and holds its drawing objects, connectivity
	/// nodes, ground symbols, busbars and feeder triangle, each list in file order.
	/// </summary>
	public class MIMICDecoder
	{
		private ArrayList m_aObjects = new ArrayList();
		private ArrayList m_aNodes = new ArrayList();
		private ArrayList m_aGroundSymbols = new ArrayList();
		private ArrayList m_aBusbars = new ArrayList();
		private Triangle m_Triangle = null;

		/// <summary>
		/// Loads the mimic file and decodes every element under its root.
		/// </summary>
		/// <param name="sFilePath">File path of the mimic file.</param>
		public MIMICDecoder(string sFilePath)
		{
			XmlDocument dMimic = new XmlDocument();
			dMimic.Load(sFilePath);

			foreach (XmlNode nChild in dMimic.DocumentElement.ChildNodes)
			{
				XmlElement eChild = nChild as XmlElement;
				if (eChild == null)
					continue;
				switch (eChild.Name)
				{
					case "Object":
						MIMICObject obj = new MIMICObject();
						obj.m_byObjectType = Byte.Parse(eChild.GetAttribute("type"));
						obj.m_ui16PlaceX = Convert.ToUInt16(ReadInt(eChild, "x"));
						obj.m_ui16PlaceY = Convert.ToUInt16(ReadInt(eChild, "y"));
						// Everything but the place is kept under its own name, type included.
						foreach (XmlAttribute atdAttribute in eChild.Attributes)
							if (atdAttribute.Name != "x" && atdAttribute.Name != "y")
								obj.m_hAttributes[atdAttribute.Name] = atdAttribute.Value;
						ReadNodes(eChild, obj.m_aNodes);
						m_aObjects.Add(obj);
						break;
					case "Node":
						m_aNodes.Add(ReadNode(eChild));
						break;
					case "Busbar":
						Busbar busbar = new Busbar();
						busbar.m_sBusbarName = eChild.GetAttribute("name");
						ReadNodes(eChild, busbar.m_aNodes);
						m_aBusbars.Add(busbar);
						break;
					case "Ground":
						m_aGroundSymbols.Add(new Ground(ReadInt(eChild, "x"), ReadInt(eChild, "y"), ReadDirection(eChild)));
						break;
					case "Triangle":
						m_Triangle = new Triangle();
						m_Triangle.m_iPosX = ReadInt(eChild, "x");
						m_Triangle.m_iPosY = ReadInt(eChild, "y");
						m_Triangle.m_eDirection = ReadDirection(eChild);
						m_Triangle.m_Node = ReadNode((XmlElement)eChild.SelectSingleNode("Node"));
						break;
				}
			}
		}

		/// <summary>
		/// Returns the drawing objects as MIMICObject items.
		/// </summary>
		public ArrayList GetObjects()
		{
			return m_aObjects;
		}

		/// <summary>
		/// Returns the connectivity nodes of the diagram as Node items; "grounded" is the earth node.
		/// </summary>
		public ArrayList GetNodes()
		{
			return m_aNodes;
		}

		/// <summary>
		/// Returns the ground symbols as Ground items.
		/// </summary>
		public ArrayList GetGroundSymbols()
		{
			return m_aGroundSymbols;
		}

		/// <summary>
		/// Returns the busbars as Busbar items.
		/// </summary>
		public ArrayList GetBusbars()
		{
			return m_aBusbars;
		}

		/// <summary>
		/// Returns the feeder triangle, or null when the diagram has none.
		/// </summary>
		public Triangle GetTriangleSymbol()
		{
			return m_Triangle;
		}

		/// <summary>
		/// Adds the Node children of an element to the list.
		/// </summary>
		private static void ReadNodes(XmlElement eParent, ArrayList aNodes)
		{
			foreach (XmlElement eNode in eParent.SelectNodes("Node"))
				aNodes.Add(ReadNode(eNode));
		}

		private static Node ReadNode(XmlElement eNode)
		{
			Node node = new Node();
			node.m_sNodeName = eNode.GetAttribute("name");
			node.m_iX = ReadInt(eNode, "x");
			node.m_iY = ReadInt(eNode, "y");
			return node;
		}

		/// <summary>
		/// Returns the integer value of an attribute, 0 when the attribute is missing.
		/// </summary>
		private static int ReadInt(XmlElement eElement, string sName)
		{
			string sValue = eElement.GetAttribute(sName);
			return sValue == "" ? 0 : int.Parse(sValue);
		}

		private static Direction ReadDirection(XmlElement eElement)
		{
			return (Direction)Enum.Parse(typeof(Direction), eElement.GetAttribute("dir"));
		}
	}
}
