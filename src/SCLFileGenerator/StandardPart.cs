/*
 * Builds a target SCL document from a source SCL document that holds standard logical nodes, then
 * adjusts its header, IED, LN0, data sets, report controls and type templates. AddStandardPart is
 * called once per source. On an empty target it copies the whole source through CopySCLDocument.
 * On later calls it imports only the LNs, their data sets and report controls (through
 * AddDataSets), and the type templates the target lacks. The Set*, Add* and Inject* methods then
 * edit the merged target with the target prefix and m_TargetNamespaceManager. Across calls the
 * instance keeps the namespace prefixes, URIs and managers from BasePart, plus the list of
 * LNodeType ids already placed in the target; Reset clears the prefixes, URIs and that list.
 */
using System;
using System.Collections;
using System.Xml;

namespace SCLFileGenerator
{
	/// <summary>
	/// This class is used to create the standard part of the SCL file. 
	/// </summary>
	public class StandardPart : BasePart
	{
		/// <summary>
		/// Placeholder text inside the sAddr of a NamPlt DAI; AddStandardPart replaces it with the
		/// last character of the source Header id.
		/// </summary>
		private const string REPLACE_VERSION = "versionnumber of the functionblock";
		/// <summary>
		/// Token in the LPHD PhyNam sAddr that SetLPHDPhysicalName replaces with "NA".
		/// </summary>
		private const string REPLACE_IED = "IED";
		/// <summary>
		/// Ids of LNodeTypes already in the target. CopySCLDocument seeds it from the copied
		/// document, and the merge branch of AddStandardPart adds to it, so an id already present
		/// is never imported a second time.
		/// </summary>
		private ArrayList m_AddedLNodeTypes = new ArrayList();

