/*
 * Builds the Substation section of an SCL document: a fixed Substation "TEMPLATE" with voltage
 * level "3" (20 kV) and one bay "BAY", filled with LNode and ConductingEquipment elements taken
 * from the logical nodes of the IEDs already in the document. The second AddSubstationPart
 * overload then lays single-line-diagram data from a MIMICDecoder over that bay. It matches
 * decoded objects to equipment through a table linking Q-names to object types. It writes sxy
 * coordinates and esld attributes, adds terminals, connectivity nodes and busbar bays, and drops
 * equipment whose known name no object matches. CreateLNodes must run before the diagram pass,
 * because the equipment names it assigns are what that pass matches against. Both overloads call
 * SetNamespaceManager first, which sets the namespace URI, prefix and manager used by every
 * CreateElement call and XPath query here.
 */
using System;
using System.Collections;
using System.Xml;
using MIMIC;
namespace SCLFileGenerator
{	
	/// <summary>
	/// This class generates SCL substation part for SCL file
	/// </summary>
	public class SubstationPart : BasePart{		
		public SubstationPart()
		{
        }
		/// <summary>This method adds substation part to given SCL</summary>
		public bool AddSubstationPart(ref XmlDocument aTargetSCL)
		{
			bool success = false;
			string[] selectedNames = null;
			XmlElement referenceNode = null;
			XmlElement element = null;
			// Returns false and leaves the document unchanged when the document or its root
			// element is missing.
			if (aTargetSCL != null && aTargetSCL.DocumentElement != null)
			{
				//Create selectors 
				XmlElement scl = aTargetSCL.DocumentElement;
				// Must come before any CreateElement or XPath call below, since those read the
				// namespace URI, prefix and manager fields it sets.
				SetNamespaceManager(ref aTargetSCL, 2);				
				//<Substation>
				XmlElement substation = aTargetSCL.CreateElement("Substation", m_sTargetNameSpaceURI);
				substation.SetAttribute("name", "TEMPLATE");
				//Insert substation element before IED element
				selectedNames = new string[] { "IED" };
				referenceNode = XmlUtils.GetElement(ref scl, ref selectedNames, ref m_TargetNamespaceManager, ref m_sTargetNSPrefix);
				// XmlNode.InsertBefore appends when the reference node is null, so without an IED
				// element the Substation becomes the last child of the root.
				aTargetSCL.DocumentElement.InsertBefore(substation, referenceNode);
				//<VoltageLevel>
				XmlElement voltagelevel = aTargetSCL.CreateElement("VoltageLevel", m_sTargetNameSpaceURI);
				voltagelevel.SetAttribute("name", "3");
				substation.AppendChild(voltagelevel);
				//<Voltage>
				element = aTargetSCL.CreateElement("Voltage", m_sTargetNameSpaceURI);
				element.SetAttribute("multiplier", "k");
				element.SetAttribute("unit", "V");
				element.InnerText = "20";
				voltagelevel.AppendChild(element);
				//<Bay>
				XmlElement bay = aTargetSCL.CreateElement("Bay", m_sTargetNameSpaceURI);
				bay.SetAttribute("name", "BAY");
				voltagelevel.AppendChild(bay);
				// The result rests entirely on CreateLNodes, which returns true only if at least
				// one LDevice was found; the Substation subtree stays in the document even when it
				// returns false.
				success = CreateLNodes(ref aTargetSCL, ref bay);
			}
			return success;
		}