		public StandardPart()
		{
		}
		/// <summary>
		/// Reset the object 
		/// </summary>
		public void Reset()
		{
			// Clears the prefixes, URIs and added LNodeType ids. Without calling it between two
			// separate target documents, ids left from the previous target would suppress
			// LNodeType imports into the new one.
			m_sSourceNSPrefix = "";
			m_sTargetNSPrefix = "";
			m_sSourceNameSpaceURI = "";
			m_sTargetNameSpaceURI = "";
			m_AddedLNodeTypes.Clear();
		}
		/// <summary>
		/// Add standard logic nodes to the specific type part
		/// </summary>
		/// <param name="aTargetSCL">The created SCL</param>
		/// <param name="aSourceSCL">SCL with the standard nodes</param>
		/// <param name="nlLNDOIs">List with the nodes to be added</param>
		/// <returns></returns>
		public string AddStandardPart(ref XmlDocument aTargetSCL, ref XmlDocument aSourceSCL, ref XmlNodeList nlLNDOIs)
		{
			string sVersion = null;
			XmlElement eLDevice = null;
			XmlElement eLogicalNode = null;
			XmlElement eNewLN = null;
			XmlElement eDataTypeTemplates = null;
			XmlElement eLNodeType = null;
			XmlElement eNewLNodeType = null;
			XmlElement eNewDOType = null;
			XmlElement eNewEnumType = null;
			XmlElement eDOI = null;
			XmlElement eNewDOI = null;
			XmlElement eLastChild = null;
			XmlAttribute atdNamePltTargetAdr = null;
			XmlAttribute atdNameSourceAdr = null;
			XmlNodeList nlLogicalNodes = null;
			XmlNodeList nlDOTypes = null;
			XmlNodeList nlDataTypeTemplates = null;
			string sNodeID = null;
			string sSource = null;
			string sTarget = "";
			string sSourceVersion = "";
			string sPrefix = "";
			int nInst = 0;
			// If either document is null nothing is changed and null is returned, because sVersion
			// stays unset.
			if (aTargetSCL != null && aSourceSCL != null)
			{
				// Get parameters
				m_sSourceNSPrefix = "";
				// The source prefix and URI are cleared before SetNamespaceManager is called with
				// 1 on the source; every source query below relies on the prefix and
				// m_SourceNamespaceManager that call leaves behind.
				m_sSourceNameSpaceURI  = "";
				// The namespace of the source file is fixed.
				SetNamespaceManager(ref aSourceSCL, 1);
				// Get file version from source file
				sSource = m_sSourceNSPrefix + "SCL/" + m_sSourceNSPrefix + "Header/@id";
				// The source Header id becomes the return value; if the attribute is missing, null
				// is returned.
				XmlAttribute atdSourceVersion = (XmlAttribute)aSourceSCL.SelectSingleNode(sSource,m_SourceNamespaceManager);
				if (atdSourceVersion != null)
				{
					sVersion = atdSourceVersion.Value;
				}

				// A target with no first child has not received any source yet, so the first
				// branch copies the whole document; any other target takes the merge branch below.
				XmlNode nSCL = aTargetSCL.FirstChild;
				if (nSCL == null)
				{
					// Names the element GetElement looks for inside each LN; its result is the
					// point the new DOIs are inserted before, and a null result makes InsertBefore
					// append them at the end.
					string[] sLastChildPathArr = {"DOI"};

					// Not one imported yet. Add the complete part
					// Copy the SCL document
					CopySCLDocument(ref aTargetSCL ,ref aSourceSCL);

					sSource = "/" + m_sTargetNSPrefix + "SCL/" + m_sTargetNSPrefix + "IED/" + m_sTargetNSPrefix + "AccessPoint/" +
						m_sTargetNSPrefix + "Server/" + m_sTargetNSPrefix + "LDevice/"
						+ m_sTargetNSPrefix + "LN";
					// The LNs selected here are the copies that now sit in the target, so the DOIs
					// are added to those copies and not to the source.
					nlLogicalNodes = aTargetSCL.SelectNodes(sSource,m_TargetNamespaceManager);
					if (nlLogicalNodes != null)
					{
						//Go through the added logical nodes
						IEnumerator ienum11 = nlLogicalNodes.GetEnumerator();
						ienum11.Reset();
						while (ienum11.MoveNext()) 
						{
							eLogicalNode = (XmlElement)ienum11.Current;
							if (eLogicalNode != null)
							{
								eLastChild = XmlUtils.GetElement(ref eLogicalNode, ref sLastChildPathArr,ref m_TargetNamespaceManager,ref m_sTargetNSPrefix);
								// Update the DOIs
								IEnumerator ienum12 = nlLNDOIs.GetEnumerator();
								ienum12.Reset();
								while (ienum12.MoveNext())
								{
									eDOI = (XmlElement)ienum12.Current;
									// Each DOI in nlLNDOIs is imported anew for every LN, so with
									// 3 LNs and 2 DOIs, 6 DOI elements are inserted.
									eNewDOI = (XmlElement)aTargetSCL.ImportNode(eDOI,true);
									// Update versionnumber
									if (eNewDOI.GetAttribute("name").CompareTo("NamPlt") == 0)
									{
										sTarget = m_sTargetNSPrefix + "DAI/@sAddr";
										// Only the first DAI of the NamPlt DOI that has an sAddr
										// attribute is looked at.
										atdNamePltTargetAdr = (XmlAttribute) eNewDOI.SelectSingleNode(sTarget,m_TargetNamespaceManager);
										sSource = m_sSourceNSPrefix + "SCL/" + m_sSourceNSPrefix + "Header/@id";
										atdNameSourceAdr = (XmlAttribute)aSourceSCL.SelectSingleNode(sSource,m_SourceNamespaceManager);
										if (atdNamePltTargetAdr!=null && atdNameSourceAdr!=null)
										{
											sTarget = atdNamePltTargetAdr.Value;
											sSourceVersion = atdNameSourceAdr.Value;
											// An empty Header id is treated as "0", so that
											// Substring below does not get a negative start.
											if (sSourceVersion.Length < 1)
												sSourceVersion = "0";

											// Only the last character of the version is used. For
											// example, the Header id "1.4" replaces the
											// placeholder with "4", and an empty id replaces it
											// with "0".
											sTarget = sTarget.Replace(REPLACE_VERSION,sSourceVersion.Substring(sSourceVersion.Length-1));
											atdNamePltTargetAdr.Value = sTarget;
										}
									}
									// InsertBefore keeps the DOIs in list order, each placed ahead
									// of the same reference element.
									eLogicalNode.InsertBefore(eNewDOI,eLastChild);
								}
							}
						}
					}

				}
				else 
				{
					// Build LDevice
					sSource = "/" + m_sTargetNSPrefix + "SCL/" + m_sTargetNSPrefix + "IED/" + m_sTargetNSPrefix + "AccessPoint/" +
						m_sTargetNSPrefix + "Server/" + m_sTargetNSPrefix + "LDevice";
					// Used for glueing the new LN document nodes to the original one
					eLDevice = (XmlElement)aTargetSCL.SelectSingleNode(sSource,m_TargetNamespaceManager);
					// Build LogicalNode
					sSource = "/" + m_sSourceNSPrefix + "SCL/" + m_sSourceNSPrefix + "IED/" + m_sSourceNSPrefix + "AccessPoint/" +
						m_sSourceNSPrefix + "Server/" + m_sSourceNSPrefix + "LDevice/" + 
						m_sSourceNSPrefix + "LN";
					// The LNs come from the source here. The LDevice found above is the first one
					// in the target, and every imported LN is attached to it.
					nlLogicalNodes = aSourceSCL.SelectNodes(sSource,m_SourceNamespaceManager);
					// If the target has no LDevice, or the source has no LN, no LN is imported,
					// but the type templates below are still merged.
					if (eLDevice != null && nlLogicalNodes != null && nlLogicalNodes.Count > 0)
					{
						string[] sLastChildPathArr = {"DOI"};

						IEnumerator ienum11 = nlLogicalNodes.GetEnumerator();
						ienum11.Reset();
						while (ienum11.MoveNext()) 
						{
							eNewLN = (XmlElement)ienum11.Current;
							if (eNewLN != null)
							{
								// ImportNode makes a deep copy owned by the target document, so
								// the source LN itself is left unchanged.
								eLogicalNode = (XmlElement)aTargetSCL.ImportNode(eNewLN,true);
								eLastChild = XmlUtils.GetElement(ref eLogicalNode, ref sLastChildPathArr,ref m_TargetNamespaceManager,ref m_sTargetNSPrefix);
								
								// Update the DOIs
								IEnumerator ienum12 = nlLNDOIs.GetEnumerator();
								ienum12.Reset();
								while (ienum12.MoveNext())
								{
									eDOI = (XmlElement)ienum12.Current;
									eNewDOI = (XmlElement)aTargetSCL.ImportNode(eDOI,true);
									// Update version number
									if (eNewDOI.GetAttribute("name").CompareTo("NamPlt") == 0)
									{
										sTarget = m_sTargetNSPrefix + "DAI/@sAddr";
										atdNamePltTargetAdr = (XmlAttribute) eNewDOI.SelectSingleNode(sTarget,m_TargetNamespaceManager);
										sSource = m_sSourceNSPrefix + "SCL/" + m_sSourceNSPrefix + "Header/@id";
										atdNameSourceAdr = (XmlAttribute) aSourceSCL.SelectSingleNode(sSource,m_SourceNamespaceManager);
										if (atdNamePltTargetAdr!=null && atdNameSourceAdr!=null)
										{
											sTarget = atdNamePltTargetAdr.Value;
											sSourceVersion = atdNameSourceAdr.Value;
											if (sSourceVersion.Length < 1)
												sSourceVersion = "0";
											// Same version rule as in the first branch: only the
											// last character of the source Header id, or "0" when
											// it is empty.
											sTarget = sTarget.Replace(REPLACE_VERSION,sSourceVersion.Substring(sSourceVersion.Length-1));
											atdNamePltTargetAdr.Value = sTarget;
										}
									}
									eLogicalNode.InsertBefore(eNewDOI,eLastChild);
								}
								// The LN is attached before AddDataSets runs; the data sets are
								// added to the LN0 of the target, not to the LN itself.
								eLDevice.AppendChild(eLogicalNode);
								sNodeID = eLogicalNode.GetAttribute("lnClass");
                                if (sNodeID != null)
                                {
                                    // int.Parse throws if the inst attribute is absent or not an
                                    // integer, so each imported LN needs a numeric inst. The same
                                    // value is passed as both old and new instance, so the FCDAs
                                    // keep their lnInst.
                                    nInst = int.Parse(eLogicalNode.GetAttribute("inst"));
                                    sPrefix = eLogicalNode.GetAttribute("prefix");
                                    // Add the data sets and report controls of the node into LN0
                                    AddDataSets(ref aTargetSCL, ref aSourceSCL, nInst, nInst, sNodeID, sPrefix);
                                }
							}
						}
					}
					// Build logical nodes data type templates
					sSource = "/" + m_sTargetNSPrefix + "SCL/" + m_sTargetNSPrefix + "DataTypeTemplates";
					// If the target has no DataTypeTemplates, no LNodeType, DOType or EnumType is
					// merged.
					eDataTypeTemplates = (XmlElement)aTargetSCL.SelectSingleNode(sSource,m_TargetNamespaceManager);
					if (eDataTypeTemplates != null)
					{
						// Build LNodeTypes
						sSource = "/" + m_sSourceNSPrefix + "SCL/" + m_sSourceNSPrefix + "DataTypeTemplates/" 
							+ m_sSourceNSPrefix + "LNodeType[@lnClass != 'LLN0']";
						// LLN0 types are skipped on purpose, so the target keeps the LLN0 type it
						// already has.
						nlDataTypeTemplates = aSourceSCL.SelectNodes(sSource,m_SourceNamespaceManager);
						if (nlDataTypeTemplates != null && nlDataTypeTemplates.Count > 0)
						{
							string[] sLastDTTArr = {"DOType", "EnumType"};
							// The element GetElement returns for the names DOType and EnumType is
							// the insertion point, which keeps the new LNodeTypes ahead of it.
							eLastChild = XmlUtils.GetElement(ref eDataTypeTemplates, ref sLastDTTArr,ref m_TargetNamespaceManager,ref m_sTargetNSPrefix);
							IEnumerator ienum21 = nlDataTypeTemplates.GetEnumerator();
							ienum21.Reset();
							while (ienum21.MoveNext()) 
							{
								eNewLNodeType = (XmlElement)ienum21.Current;
								if (eNewLNodeType != null)
								{
									sNodeID = eNewLNodeType.GetAttribute("id");
									// An id already listed is skipped. For example, if the first
									// import copied the type "X_PTOC", the same id in a second
									// source is not added again.
									if (m_AddedLNodeTypes.IndexOf(sNodeID) < 0)
									{
										m_AddedLNodeTypes.Add(sNodeID);
										eLNodeType = (XmlElement)aTargetSCL.ImportNode(eNewLNodeType,true);
										eDataTypeTemplates.InsertBefore(eLNodeType,eLastChild);
									}
								}
							}
						}

						// Build DOTypes
						sSource = "/" + m_sSourceNSPrefix + "SCL/" + m_sSourceNSPrefix + "DataTypeTemplates/" 
							+ m_sSourceNSPrefix + "DOType";
						nlDOTypes = aSourceSCL.SelectNodes(sSource,m_SourceNamespaceManager);
						if (nlDOTypes != null && nlDOTypes.Count > 0)
						{
							string[] sLastDTTArr = {"EnumType"};
							// DOTypes are inserted before the element GetElement returns for
							// EnumType, and null makes them go at the end.
							eLastChild = XmlUtils.GetElement(ref eDataTypeTemplates, ref sLastDTTArr,ref m_TargetNamespaceManager,ref m_sTargetNSPrefix);
							IEnumerator ienum22 = nlDOTypes.GetEnumerator();
							ienum22.Reset();
							while (ienum22.MoveNext()) 
							{
								eNewDOType = (XmlElement)ienum22.Current;
								if (eNewDOType != null)
								{
									sTarget = string.Format(m_sTargetNSPrefix + "DOType[@id='{0}']",eNewDOType.GetAttribute("id"));
									// DOTypes are deduplicated by asking the target for an
									// existing DOType with the same id, not by using
									// m_AddedLNodeTypes.
									if (eDataTypeTemplates.SelectSingleNode(sTarget,m_TargetNamespaceManager) == null)
										eDataTypeTemplates.InsertBefore(aTargetSCL.ImportNode(eNewDOType,true),eLastChild);
								}
							}
						}

						// Build EnumTypes
						sSource = "/" + m_sSourceNSPrefix + "SCL/" + m_sSourceNSPrefix + "DataTypeTemplates/" 
							+ m_sSourceNSPrefix + "EnumType";
						nlDataTypeTemplates = aSourceSCL.SelectNodes(sSource,m_SourceNamespaceManager);
						if (nlDataTypeTemplates != null && nlDataTypeTemplates.Count > 0)
						{
							// Go through the enumerations
							IEnumerator ienum23 = nlDataTypeTemplates.GetEnumerator();
							ienum23.Reset();
							while (ienum23.MoveNext()) 
							{
								eNewEnumType = (XmlElement)ienum23.Current;
								if (eNewEnumType != null)
								{
									sTarget = string.Format(m_sSourceNSPrefix + "EnumType[@id='{0}']",eNewEnumType.GetAttribute("id"));
									// Passing null as the reference node appends each new EnumType
									// as the last child of DataTypeTemplates, when the query finds
									// none with that id.
									if (eDataTypeTemplates.SelectSingleNode(sTarget,m_TargetNamespaceManager) == null)
										eDataTypeTemplates.InsertBefore(aTargetSCL.ImportNode(eNewEnumType,true),null);
								}
							}
						}
					}
				}
			}
			// The version is returned from both branches, so callers get the Header id of the
			// source on the first import and on every later one.
			return sVersion;
		}

		/// <summary>
		/// Coppy SCL document into new SCL
		/// </summary>
		/// <param name="aTargetSCL">The created SCL</param>
		/// <param name="aSourceSCL">SCL with the standard nodes</param>
		/// <returns></returns>
		private bool CopySCLDocument(ref XmlDocument aTargetSCL, ref XmlDocument aSourceSCL)
		{
			// Deep-clones the source root into the empty target. The target's namespace manager is
			// then set, the toolID of the Header is overwritten, and the LNodeType ids of the copy
			// are recorded. It returns false only when a document is null.
			bool bSuccess = false;
			XmlElement eHeader = null;
            XmlNodeList nlLNodeTypes = null;
			string sID = null;
			string sSource = null;

			if (aTargetSCL != null && aSourceSCL != null)
			{
				// clone root element
				XmlNode nClonedNode = aTargetSCL.ImportNode(aSourceSCL.DocumentElement.Clone(), true);
				// AppendChild works only because the target has no root yet; the caller reaches
				// this method only when FirstChild is null.
				aTargetSCL.AppendChild(nClonedNode);
                
                // From here on the target prefix and m_TargetNamespaceManager are valid; both the
                // remaining queries and the merge branch of later AddStandardPart calls use them.
                SetNamespaceManager(ref aTargetSCL, 2);
				sSource = "/" + m_sTargetNSPrefix + "SCL/" + m_sTargetNSPrefix + "Header[@toolID]";
				eHeader =(XmlElement) aTargetSCL.SelectSingleNode(sSource,m_TargetNamespaceManager);
				// Only a Header that already has a toolID gets the value of m_sToolID; a Header
				// without it is left unchanged.
				if (eHeader != null && eHeader.HasAttribute("toolID"))
				{
					eHeader.SetAttribute("toolID",m_sToolID);
				}

                sSource = "/" + m_sTargetNSPrefix + "SCL/" + m_sTargetNSPrefix + "DataTypeTemplates/" + m_sTargetNSPrefix + "LNodeType";
                nlLNodeTypes = aTargetSCL.SelectNodes(sSource, m_TargetNamespaceManager);
                // Every LNodeType id of the copied document is recorded, so that a later merge
                // does not duplicate them.
                foreach (XmlElement eLNodeType in nlLNodeTypes)
                {
                    sID = eLNodeType.GetAttribute("id");
                    if (m_AddedLNodeTypes.IndexOf(sID) < 0)
                        m_AddedLNodeTypes.Add(sID);
                }
				bSuccess = true;
			}
			return bSuccess;
		}
		/// <summary>
		/// Adds the data sets into created SCL. The needed data sets are specified in parameter
		/// </summary>
		/// <param name="aTargetSCL"></param>
		/// <param name="aSourceSCL"></param>
		/// <param name="iOldInst"></param>
		/// <param name="iNewInst"></param>
		/// <param name="sLNClass"></param>
		/// <param name="sPrefix"></param>
		/// <returns></returns>
		private bool AddDataSets(ref XmlDocument aTargetSCL, ref XmlDocument aSourceSCL, int iOldInst, int iNewInst, 
			string sLNClass, string sPrefix)
		{
			bool bSucceed = false;
			XmlElement eReportControl = null;
			XmlElement eNewDataSet = null;
			XmlElement eNewFCDA = null;
			XmlElement eFCDA = null;
			XmlElement eLN0 = null;
			XmlElement eLN0LastChild = null;
			XmlNodeList nlFCDAs = null;
			int iPosition = 1;
			string sName = null;
			string sReportPath = null;
			string[] sLastChildArr = {"ReportControl","DOI"};
			string[] sLastChildPathArr = {"DOI"};

			// Copies, from the source LN0, the DataSets that contain FCDAs for one LN (class,
			// instance and prefix), and the ReportControls bound to those sets, into the target
			// LN0. The DataSets are probed by position 1 to 8. With a null argument or no target
			// LN0 nothing changes.
			if (aTargetSCL != null && aSourceSCL != null && sLNClass != null)
			{
                sReportPath = "/" + m_sTargetNSPrefix + "SCL/" + m_sTargetNSPrefix + "IED/" + m_sTargetNSPrefix + "AccessPoint/" +
                m_sTargetNSPrefix + "Server/" + m_sTargetNSPrefix + "LDevice/" + m_sTargetNSPrefix +
                "LN0";
				// Only the first LN0 in the target is used, so all data sets are gathered in that
				// one LN0.
				eLN0 =(XmlElement) aTargetSCL.SelectSingleNode(sReportPath,m_TargetNamespaceManager);
				// Check all the DataSets
				if (eLN0 != null)
				{
					// Source DataSets are probed by position, 1 to 8 only.
					for(;iPosition<9 ;iPosition++)
					{
						sReportPath = "/" + m_sSourceNSPrefix + "SCL/" + m_sSourceNSPrefix + "IED/" + m_sSourceNSPrefix + "AccessPoint/" +
							m_sSourceNSPrefix + "Server/" + m_sSourceNSPrefix + "LDevice/" + 
							m_sSourceNSPrefix + "LN0/" + m_sSourceNSPrefix  + "DataSet[{0}]/" +
							m_sSourceNSPrefix + "FCDA[@lnClass='{1}' and @lnInst='{2}' and @prefix='{3}']";
						// For example, DataSet position 2, class "PTOC", instance 1 and prefix ""
						// give DataSet[2]/FCDA[@lnClass='PTOC' and @lnInst='1' and @prefix='']. In
						// XPath an FCDA without a prefix attribute does not match @prefix=''.
						sReportPath = string.Format(sReportPath,iPosition,sLNClass,iOldInst,sPrefix);
						nlFCDAs = aSourceSCL.SelectNodes(sReportPath,m_SourceNamespaceManager);
						if (nlFCDAs != null && nlFCDAs.Count > 0)
						{
							// Get name of DataSet
							sReportPath = "/" + m_sSourceNSPrefix + "SCL/" + m_sSourceNSPrefix + "IED/" + m_sSourceNSPrefix + "AccessPoint/" +
								m_sSourceNSPrefix + "Server/" + m_sSourceNSPrefix + "LDevice/" + 
								m_sSourceNSPrefix + "LN0/" + m_sSourceNSPrefix  + "DataSet[{0}]/@name";
							sReportPath = string.Format(sReportPath,iPosition);
							// The name is read only for positions that have matching FCDAs, so the
							// DataSet at that position exists.
							sName = aSourceSCL.SelectSingleNode(sReportPath,m_SourceNamespaceManager).Value;
							if (sName != null)
							{
								// Check if the DataSet already exists
								eNewDataSet = (XmlElement) eLN0.SelectSingleNode(string.Format(m_sSourceNSPrefix + "DataSet[@name='{0}']",sName),m_SourceNamespaceManager);
								if (eNewDataSet == null)
								{
									//else create a new DataSet and add it to the LN0
									eNewDataSet = aTargetSCL.CreateElement("DataSet",m_sTargetNameSpaceURI);
									eNewDataSet.SetAttribute("name",sName);  
									// A new DataSet goes before the element GetElement returns for
									// ReportControl or DOI, which keeps the data sets ahead of
									// them in LN0.
									eLN0LastChild = XmlUtils.GetElement(ref eLN0, ref sLastChildArr,ref m_TargetNamespaceManager,ref m_sTargetNSPrefix);
									eLN0.InsertBefore(eNewDataSet,eLN0LastChild);
								}
								if (eNewDataSet != null)
								{
									IEnumerator ienum1 = nlFCDAs.GetEnumerator();
									ienum1.Reset();
									while (ienum1.MoveNext())
									{
										eFCDA = (XmlElement)ienum1.Current;
										if (eFCDA != null)
										{
											// Clone the FCDA element and add it to the DataSet element
											eNewFCDA = (XmlElement) aTargetSCL.ImportNode(eFCDA,true);
											// lnInst is overwritten with iNewInst, which lets the
											// copied FCDA point at a renumbered instance;
											// AddStandardPart passes the same number for both.
											eNewFCDA.SetAttribute("lnInst",iNewInst.ToString());
											eNewDataSet.AppendChild(eNewFCDA);
										}
									}
								}
								// If the source element doesn't have an corresponding report control element, create it
								sReportPath = string.Format(m_sTargetNSPrefix + "ReportControl[@datSet='{0}']",sName);
								// A ReportControl for this data set is copied only if the target
								// LN0 has none yet, so repeated calls for the same set add it
								// once.
								if (eLN0.SelectSingleNode(sReportPath,m_TargetNamespaceManager) == null)
								{
									sReportPath = "/" + m_sSourceNSPrefix + "SCL/" + m_sSourceNSPrefix + "IED/" + m_sSourceNSPrefix + "AccessPoint/" +
									m_sSourceNSPrefix + "Server/" + m_sSourceNSPrefix + "LDevice/" + 
									m_sSourceNSPrefix + "LN0/" + m_sSourceNSPrefix  + "ReportControl[@datSet='{0}']";
									sReportPath = string.Format(sReportPath,sName);
									// If the source has no ReportControl for the set, the DataSet
									// is added without one.
									eReportControl = (XmlElement) aSourceSCL.SelectSingleNode(sReportPath,m_SourceNamespaceManager);
									if (eReportControl != null)
									{
										eLN0LastChild = XmlUtils.GetElement(ref eLN0, ref sLastChildPathArr,ref m_TargetNamespaceManager,ref m_sTargetNSPrefix);
										eLN0.InsertBefore(aTargetSCL.ImportNode(eReportControl,true) ,eLN0LastChild);
									}
								}
							}
						}
					}
				}
			}
			return bSucceed;
		}