		/// <summary>This method adds substation part to given SCL</summary>
		public bool AddSubstationPart(ref XmlDocument aTargetSCL, MIMICDecoder MimicDecoder)
		{
			bool success = false;
			string[] selectedNames = null;
			XmlElement referenceNode = null;
			XmlElement element = null;
			if (aTargetSCL != null && aTargetSCL.DocumentElement != null)
			{
				//Create selectors 
				XmlElement scl = aTargetSCL.DocumentElement;
				SetNamespaceManager(ref aTargetSCL, 2);				
				//<Substation>
				XmlElement substation = aTargetSCL.CreateElement("Substation", m_sTargetNameSpaceURI);
				substation.SetAttribute("name", "TEMPLATE");
				//Insert substation element before IED element
				selectedNames = new string[] { "IED" };
				referenceNode = XmlUtils.GetElement(ref scl, ref selectedNames, ref m_TargetNamespaceManager, ref m_sTargetNSPrefix);
				aTargetSCL.DocumentElement.InsertBefore(substation, referenceNode);
				//<VoltageLevel>
				XmlElement voltagelevel = aTargetSCL.CreateElement("VoltageLevel", m_sTargetNameSpaceURI);
				voltagelevel.SetAttribute("name", "3");
				substation.AppendChild(voltagelevel);
				//<Voltage>
				element = aTargetSCL.CreateElement("Voltage", m_sTargetNameSpaceURI);
				element.SetAttribute("multiplier", "k");
				element.SetAttribute("unit", "V");
				element.InnerText = "20";
				voltagelevel.AppendChild(element);
				//<Bay>
				XmlElement bay = aTargetSCL.CreateElement("Bay", m_sTargetNameSpaceURI);
				bay.SetAttribute("name", "BAY");
				voltagelevel.AppendChild(bay);
				// The diagram overlay runs only when CreateLNodes succeeded; otherwise the method
				// returns false with the bare Substation skeleton already inserted.
				if (CreateLNodes(ref aTargetSCL, ref bay))
				{
					//SCL SLD extension 
					string schemaSxy = "http://www.iec.ch/61850/2003/SCLcoordinates";
					// Declares the sxy and esld namespaces on the root element; the coordinate and
					// symbol attributes and elements created below live in these namespaces.
					aTargetSCL.DocumentElement.SetAttribute("xmlns:sxy", schemaSxy);
					string schemaEsld = "http://www.sld.example/61850/2006/SCL_SLD";
					aTargetSCL.DocumentElement.SetAttribute("xmlns:esld", schemaEsld);
					ArrayList objectList = MimicDecoder.GetObjects();
					// Every step carries the target prefix, so the query finds ConductingEquipment
					// in each Substation/VoltageLevel/Bay under the root, in the target namespace.
					string src = "/" + this.m_sTargetNSPrefix + "SCL/" + 
						 this.m_sTargetNSPrefix + "Substation/" + 
						 this.m_sTargetNSPrefix + "VoltageLevel/" + 
						 this.m_sTargetNSPrefix + "Bay/" + 
						 this.m_sTargetNSPrefix + "ConductingEquipment";
					// virtual_obj tracks whether the current decoded object is virtual, and
					// virtual_conductingequipment does the same for the current equipment element;
					// in the second pass the two must agree for a match.
					bool virtual_obj=false,virtual_conductingequipment=false;
					// Copies are collected and appended only after the loop, so the node list is
					// not changed while it is being enumerated.
					ArrayList virtual_copies=new ArrayList();
					#region Look for virtual condition
					XmlNodeList list = aTargetSCL.SelectNodes(src, m_TargetNamespaceManager);
				    foreach(MIMICObject obj in objectList)
					{	virtual_obj=false;
						// Any exception while reading the attribute leaves the object treated as
						// non-virtual.
						try
						{
							if(obj.m_hAttributes!=null &&
								obj.m_hAttributes["virtual"]!=null &&
								obj.m_hAttributes["virtual"].ToString().ToLower()=="true")
								virtual_obj=true;
						}
						catch{}
						// For a virtual object, every equipment element whose name maps to the
						// object's type is deep-cloned, LNode children included, and flagged
						// virtual="true"; for example, a virtual object of type 1 yields a copy of
						// Q01.
						if(virtual_obj){//if it's a virtual obj
							XmlElement theCell=null;
							IEnumerator myEnumerator = list.GetEnumerator();
							while(myEnumerator.MoveNext())
							{
								theCell = (XmlElement) myEnumerator.Current;					
								string strName=theCell.GetAttribute("name");
								int cellID=0;
								// Name-to-type table, the inverse of GetConductingEquipmentName;
								// unknown names give 0, so they match only an object whose type is
								// 0.
								switch(strName)
								{
									case "Q01": cellID = 1; break;
									case "Q02": cellID = 2; break;
									case "Q3": cellID = 11; break;
									case "Q4": cellID = 12; break;
									case "Q5": cellID = 13; break;
									case "Q6": cellID = 14; break;
									case "Q7": cellID = 15; break;
									case "Q91": cellID = 21; break;
									case "Q92": cellID = 22; break;
									case "Q93": cellID = 23; break;
									case "Q94": cellID = 24; break;
									case "Q95": cellID = 25; break;
									case "Q96": cellID = 26; break;
									case "Q97": cellID = 27; break;
									case "Q98": cellID = 28; break;
									case "Q11": cellID = 41; break;
									case "Q12": cellID = 42; break;
									case "Q100": cellID = 31; break;
									case "Q101": cellID = 32; break;
									case "Q102": cellID = 33; break;
									case "Q103": cellID = 34; break;
									default: cellID = 0; break;
								}
								if(obj.m_byObjectType == cellID)
								{
									XmlNode copied_node=theCell.Clone();
									XmlAttribute attr=aTargetSCL.CreateAttribute("virtual");
									attr.Value="true";
									copied_node.Attributes.Append(attr);
									virtual_copies.Add(copied_node);
								}
							}
						}
					
					}
					// The copies land at the end of the bay, after all existing children.
					foreach(XmlElement vcell in virtual_copies)
					{
						bay.AppendChild(vcell);
					}
					#endregion
					//SLD symbol menu and other details
					XmlElement child = null;
					// Queried again so the virtual copies just appended take part in the second
					// pass.
					list = aTargetSCL.SelectNodes(src, m_TargetNamespaceManager);
					// Unmatched elements are removed only after enumeration, for the same reason
					// the copies were deferred.
					ArrayList remove_list=new ArrayList();					
					IEnumerator myEnumerator1 = list.GetEnumerator();
					// Every decoded diagram coordinate is multiplied by 3 before it is written;
					// for example, PlaceX 40 becomes x="120".
					int scale=3;					
					while(myEnumerator1.MoveNext())
					{
						child = (XmlElement) myEnumerator1.Current;					
						string strName=child.GetAttribute("name");						
						int cellID=0;						
						// Same table as the first pass; equipment with a name outside it keeps 0
						// and is left untouched, neither positioned nor removed.
						if (strName == "Q01") cellID = 1;
						else if (strName == "Q02") cellID = 2;
						else if (strName == "Q3") cellID = 11;
						else if (strName == "Q4") cellID = 12;
						else if (strName == "Q5") cellID = 13;
						else if (strName == "Q6") cellID = 14;
						else if (strName == "Q7") cellID = 15;
						else if (strName == "Q91") cellID = 21;
						else if (strName == "Q92") cellID = 22;
						else if (strName == "Q93") cellID = 23;
						else if (strName == "Q94") cellID = 24;
						else if (strName == "Q95") cellID = 25;
						else if (strName == "Q96") cellID = 26;
						else if (strName == "Q97") cellID = 27;
						else if (strName == "Q98") cellID = 28;
						else if (strName == "Q11") cellID = 41;
						else if (strName == "Q12") cellID = 42;
						else if (strName == "Q100") cellID = 31;
						else if (strName == "Q101") cellID = 32;
						else if (strName == "Q102") cellID = 33;
						else if (strName == "Q103") cellID = 34;
						#region looking for matched sld
						if(cellID!=0)
						{							
							bool object_match=false;
							// ground_pos is reset for each equipment element, so grounded
							// terminals are linked only within one piece of equipment.
							Ground ground_pos=null;
							virtual_conductingequipment=false;
							try
							{
								if(child.Attributes!=null &&
									child.Attributes["virtual"]!=null &&
									child.Attributes["virtual"].Value.ToLower()=="true")
									virtual_conductingequipment=true;
							}
							catch{}

							// An object matches when both its type and its virtual flag equal the
							// element's, so virtual copies take virtual objects and originals take
							// non-virtual ones; every matching object writes to the element, not
							// just the first.
							foreach(MIMICObject obj in objectList)
							{virtual_obj=false;
								try
								{
									if(obj.m_hAttributes!=null &&
										obj.m_hAttributes["virtual"]!=null &&
										obj.m_hAttributes["virtual"].ToString().ToLower()=="true")
										virtual_obj=true;
								}
								catch{}
								if(obj.m_byObjectType == cellID && virtual_conductingequipment==virtual_obj)
								{
									int pos_x = obj.m_ui16PlaceX * scale;
									int pos_y = obj.m_ui16PlaceY * scale; 
									// A later matching object overwrites these coordinates.
									child.SetAttribute("x", schemaSxy, pos_x.ToString());
									child.SetAttribute("y", schemaSxy, pos_y.ToString());
									// Set the attributes of the objects
									if (obj.m_hAttributes != null)
									{
										// All MIMIC attributes except id, type and virtual are
										// copied into the esld namespace; "master" holds a numeric
										// object type and is written as the equipment name, for
										// example "2" becomes "Q02".
										foreach (string key in obj.m_hAttributes.Keys)
									{
										if (key != "id" && key != "type" && key != "virtual")
											{
												if(key.ToLower()=="master")
												child.SetAttribute(key, schemaEsld, GetConductingEquipmentName(int.Parse(obj.m_hAttributes[key].ToString())));

												else
												child.SetAttribute(key, schemaEsld, obj.m_hAttributes[key].ToString());
											}
									}
									} 
									// A virtual element gets "_Slave" appended to its name, once
									// per matching object, so Q01 becomes Q01_Slave and stays
									// distinct from the original Q01.
									try
									{	if(child.Attributes!=null &&
											child.Attributes["virtual"]!=null &&
											child.Attributes["virtual"].Value=="true")
										{string new_name=child.Attributes["name"].Value+"_Slave";
											child.SetAttribute("name",new_name);
										}
									}
									catch{}
									// One Terminal is added per decoded node of the object, in the
									// object's node order.
									foreach (Node node in obj.m_aNodes)
									{
										string strNodeName = node.m_sNodeName;										
										XmlElement terminal = aTargetSCL.CreateElement("Terminal", m_sTargetNameSpaceURI);
										// Busbar nodes (names longer than 7 characters that start
										// with "Busbar") point into their own busbar bay:
										// "Busbar1/N1" gives connectivityNode
										// "TEMPLATE/3/Busbar1/N1", bayName "Busbar1" and cNodeName
										// "N1". All other nodes point into BAY.
										if (strNodeName.Length > 7 && strNodeName.Substring(0, 6) == "Busbar")
										terminal.SetAttribute("connectivityNode", "TEMPLATE/3/" + strNodeName);
										else
										terminal.SetAttribute("connectivityNode", "TEMPLATE/3/BAY/" + node.m_sNodeName);
										terminal.SetAttribute("substationName", "TEMPLATE");
										terminal.SetAttribute("voltageLevelName", "3");
										if (strNodeName.Length > 7 && strNodeName.Substring(0, 6) == "Busbar")
										{
											// The text before the first slash is the bay name and
											// the rest is the node name, matching the busbar bays
											// and their node names built at the end of the method.
											int slash_position=strNodeName.IndexOf("/", 0, strNodeName.Length);
											terminal.SetAttribute("bayName", strNodeName.Substring(0, slash_position));
											terminal.SetAttribute("cNodeName", strNodeName.Substring(slash_position+1, node.m_sNodeName.Length - slash_position-1));
										}
										else
										{
										terminal.SetAttribute("bayName", "BAY");											
										terminal.SetAttribute("cNodeName", strNodeName);
										}
										
										// Create a line between grounded terminals
										if (ground_pos != null && node.m_sNodeName == "grounded")
										{
											// Copy current position to ground_pos if it is zero
											if (ground_pos.m_iPosX == 0 || ground_pos.m_iPosY == 0){
												// If the recorded position has either coordinate at
												// 0, it is replaced by this node's coordinates
												// before the line is drawn.
												ground_pos.m_iPosX = node.m_iX;
												ground_pos.m_iPosY = node.m_iY;
											}
											// The first grounded node of an element only records
											// its position (else-branch below). Each later
											// grounded node gets a Private esld Line whose StopAt
											// points back at that recorded position, which draws
											// the grounded terminals as connected.
											XmlElement esldPrivate = aTargetSCL.CreateElement("Private", m_sTargetNameSpaceURI);
											esldPrivate.SetAttribute("type", "DRAVEVIO SLD");
											XmlElement line = aTargetSCL.CreateElement("esld", "Line", schemaEsld);
											XmlElement endpoint = aTargetSCL.CreateElement("esld", "StopAt", schemaEsld);
											pos_x = ground_pos.m_iPosX * scale;
											pos_y = ground_pos.m_iPosY * scale; 
											endpoint.SetAttribute("x", schemaSxy, pos_x.ToString());
											endpoint.SetAttribute("y", schemaSxy, pos_y.ToString());
											// The recorded ground is always created with
											// Direction.UP, so this writes "north".
											endpoint.SetAttribute("dir", schemaEsld, GetEsldDirection(ground_pos.m_eDirection));
											line.AppendChild(endpoint);
											esldPrivate.AppendChild(line);
											terminal.AppendChild(esldPrivate);
										}
										else if(node.m_sNodeName == "grounded")
										ground_pos = new Ground(node.m_iX, node.m_iY, Direction.UP);
										child.AppendChild(terminal);
									}
									object_match=true;
								}
							}
							// Equipment that no MIMIC object matched is queued for removal from
							// the bay.
							if(!object_match)
							remove_list.Add(child);
						}

						#endregion
					}
					#region Remove Not Matched SLD
					foreach(XmlElement vcell in remove_list)
					{
						// RemoveChild requires each queued element to be a direct child of bay.
						bay.RemoveChild(vcell);
					}
					#endregion
					#region Draw SLD from triangle symbol
					// A decoded triangle symbol becomes an extra in/out feeder, IFL1, with one
					// terminal on the triangle's node in BAY.
					Triangle triangle=MimicDecoder.GetTriangleSymbol();
					if(triangle!=null)
					{
						int pos_x=triangle.m_iPosX*scale;
						int pos_y=triangle.m_iPosY*scale;
						XmlElement equipment = aTargetSCL.CreateElement("ConductingEquipment", m_sTargetNameSpaceURI);
						equipment.SetAttribute("name", "IFL1");
						equipment.SetAttribute("desc", "in/out feeder");
						equipment.SetAttribute("type", "IFL");
						equipment.SetAttribute("x", schemaSxy, pos_x.ToString());
						equipment.SetAttribute("y", schemaSxy, pos_y.ToString());
						// Directions other than the four listed leave dir unset.
						if(triangle.m_eDirection==Direction.DOWN||
							triangle.m_eDirection==Direction.UP)
							equipment.SetAttribute("dir",schemaSxy,"vertical");
						else if(triangle.m_eDirection==Direction.LEFT||
							triangle.m_eDirection==Direction.RIGHT)
							equipment.SetAttribute("dir",schemaSxy,"horizontal");
						bay.AppendChild(equipment);
						XmlElement terminal = aTargetSCL.CreateElement("Terminal", m_sTargetNameSpaceURI);
						terminal.SetAttribute("connectivityNode", "TEMPLATE/3/BAY/" + triangle.m_Node.m_sNodeName);
						terminal.SetAttribute("substationName", "TEMPLATE");
						terminal.SetAttribute("voltageLevelName", "3");
						terminal.SetAttribute("bayName", "BAY");
						terminal.SetAttribute("cNodeName", triangle.m_Node.m_sNodeName);
						equipment.AppendChild(terminal);
					}
					#endregion
					#region Draw Connectivity Nodes
					ArrayList nodes_all=MimicDecoder.GetNodes();
					ArrayList ground_array=MimicDecoder.GetGroundSymbols();
					bool has_ground_symbol=false;
					// Each non-grounded node becomes an unpositioned ConnectivityNode in BAY; all
					// grounded nodes collapse into one, written only for the first grounded node.
					foreach(Node node_item in nodes_all)
					if(node_item.m_sNodeName!="grounded")
					{
						XmlElement cnode = aTargetSCL.CreateElement("ConnectivityNode", m_sTargetNameSpaceURI);
						cnode.SetAttribute("name", node_item.m_sNodeName);					
						cnode.SetAttribute("pathName", "TEMPLATE/3/BAY/" + node_item.m_sNodeName);
						bay.AppendChild(cnode);
					}else if(!has_ground_symbol)
					{
						XmlElement cnode = aTargetSCL.CreateElement("ConnectivityNode", m_sTargetNameSpaceURI);
						cnode.SetAttribute("name", node_item.m_sNodeName);						
						cnode.SetAttribute("pathName", "TEMPLATE/3/BAY/" + node_item.m_sNodeName);
						try
						{
						// The grounded node takes the position and compass direction of the first
						// decoded ground symbol, scaled by 3. Without ground symbols it uses its
						// own coordinates, unless both are 0.
						if(ground_array!=null && ground_array.Count>0)
						{
							int pos_x=((Ground)ground_array[0]).m_iPosX*scale;
							int pos_y=((Ground)ground_array[0]).m_iPosY*scale;
							cnode.SetAttribute("x",schemaSxy,pos_x.ToString());
							cnode.SetAttribute("y",schemaSxy,pos_y.ToString());
							switch(((Ground)ground_array[0]).m_eDirection)
							{
								case Direction.UP:
									cnode.SetAttribute("dir",schemaEsld,"north");
									break;
								case Direction.DOWN:
									cnode.SetAttribute("dir",schemaEsld,"south");
									break;
								case Direction.LEFT:
									cnode.SetAttribute("dir",schemaEsld,"west");
									break;
								case Direction.RIGHT:
									cnode.SetAttribute("dir",schemaEsld,"east");
									break;
							}
						}else if(node_item.m_iX!=0 || node_item.m_iY!=0)
						{
							int pos_x=node_item.m_iX*scale;
							int pos_y=node_item.m_iY*scale;
							cnode.SetAttribute("x",schemaSxy,pos_x.ToString());
							cnode.SetAttribute("y",schemaSxy,pos_y.ToString());
						}
						}catch{}
						// An exception while positioning is swallowed; the node is still appended
						// and later grounded nodes are still skipped.
						bay.AppendChild(cnode);
						has_ground_symbol=true;
					}
					#endregion
					#region Draw Busbar
					///And also export the busbars esld extension.
					ArrayList busbar_array=MimicDecoder.GetBusbars();
					if(busbar_array!=null)
					foreach(Busbar busbar_item in busbar_array)
					{
						// Each busbar gets its own Bay directly under the voltage level, named
						// after the busbar; this is the bayName that busbar terminals refer to.
						XmlElement busbarbay = aTargetSCL.CreateElement("Bay", m_sTargetNameSpaceURI);
						busbarbay.SetAttribute("name", busbar_item.m_sBusbarName);
						voltagelevel.AppendChild(busbarbay);
						foreach(Node node_item in busbar_item.m_aNodes)
						{
								XmlElement cnode = aTargetSCL.CreateElement("ConnectivityNode", m_sTargetNameSpaceURI);
								// Node names have the form "bay/node": the text after the first
								// slash becomes the name, and pathName keeps the full name, so
								// "Busbar1/N1" gives name "N1" and pathName
								// "TEMPLATE/3/Busbar1/N1".
								int slash_position=node_item.m_sNodeName.IndexOf("/", 0, node_item.m_sNodeName.Length);
								cnode.SetAttribute("name", node_item.m_sNodeName.Substring(slash_position+1, node_item.m_sNodeName.Length - slash_position-1));					
								cnode.SetAttribute("pathName", "TEMPLATE/3/" + node_item.m_sNodeName);
								busbarbay.AppendChild(cnode);
						}
					}
					#endregion
					// Set only after every diagram section has run.
					success=true;
				}
			}
			return success;
		}
		/// <summary>
		/// Returns the conducting equipment name for the given object type.
		/// </summary>
		private string GetConductingEquipmentName(int iObjectType)
		{
			// Maps a MIMIC object type back to the equipment name that CreateLNodes assigns, the
			// inverse of the tables in AddSubstationPart; for example, 11 gives "Q3". Unknown
			// types give "".
			switch (iObjectType)
			{
				case 1: return "Q01";
				case 2: return "Q02";
				case 11: return "Q3";
				case 12: return "Q4";
				case 13: return "Q5";
				case 14: return "Q6";
				case 15: return "Q7";
				case 21: return "Q91";
				case 22: return "Q92";
				case 23: return "Q93";
				case 24: return "Q94";
				case 25: return "Q95";
				case 26: return "Q96";
				case 27: return "Q97";
				case 28: return "Q98";
				case 41: return "Q11";
				case 42: return "Q12";
				case 31: return "Q100";
				case 32: return "Q101";
				case 33: return "Q102";
				case 34: return "Q103";
			}
			return "";
		}
		private string GetEsldDirection(Direction dir)
		{
			// Maps a diagram direction to the compass word used for esld dir; any other value
			// gives "".
			switch(dir)
			{
				case Direction.DOWN: return "south";
				case Direction.UP: return "north";
				case Direction.RIGHT: return "east";
				case Direction.LEFT: return "west";
			}
			return "";
		}
		/// <summary>
		/// Fills the bay from the IEDs already in the document. Protection, measurement and similar
		/// LNs become bay-level LNodes, and switching-related LNs are grouped by inst into named
		/// ConductingEquipment elements.
		/// </summary>
		private bool CreateLNodes(ref XmlDocument aTargetSCL, ref XmlElement eBay)
		{
			bool rc = false;
			string src = null;
			string[] selectedNames = null;
			XmlElement referenceNode = null;
			// Switching devices whose inst has no fixed name are numbered from Q100 upward within
			// one call; Q100 to Q103 are also names the diagram pass maps to object types 31 to
			// 34.
			int unlistedNumber=100;
			if (aTargetSCL != null && eBay != null)
			{	
				string iedname = null;
				string ldinstname = null;
				//Get IED node
				src = "/" + m_sTargetNSPrefix + "SCL/" + m_sTargetNSPrefix + "IED";
				// Only IED elements directly under the root are visited.
				XmlNodeList nodeList = aTargetSCL.SelectNodes(src, m_TargetNamespaceManager);
				XmlElement node = null;
				IEnumerator myEnumerator = nodeList.GetEnumerator();
				while(myEnumerator.MoveNext())
				{
					node = (XmlElement) myEnumerator.Current;					
					// GetAttribute returns "" when an attribute is missing, so missing IED names,
					// LDevice insts or LN attributes are written as empty strings.
					iedname = node.GetAttribute("name");
					// Only the LDevices under the current IED are taken, under that IED's name.
					src = ".//" + m_sTargetNSPrefix + "LDevice";
					XmlNodeList ldNodeList = node.SelectNodes(src, m_TargetNamespaceManager);
					XmlElement ldnode = null;
					IEnumerator myEnumerator1 = ldNodeList.GetEnumerator();
					while(myEnumerator1.MoveNext())
					{
						ldnode = (XmlElement) myEnumerator1.Current;
						ldinstname = ldnode.GetAttribute("inst");
						// Selects direct children whose element name begins with LN (so LN0 and
						// LN) and whose lnClass begins with one of the listed strings.
						src = m_sTargetNSPrefix + "*[starts-with(name(),'LN') and " +
							"(starts-with(@lnClass,'LLN0') or starts-with(@lnClass,'P') or starts-with(@lnClass,'RB') or starts-with(@lnClass,'M') or starts-with(@lnClass,'RFUF') or starts-with(@lnClass,'RDRE') or starts-with(@lnClass,'QVVR') or starts-with(@lnClass,'GGIO') or starts-with(@lnClass,'SIMG'))]" ;
						XmlNodeList lNodeList = ldnode.SelectNodes(src, m_TargetNamespaceManager);
						XmlElement lnode = null, logicalNode = null;
						IEnumerator myEnumerator2 = lNodeList.GetEnumerator();
						while(myEnumerator2.MoveNext())
						{
							logicalNode = (XmlElement) myEnumerator2.Current;
							lnode = aTargetSCL.CreateElement("LNode", m_sTargetNameSpaceURI);
							lnode.SetAttribute("iedName", iedname);
							lnode.SetAttribute("ldInst", ldinstname);
							lnode.SetAttribute("lnClass", logicalNode.GetAttribute("lnClass"));
							// LN0 gets no prefix or lnInst attributes.
							if (logicalNode.Name != "LN0"){								
								lnode.SetAttribute("prefix", logicalNode.GetAttribute("prefix"));
								lnode.SetAttribute("lnInst", logicalNode.GetAttribute("inst"));
							}
							selectedNames = new string[] { "ConductingEquipment" };
							// Each LNode is inserted before the first ConductingEquipment so that
							// bay-level LNodes stay ahead of equipment; InsertBefore appends when
							// no equipment exists yet.
							referenceNode = XmlUtils.GetElement(ref eBay, ref selectedNames, ref m_TargetNamespaceManager, ref m_sTargetNSPrefix);
							eBay.InsertBefore(lnode, referenceNode);								
						}//while LN0Pequipments
						// Switching-related LNs; each is attached to a ConductingEquipment chosen
						// by its inst.
						src = m_sTargetNSPrefix + "LN[@lnClass = 'CSWI' or @lnClass = 'CILO' or starts-with(@lnClass,'RSYN') or starts-with(@lnClass,'RREC') or @lnClass = 'XCBR' or @lnClass = 'XSWI']";
						lNodeList = ldnode.SelectNodes(src, m_TargetNamespaceManager);
						XmlElement equipment=null;
						IEnumerator myEnumerator3 = lNodeList.GetEnumerator();
						string lninst=null,prefix=null;
						while(myEnumerator3.MoveNext())
						{
							logicalNode = (XmlElement) myEnumerator3.Current;
							lninst=logicalNode.GetAttribute("inst");
							prefix=logicalNode.GetAttribute("prefix");
							src = m_sTargetNSPrefix + "ConductingEquipment[" + m_sTargetNSPrefix + "LNode[@lnInst='" + lninst + "']]" ;
							// LNs that share an inst share one equipment element: CSWI inst 120
							// creates Q01, and a later XCBR inst 120 finds Q01 through its LNode
							// and is added to it. The search covers all of the bay's children, so
							// equipment created for earlier IEDs and LDevices is reused too.
							equipment = (XmlElement)eBay.SelectSingleNode(src,m_TargetNamespaceManager);
							// Support multiple breaker values to cope with new values from PCM600/CAP500
							if ((equipment == null) && ((lninst.Equals("120"))||(lninst.Equals("80"))||(lninst.Equals("70"))))
							{
							// 120, 80 and 70 count as one breaker: when no equipment holds the
							// exact inst, the other two are tried in the order shown, for example
							// inst 80 tries 120 and then 70.
							switch(lninst)
							{
								case "120":
									src = m_sTargetNSPrefix + "ConductingEquipment[" + m_sTargetNSPrefix + "LNode[@lnInst='80']]" ;
									equipment = (XmlElement)eBay.SelectSingleNode(src,m_TargetNamespaceManager);
									if (equipment == null){
										src = m_sTargetNSPrefix + "ConductingEquipment[" + m_sTargetNSPrefix + "LNode[@lnInst='70']]" ;
										equipment = (XmlElement)eBay.SelectSingleNode(src,m_TargetNamespaceManager);
									}
									break;
								case "80":
									src = m_sTargetNSPrefix + "ConductingEquipment[" + m_sTargetNSPrefix + "LNode[@lnInst='120']]" ;
									equipment = (XmlElement)eBay.SelectSingleNode(src,m_TargetNamespaceManager);
									if (equipment == null){
										src = m_sTargetNSPrefix + "ConductingEquipment[" + m_sTargetNSPrefix + "LNode[@lnInst='70']]" ;
										equipment = (XmlElement)eBay.SelectSingleNode(src,m_TargetNamespaceManager);
									}
									break;
								case "70":
									src = m_sTargetNSPrefix + "ConductingEquipment[" + m_sTargetNSPrefix + "LNode[@lnInst='80']]" ;
									equipment = (XmlElement)eBay.SelectSingleNode(src,m_TargetNamespaceManager);
									if (equipment == null){
										src = m_sTargetNSPrefix + "ConductingEquipment[" + m_sTargetNSPrefix + "LNode[@lnInst='120']]" ;
										equipment = (XmlElement)eBay.SelectSingleNode(src,m_TargetNamespaceManager);
									}
									break;
								}
							}
							if ((equipment == null) && ((lninst.Equals("121"))||(lninst.Equals("71"))))
							{
							// 121 and 71 are likewise treated as the same second breaker.
							switch(lninst)
							{
								case "121":
									src = m_sTargetNSPrefix + "ConductingEquipment[" + m_sTargetNSPrefix + "LNode[@lnInst='71']]" ;
									equipment = (XmlElement)eBay.SelectSingleNode(src,m_TargetNamespaceManager);
									break;
								case "71":	
									src = m_sTargetNSPrefix + "ConductingEquipment[" + m_sTargetNSPrefix + "LNode[@lnInst='121']]" ;
									equipment = (XmlElement)eBay.SelectSingleNode(src,m_TargetNamespaceManager);
									break;
								}
							}
							if (equipment == null)
							{
								equipment = aTargetSCL.CreateElement("ConductingEquipment", m_sTargetNameSpaceURI);
								// Fixed inst-to-name table; these names are what the diagram pass
								// maps to MIMIC object types, for example inst 122 gives Q3, which
								// is type 11.
								if (lninst.Equals("120")||(lninst.Equals("80"))||(lninst.Equals("70")))
								{
									equipment.SetAttribute("name", "Q01");
									equipment.SetAttribute("desc", "Circuit Breaker 1");									
								}
								else if (lninst.Equals("121")||(lninst.Equals("71")))
								{
									equipment.SetAttribute("name", "Q02");
									equipment.SetAttribute("desc", "Circuit Breaker 2");		
								}
								else if (lninst.Equals("122"))
								{
									equipment.SetAttribute("name", "Q3");
									equipment.SetAttribute("desc", "Disconnector 1");
								}
								else if (lninst.Equals("123"))
								{
									equipment.SetAttribute("name", "Q4");
									equipment.SetAttribute("desc", "Disconnector 2");
								}
								else if (lninst.Equals("124"))
								{
									equipment.SetAttribute("name", "Q5");
									equipment.SetAttribute("desc", "Disconnector 3");
								}
								else if (lninst.Equals("125"))
								{
									equipment.SetAttribute("name", "Q6");
									equipment.SetAttribute("desc", "Disconnector 4");
								}
								else if (lninst.Equals("126"))
								{
									equipment.SetAttribute("name", "Q7");
									equipment.SetAttribute("desc", "Disconnector 5");
								}
								else if (lninst.Equals("127"))
								{
									equipment.SetAttribute("name", "Q91");
									equipment.SetAttribute("desc", "Switch Controller 1");
								}
								else if (lninst.Equals("128"))
								{
									equipment.SetAttribute("name", "Q92");
									equipment.SetAttribute("desc", "Switch Controller 2");
								}
								else if (lninst.Equals("129"))
								{
									equipment.SetAttribute("name", "Q93");
									equipment.SetAttribute("desc", "Switch Controller 3");
								}
								else if (lninst.Equals("130"))
								{
									equipment.SetAttribute("name", "Q94");
									equipment.SetAttribute("desc", "Switch Controller 4");
								}
                                else if (lninst.Equals("131"))
                                {
                                    equipment.SetAttribute("name", "Q95");
                                    equipment.SetAttribute("desc", "Switch Controller 5");
                                }
								else if (lninst.Equals("132")) 
								{
									equipment.SetAttribute("name", "Q96");
									equipment.SetAttribute("desc", "Switch Controller 6");
								}
								else if (lninst.Equals("133"))
								{
									equipment.SetAttribute("name", "Q97");
									equipment.SetAttribute("desc", "Switch Controller 7");
								}
								else if (lninst.Equals("134"))
								{
									equipment.SetAttribute("name", "Q98");
									equipment.SetAttribute("desc", "Switch Controller 8");
								}
								else if (lninst.Equals("139"))
								{
									equipment.SetAttribute("name", "Q11");
									equipment.SetAttribute("desc", "Three state disconnector 1");
								}
								else if (lninst.Equals("140"))
								{
									equipment.SetAttribute("name", "Q12");
									equipment.SetAttribute("desc", "Three state disconnector 2");
								}
								else 
								{
									// Any other inst takes the next Q number and advances the
									// counter.
									equipment.SetAttribute("name", "Q"+unlistedNumber.ToString());
									equipment.SetAttribute("desc", "Switching device");
									unlistedNumber++;
								}
									// The type comes from the upper-cased LN prefix and the inst.
									// DCO, DCO3, ESW or ESW3 give DIS; a CB prefix or inst 80, 70
									// or 71 gives CBR. Anything else, including inst 120 or 121
									// under another prefix, gets an empty type. Only the LN that
									// creates the equipment sets it.
									string target_type=prefix.ToUpper();
								if(target_type.Equals("DCO")||
									target_type.Equals("DCO3")||
									target_type.Equals("ESW")||
									target_type.Equals("ESW3"))
									equipment.SetAttribute("type", "DIS");
								else
								if(target_type.Equals("CB")||
									lninst.Equals("80")||
									lninst.Equals("70")||
									lninst.Equals("71"))
								equipment.SetAttribute("type", "CBR");
								else
									equipment.SetAttribute("type","");

								// New equipment is appended at the end of the bay, after the
								// bay-level LNodes.
								eBay.AppendChild(equipment);
							}
							// Each switching LN ends here as an LNode, carrying its inst and
							// prefix, under the equipment found or created for it.
							if (equipment != null)
							{
								lnode = aTargetSCL.CreateElement("LNode", m_sTargetNameSpaceURI);
								lnode.SetAttribute("iedName", iedname);
								lnode.SetAttribute("ldInst", ldinstname);
								lnode.SetAttribute("lnClass", logicalNode.GetAttribute("lnClass"));								
								lnode.SetAttribute("lnInst", logicalNode.GetAttribute("inst"));
								lnode.SetAttribute("prefix", prefix);
								equipment.AppendChild(lnode);
							}
						}//while LN CSWI XCBR XSWI
						// Set once per LDevice, so the method returns true whenever some IED holds
						// at least one LDevice, even if no LN matched.
						rc = true;
					}//while LDevice
				}//while IED nodes
			}
			return rc;
		}
	}
}