		/// <summary>
		/// Set the validation attributes into SCL
		/// </summary>
		/// <param name="dSCLDocument"></param>
		/// <param name="sSchemaLocation"></param>
		/// <returns></returns>
		internal bool SetValidationAttributes(ref XmlDocument dSCLDocument, string sSchemaLocation)
		{
			bool bCompleted = false;
			// Writes the default namespace, the xsi namespace and xsi:schemaLocation on the root
			// element. sSchemaLocation is joined directly with "SCL.xsd", so it has to end with
			// its own separator, e.g. "schemas/" gives "schemas/SCL.xsd".
			if (dSCLDocument != null && dSCLDocument.DocumentElement != null)
			{
				dSCLDocument.DocumentElement.SetAttribute("xmlns" ,"http://www.iec.ch/61850/2003/SCL");
				dSCLDocument.DocumentElement.SetAttribute("xmlns:xsi" ,"http://www.w3.org/2001/XMLSchema-instance");
				// schemaLocation is set in the XML Schema instance namespace, so it is written as
				// xsi:schemaLocation and not as a plain attribute.
				dSCLDocument.DocumentElement.SetAttribute("schemaLocation", "http://www.w3.org/2001/XMLSchema-instance", "http://www.iec.ch/61850/2003/SCL " + sSchemaLocation + "SCL.xsd");
				bCompleted = true;
			}
			return bCompleted;
		}

        /// <summary>
        /// Set the validation attributes into SCL
        /// </summary>
        /// <param name="dSCLDocument"></param>
        /// <param name="sSchemaLocation"></param>
        /// <returns></returns>
        internal bool InjectValidationAttributes(ref XmlDocument dSCLDocument, string sSchemaLocation, string schemaVersion)
        {
            bool bCompleted = false;
            if (dSCLDocument != null && dSCLDocument.DocumentElement != null)
            {
                // The comparison ignores case. Any other value, null included, falls into the else
                // branch and gets the same namespace that SetValidationAttributes writes.
                if (string.Compare(schemaVersion, "2006", true) == 0)
                {
                    dSCLDocument.DocumentElement.SetAttribute("xmlns", "http://www.iec.ch/61850/2006/SCL");
                    dSCLDocument.DocumentElement.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
                    dSCLDocument.DocumentElement.SetAttribute("schemaLocation", "http://www.w3.org/2001/XMLSchema-instance", "http://www.iec.ch/61850/2006/SCL " + sSchemaLocation + "SCL.xsd");
                }
                else
                {
                    dSCLDocument.DocumentElement.SetAttribute("xmlns", "http://www.iec.ch/61850/2003/SCL");
                    dSCLDocument.DocumentElement.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
                    dSCLDocument.DocumentElement.SetAttribute("schemaLocation", "http://www.w3.org/2001/XMLSchema-instance", "http://www.iec.ch/61850/2003/SCL " + sSchemaLocation + "SCL.xsd");
                }

                bCompleted = true;
            }
            return bCompleted;
        }

		/// <summary>
		/// Sets header and ied attribute
		/// </summary>
		/// <param name="dSCLDocument"></param>
		/// <param name="sHeaderId"></param>
		/// <param name="sVersion"></param>
		/// <param name="sIEDName"></param>
		/// <param name="sIEDType"></param>
		/// <param name="sIEDConfigVersion"></param>
		/// <returns></returns>
		internal bool SetHeaderAndIEDAttribute(ref XmlDocument dSCLDocument, string sHeaderId, string sVersion, 
			string sIEDName, string sIEDType, string sIEDConfigVersion)
		{
			bool bCompleted = false;
			XmlElement eHeader ;
			string sPath;

			if (dSCLDocument != null && dSCLDocument.DocumentElement != null)
			{
				// Only the first Header and the first IED directly under SCL are updated. The
				// result is true whenever a root exists, even if neither element was found.
				sPath = "/" + m_sTargetNSPrefix + "SCL/" + m_sTargetNSPrefix + "Header" ;
				eHeader = (XmlElement)dSCLDocument.SelectSingleNode(sPath,m_TargetNamespaceManager);
				if ( eHeader != null )
				{
					eHeader.SetAttribute("id",sHeaderId);
					eHeader.SetAttribute("version",sVersion);
				}
				sPath = "/" + m_sTargetNSPrefix + "SCL/" + m_sTargetNSPrefix + "IED"; 
				eHeader = (XmlElement)dSCLDocument.SelectSingleNode(sPath,m_TargetNamespaceManager);
				if ( eHeader != null )
				{
					eHeader.SetAttribute("name",sIEDName);
					eHeader.SetAttribute("type",sIEDType);
					eHeader.SetAttribute("configVersion",sIEDConfigVersion);
					// The manufacturer is a fixed value and does not come from any parameter.
					eHeader.SetAttribute("manufacturer","DRAVEVIO");
					
				}
				bCompleted = true;
			}
			return bCompleted;
		}

        /// <summary>
        /// Add inputs into LLN0 logical node
        /// </summary>
        /// <param name="aTargetSCL">Target SCL</param>
        /// <param name="nlLLN0DOIs">List with the LLN0 inputs</param>
        /// <returns></returns>
        internal bool SetLLN0DOIs(ref XmlDocument aTargetSCL, ref XmlNodeList nlLLN0DOIs)
		{
			bool bSucceeded = false;
			string sPath = null;
			XmlElement eLN0 = null;
			XmlElement eDOI = null;
			XmlElement eLN0LastChild = null;
			string[] sLastChildPath = {"DOI"};

			// Imports each DOI into the first LN0 of the target, placed before the element
			// GetElement returns for DOI. It returns false when there is no LN0.
			if (aTargetSCL != null && nlLLN0DOIs != null)
			{
                sPath = "/" + m_sTargetNSPrefix + "SCL/" + m_sTargetNSPrefix + "IED/" + m_sTargetNSPrefix + "AccessPoint/" +
                m_sTargetNSPrefix + "Server/" + m_sTargetNSPrefix + "LDevice/" + m_sTargetNSPrefix + "LN0";
				eLN0 = (XmlElement) aTargetSCL.SelectSingleNode(sPath,m_TargetNamespaceManager);
				if (eLN0 != null)
				{
					eLN0LastChild = XmlUtils.GetElement(ref eLN0, ref sLastChildPath,ref m_TargetNamespaceManager,ref m_sTargetNSPrefix);
					IEnumerator ienum1 = nlLLN0DOIs.GetEnumerator();
					ienum1.Reset();
					while (ienum1.MoveNext())
					{
						eDOI = (XmlElement) ienum1.Current;
						if (eDOI != null)
							eLN0.InsertBefore(aTargetSCL.ImportNode(eDOI,true),eLN0LastChild);
					}
					bSucceeded = true;
				}
			}
			return bSucceeded;
		}

        /// <summary>
        /// Add inputs into logical nodes
        /// </summary>
        /// <param name="aTargetSCL"></param>
        /// <param name="nlLNDOs"></param>
        /// <param name="bLLN0"></param>
        /// <returns></returns>
        internal bool SetLNDOs(ref XmlDocument aTargetSCL, ref XmlNodeList nlLNDOs, bool bLLN0)
		{
			bool bSucceeded = false;
			string sPath = null;
			XmlNodeList nlLNTypes = null;
			XmlElement eLNodeType = null;
			XmlElement eDO = null;
			XmlElement eLastChild = null;
			string[] sLastChildPathArr = {"DO"};

			if (aTargetSCL != null && nlLNDOs != null)
			{
                // bLLN0 selects either the LLN0 types or all other types. For example, with 3
                // non-LLN0 LNodeTypes and 2 DOs, a false flag adds 6 DO elements.
                sPath = "/" + m_sTargetNSPrefix + "SCL/" + m_sTargetNSPrefix + "DataTypeTemplates/" +
                m_sTargetNSPrefix + "LNodeType" + "[@lnClass " + (bLLN0 ? " = " : " != ") + "'LLN0']";
				nlLNTypes = aTargetSCL.SelectNodes(sPath,m_TargetNamespaceManager);
				IEnumerator ienum1 = nlLNTypes.GetEnumerator();
				ienum1.Reset();
				while (ienum1.MoveNext()) 
				{
					eLNodeType = (XmlElement)ienum1.Current;
					if (eLNodeType != null)
					{
						// Each LNodeType gets its own insertion point, so the DOs go before the
						// element GetElement returns for DO in that type, in list order.
						eLastChild = XmlUtils.GetElement(ref eLNodeType, ref sLastChildPathArr,ref m_TargetNamespaceManager,ref m_sTargetNSPrefix);
						IEnumerator ienum2 = nlLNDOs.GetEnumerator();
						ienum2.Reset();
						while (ienum2.MoveNext())
						{
							eDO = (XmlElement) ienum2.Current;
							if (eDO != null)
								eLNodeType.InsertBefore(aTargetSCL.ImportNode(eDO,true),eLastChild);
						}
						// The result is true only if at least one LNodeType matched; an empty
						// selection returns false.
						bSucceeded = true;
					}
				}
			}
			return bSucceeded;
		}
		/// <summary>
		/// Set datasets for LLN0 logic nodes
		/// </summary>
		/// <param name="aTargetSCL"></param>
		/// <param name="nlLLN0FCDAs"></param>
		/// <returns></returns>
		internal bool SetLLN0FCDAs(ref XmlDocument aTargetSCL , ref XmlNodeList nlLLN0FCDAs)
		{
			bool bSucceeded = false;
			string sPath = null;
			XmlElement eLN0 = null;
			XmlElement eDataSet = null;
			XmlElement eDataSetLastChild = null;
			XmlElement eFCDA = null;
			string[] sLastChildPathArr = {"DataSet","ReportControl","DOI"};

			if (aTargetSCL != null && nlLLN0FCDAs != null)
			{
                sPath = "/" + m_sTargetNSPrefix + "SCL/" + m_sTargetNSPrefix + "IED/" + m_sTargetNSPrefix + "AccessPoint/" +
					m_sTargetNSPrefix + "Server/" + m_sTargetNSPrefix + "LDevice/" + m_sTargetNSPrefix + "LN0";
				eLN0 = (XmlElement) aTargetSCL.SelectSingleNode(sPath,m_TargetNamespaceManager);
				if (eLN0 != null)
				{
					// Get dataset element for measured data
					sPath = m_sTargetNSPrefix + "DataSet[@name='StatUrg']";
					// All given FCDAs go into a single data set named StatUrg, which is created on
					// first use.
					eDataSet = (XmlElement) eLN0.SelectSingleNode(sPath,m_TargetNamespaceManager);
					// If not exist create a new one
					if (eDataSet == null)
					{
						eDataSet = aTargetSCL.CreateElement("DataSet",m_sTargetNameSpaceURI);
						eDataSet.SetAttribute("name","StatUrg"); 
						// A new StatUrg is placed before the element GetElement returns for
						// DataSet, ReportControl or DOI, which keeps it ahead of them in LN0.
						eDataSetLastChild = XmlUtils.GetElement(ref eLN0, ref sLastChildPathArr,ref m_TargetNamespaceManager,ref m_sTargetNSPrefix);
						eLN0.InsertBefore(eDataSet,eDataSetLastChild);
					}
					if (eDataSet != null)
					{
						IEnumerator ienum1 = nlLLN0FCDAs.GetEnumerator();
						ienum1.Reset();
						while (ienum1.MoveNext())
						{
							eFCDA = (XmlElement) ienum1.Current;
							if (eFCDA != null)
								eDataSet.AppendChild(aTargetSCL.ImportNode(eFCDA,true));
						}
						bSucceeded = true;
					}
				}
			}
			return bSucceeded;
		}
        /// <summary>
        /// Set data types and enuranates to LLN0 nodes
        /// </summary>
        /// <param name="aTargetSCL"></param>
        /// <param name="nlDOTypesAndEnums"></param>
        /// <returns></returns>
        internal bool SetDOTypesAndEnumTypes(ref XmlDocument aTargetSCL, ref XmlNodeList nlDOTypesAndEnums)
		{
			bool bSucceeded = false;
			bool bDEL_simple = false;
			bool bDEL_limit = false;
			bool bWYE_simple = false;
			string sPath = null;
			XmlElement eDataTypeTemplates = null;
			XmlElement eDO = null;
			XmlElement eDOType = null;

			if ( aTargetSCL != null && nlDOTypesAndEnums != null)
			{
                sPath = "/" + m_sTargetNSPrefix + "SCL/" + m_sTargetNSPrefix  + "DataTypeTemplates";
				eDataTypeTemplates = (XmlElement) aTargetSCL.SelectSingleNode(sPath,m_TargetNamespaceManager);
				if (eDataTypeTemplates != null)
				{
					// Check if DEL_simple, DEL_limit or WYE_simple datatypes exist
					sPath = m_sTargetNSPrefix + "LNodeType/" + m_sTargetNSPrefix + "DO[@type='DEL_simple']";
					// Each flag records whether any LNodeType has a DO of that type; the types are
					// imported according to these flags.
					eDO = (XmlElement)eDataTypeTemplates.SelectSingleNode(sPath,m_TargetNamespaceManager);
					if (eDO != null)
						bDEL_simple = true;
					sPath = m_sTargetNSPrefix + "LNodeType/" + m_sTargetNSPrefix + "DO[@type='DEL_limit']";
					eDO = (XmlElement)eDataTypeTemplates.SelectSingleNode(sPath,m_TargetNamespaceManager);
					if (eDO != null)
						bDEL_limit = true;

					sPath = m_sTargetNSPrefix + "LNodeType/" + m_sTargetNSPrefix + "DO[@type='WYE_simple']";
					eDO = (XmlElement)eDataTypeTemplates.SelectSingleNode(sPath,m_TargetNamespaceManager);
					if (eDO != null)
						bWYE_simple = true;

					IEnumerator ienum1 = nlDOTypesAndEnums.GetEnumerator();
					ienum1.Reset();
					while (ienum1.MoveNext())
					{
						eDOType = (XmlElement) ienum1.Current;
						if (eDOType != null)
						{
							// When both DEL_simple and WYE_simple are in use, every given type is
							// imported, DEL_limit included, whether or not it is referenced.
							if (bDEL_simple && bWYE_simple)
								eDataTypeTemplates.AppendChild(aTargetSCL.ImportNode(eDOType,true));
							else
							{
								string sID = eDOType.GetAttribute("id");
								// Otherwise the three special ids are imported only when
								// referenced, and all other ids always. For example, with only
								// DEL_simple in use, DEL_simple is added and WYE_simple and
								// DEL_limit are skipped.
								if (sID.CompareTo("DEL_simple") == 0 ||
									sID.CompareTo("WYE_simple") == 0 ||
									sID.CompareTo("DEL_limit") == 0)
								{
									if (bDEL_simple && (sID.CompareTo("DEL_simple") == 0))
										eDataTypeTemplates.AppendChild(aTargetSCL.ImportNode(eDOType,true));
									else if (bWYE_simple && (sID.CompareTo("WYE_simple") == 0))
										eDataTypeTemplates.AppendChild(aTargetSCL.ImportNode(eDOType,true));
									else if (bDEL_limit && (sID.CompareTo("DEL_limit") == 0))
										eDataTypeTemplates.AppendChild(aTargetSCL.ImportNode(eDOType,true));
								}
								else
									eDataTypeTemplates.AppendChild(aTargetSCL.ImportNode(eDOType,true));
							}
						}
					}
					bSucceeded = true;
				}
			}
			return bSucceeded;
		}
		/// <summary>
		/// Set report controls into report controls element in ld0
		/// </summary>
		/// <param name="aTargetSCL"></param>
		/// <param name="hReportControls"></param>
		/// <returns></returns>
		internal bool SetReportControls(ref XmlDocument aTargetSCL, ref Hashtable hReportControls)
		{
			bool bSucceeded = false;
			bool bExist = false;
			string sPath = null;
			string sDataSetName = null;
			string sReportDataSet = null;
			XmlElement eLN0 = null;
			XmlElement eReport = null;
			XmlElement eLN0LastChild = null;
			XmlElement eDataSet = null;
			string[] sLastChildPathArr = {"DOI"};
			XmlNodeList nlDataSets = null;
			XmlNodeList nlReports = null;

			if (aTargetSCL != null && hReportControls != null)
			{
                sPath = "/" + m_sTargetNSPrefix + "SCL/" + m_sTargetNSPrefix + "IED/" + m_sTargetNSPrefix + "AccessPoint/" +
				m_sTargetNSPrefix + "Server/" + m_sTargetNSPrefix + "LDevice/" +
				m_sTargetNSPrefix + "LN0";

				eLN0 = (XmlElement) aTargetSCL.SelectSingleNode(sPath,m_TargetNamespaceManager);
				sPath = m_sTargetNSPrefix + "DataSet";
				// The DataSet and ReportControl lists are read once, before any insertion, and the
				// hashtable supplies the ReportControl for each data set name.
				nlDataSets = (eLN0 == null) ? null : eLN0.SelectNodes(sPath,m_TargetNamespaceManager);
				sPath = m_sTargetNSPrefix + "ReportControl";
				nlReports = (eLN0 == null) ? null : eLN0.SelectNodes(sPath,m_TargetNamespaceManager);
				if (eLN0 != null && nlDataSets != null && nlReports != null)
				{
					eLN0LastChild = XmlUtils.GetElement(ref eLN0, ref sLastChildPathArr,ref m_TargetNamespaceManager,ref m_sTargetNSPrefix);
					IEnumerator ienum1 = nlDataSets.GetEnumerator() ;
					ienum1.Reset();
					while (ienum1.MoveNext())
					{
						bExist = false;
						eDataSet = (XmlElement) ienum1.Current;
						if (eDataSet != null)
						{
							sDataSetName = eDataSet.GetAttribute("name");
							// Only data sets whose name is a key of hReportControls are looked at.
							// The value must be an XmlElement, because it is cast before import.
							if (hReportControls.ContainsKey(sDataSetName))
							{
								if (nlReports.Count != 0)
								{
									IEnumerator ienum2 = nlReports.GetEnumerator();
									ienum2.Reset();
									while (ienum2.MoveNext())
									{
										eReport = (XmlElement) ienum2.Current;
										if (eReport != null)
										{
											sReportDataSet = eReport.GetAttribute("datSet");
											// A ReportControl counts as present when its datSet
											// equals the name of the data set, compared with
											// ordinal CompareTo.
											if (sReportDataSet.CompareTo(sDataSetName) == 0)
												bExist = true;
										}
									}
								}
								if (!bExist)
									eLN0.InsertBefore(aTargetSCL.ImportNode((XmlElement)hReportControls[sDataSetName],true),eLN0LastChild);
							}

						}
					}
					bSucceeded = true;
				}
			}
			return bSucceeded;
		}
		/// <summary>
		/// Set language support
		/// </summary>
		/// <param name="dSCLDocument"></param>
		/// <returns></returns>
		internal bool SetLanguageSupport(ref XmlDocument dSCLDocument)
		{
			bool bSucceeded = false;
			string sPath = null;
		
			if (dSCLDocument != null && dSCLDocument.DocumentElement != null)
			{
				// The target namespace manager is set again here, so this method can run on a
				// document that no earlier call has used.
				SetNamespaceManager(ref dSCLDocument,2);
				// Selects every child of any LDevice whose name starts with "LN", which takes in
				// both LN0 and LN elements.
				sPath = "//" + m_sTargetNSPrefix + "LDevice/" +
					m_sTargetNSPrefix + "*[starts-with(name(),'LN')]";
				XmlNodeList nlLNList = dSCLDocument.SelectNodes(sPath,m_TargetNamespaceManager);
				XmlElement eDOI = null;
				string sLNType = null;
				string  sFunctionName = null;
				// Only the Val under DAI "d" of the Beh, Mod, Health and NamPlt DOIs is rewritten.
				sPath = m_sTargetNSPrefix + "DOI[@name='Beh' or @name='Mod' or @name='Health' or @name='NamPlt']/"
					 + m_sTargetNSPrefix + "DAI[@name='d']/"
					 + m_sTargetNSPrefix + "Val";

				foreach(XmlElement eLN in nlLNList)
				{
					sLNType = eLN.GetAttribute("lnType");
					XmlNodeList nlDaiNodeList = eLN.SelectNodes(sPath,m_TargetNamespaceManager);
					foreach(XmlElement eVal in nlDaiNodeList)
					{
						if (eVal.ParentNode != null)
						{
							// The Val sits under DAI, which sits under DOI, so two parent steps
							// reach the DOI whose name is used.
							eDOI = (XmlElement) eVal.ParentNode.ParentNode;
							sFunctionName = eDOI.GetAttribute("name");
							if(sFunctionName != null) sFunctionName = sFunctionName.ToUpper();
						}
						// For example, lnType "MyPTOC" and DOI "Mod" give the text "MyPTOC_MOD".
						eVal.InnerText = sLNType+"_"+sFunctionName;
					}
				}
				bSucceeded = true;
			}
			return bSucceeded;
		}
		/// <summary>
		/// Add logical nodes to LDevice
		/// </summary>
		/// <param name="dSCLDocument"></param>
		/// <param name="nlLNs"></param>
		/// <returns></returns>
		internal bool AddLNs(ref XmlDocument dSCLDocument, ref XmlNodeList nlLNs)
		{
			bool bSucceeded = false;
			string sPath = null;
			
			XmlElement eLastChild = null;
			string[] sLastChildPathArr = {"LN"};

			if (dSCLDocument != null && nlLNs != null && nlLNs.Count > 0)
			{
				// An empty or null list returns false before the target namespace manager is
				// reset.
				SetNamespaceManager(ref dSCLDocument,2);
				sPath = "//" + m_sTargetNSPrefix + "LDevice";
				
				// Get LDevice
				XmlElement eLDevice = (XmlElement) dSCLDocument.SelectSingleNode(sPath,m_TargetNamespaceManager);
				if (eLDevice != null)
				{
					// The first LDevice is used. The element GetElement returns for LN is the
					// insertion point, and null means the new LNs are appended.
					eLastChild = XmlUtils.GetElement(ref eLDevice, ref sLastChildPathArr,ref m_TargetNamespaceManager,ref m_sTargetNSPrefix);
					// Add logical nodes
					XmlElement eLN = null;
					IEnumerator ienum1 = nlLNs.GetEnumerator();
					while(ienum1.MoveNext())
					{
						eLN = (XmlElement) ienum1.Current;
						eLN = (XmlElement) (dSCLDocument.ImportNode(eLN,true));
						// Every LN goes before the same reference node, so the list order is kept.
						eLDevice.InsertBefore (eLN, eLastChild);
					}
					
					bSucceeded = true;
				}
				
			}
			return bSucceeded;
		}
		/// <summary>
		/// Add logical node types to DataTypeTemplates
		/// </summary>
		/// <param name="dSCLDocument"></param>
		/// <param name="nlLNodeTypes"></param>
		/// <returns></returns>
		internal bool AddLNodeTypes(ref XmlDocument dSCLDocument, ref XmlNodeList nlLNodeTypes)
		{
			bool bSucceeded = false;
			string sPath = null;
        
			XmlElement eLastChild = null;
			string[] sLastChildPathArr = {"LNodeType"};

			if (dSCLDocument != null && nlLNodeTypes != null && nlLNodeTypes.Count > 0)
			{
				SetNamespaceManager(ref dSCLDocument,2);
				sPath = "//" + m_sTargetNSPrefix + "DataTypeTemplates";
			
				// Get DataTypeTemplates
				XmlElement eDataTypeTemplates = (XmlElement) dSCLDocument.SelectSingleNode(sPath,m_TargetNamespaceManager);
				if (eDataTypeTemplates != null)
				{
					// The element GetElement returns for LNodeType is the anchor; each new type is
					// inserted directly after it.
					eLastChild = XmlUtils.GetElement(ref eDataTypeTemplates, ref sLastChildPathArr,ref m_TargetNamespaceManager,ref m_sTargetNSPrefix);
					// Add logical node types
					IEnumerator ienum1 = nlLNodeTypes.GetEnumerator();
					XmlElement eNode = null;
					while(ienum1.MoveNext())
					{
						eNode = (XmlElement) ienum1.Current;
						eNode = (XmlElement) (dSCLDocument.ImportNode(eNode,true));
						// Because each node goes right after the same anchor, the list order is
						// reversed: A then B gives anchor, B, A. With a null anchor, InsertAfter
						// puts each node at the start of DataTypeTemplates.
						eDataTypeTemplates.InsertAfter (eNode, eLastChild);
					}
					bSucceeded = true;
				}
			}
			return bSucceeded;
		}
		/// <summary>
		/// Adds the lnNs attribute to the name plates of the RFUF, QVVR and RFLO logical nodes
		/// </summary>
		/// <param name="dSCLDocument"></param>
		/// <returns></returns>
		internal bool AddDAIToNonStandardLNs(ref XmlDocument dSCLDocument)
		{
			bool bSucceeded = false;
			string sPath = null;
			
			if (dSCLDocument != null)
			{
				SetNamespaceManager(ref dSCLDocument,2);
				// Only NamPlt DOIs of LNs with class RFUF, QVVR or RFLO are changed.
				sPath = "//" + m_sTargetNSPrefix + "LN[@lnClass='RFUF' or @lnClass='QVVR' or @lnClass='RFLO']/" +
					m_sTargetNSPrefix + "DOI[@name='NamPlt']";
			
				// Get name plate DOIs
				XmlNodeList nNodeList = dSCLDocument.SelectNodes(sPath,m_TargetNamespaceManager);
				// If no such DOI exists, false is returned and nothing is added.
				if(nNodeList.Count > 0)
				{
					IEnumerator ienum = nNodeList.GetEnumerator();
					XmlElement eDOI = null;
					XmlElement eDAI = null;
					XmlElement eVal = null;
					while(ienum.MoveNext())
					{
						eDOI = (XmlElement) ienum.Current;
						// A new lnNs DAI with a fixed Val is appended to each DOI; each further
						// call appends another one.
						eDAI = dSCLDocument.CreateElement("DAI",m_sTargetNameSpaceURI);
						eDAI.SetAttribute("name","lnNs");
						eDAI.SetAttribute("valKind","Set");
						eDOI.AppendChild(eDAI);
						eVal = dSCLDocument.CreateElement("Val",m_sTargetNameSpaceURI);
						eVal.InnerText = "DRAVEVIO";
						eDAI.AppendChild(eVal);
					}
					bSucceeded = true;
				}
			}			
			return bSucceeded;
		}
        /// <summary>
        /// Set logical physical device name
        /// </summary>
        /// <param name="dSCLDocument"></param>
        /// <param name="sIEDType"></param>
        /// <returns></returns>
        internal bool SetLPHDPhysicalName(ref XmlDocument dSCLDocument, string sIEDType)
		{
			bool bSucceeded = false;
			string sPath = null;
			
			if (dSCLDocument != null)
			{
				SetNamespaceManager(ref dSCLDocument,2);
				// Only the first sAddr found under a PhyNam DOI of an LPHD LN is changed.
				sPath = "//" + m_sTargetNSPrefix + "LN[@lnClass='LPHD']/" +
					m_sTargetNSPrefix + "DOI[@name='PhyNam']/" +
					m_sTargetNSPrefix + "DAI/@sAddr";
			
				XmlAttribute atdSetPhyNam = (XmlAttribute)dSCLDocument.SelectSingleNode(sPath, m_TargetNamespaceManager);
                
				if (atdSetPhyNam != null)
				{
					// string.Replace is case-sensitive and replaces every occurrence, e.g.
					// "IED/PhyNam/IED" becomes "NA/PhyNam/NA". The result is false when no such
					// attribute exists.
					atdSetPhyNam.Value = atdSetPhyNam.Value.Replace(REPLACE_IED, "NA");
					bSucceeded = true;
				}
			}			
			return bSucceeded;
		}	
	}
}
