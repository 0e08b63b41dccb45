using System;
using System.Xml;
using System.Collections;

namespace SCLFileGenerator
{
	/// <summary>
	/// This class is responsible for generating the private xml chunks of the SCL file.
	/// Ieds can differ in inputs,outputs, user blocks as a result of which data set
	/// elements in iec61850 communication will be different.So this is the private part of the xml.
	/// </summary>
	public class PrivatePart : BasePart
	{

		public PrivatePart()
		{
		}

		/// <summary>	 			
		/// This function appends private element to SCL which contains all the Function objects
		/// 
		/// </summary>
		/// <param name="aTargetSCL"/>
		/// <param name="ePrivatePart"/>
		/// <returns></returns>		
		public bool AddPrivatePart(ref XmlDocument aTargetSCL,ref XmlElement ePrivatePart)
		{
			bool bSuccessStatus = false;
			XmlElement eIEDElement;
			string []sElements;
			XmlElement eAppendBeforeElement=null;
			string sXPath="";
			if(aTargetSCL!=null && ePrivatePart!=null)
			{
				// The namespace manager is rebuilt from the target document on every call, so the
				// prefix fields always reflect the document passed in.
				SetNamespaceManager(ref aTargetSCL,2);

				sXPath= "/"+m_sTargetNSPrefix+"SCL/"+m_sTargetNSPrefix+"IED";
				eIEDElement=(XmlElement)aTargetSCL.SelectSingleNode(sXPath,m_TargetNamespaceManager);
				if(eIEDElement!=null)
				{
					sElements=new string[]{"Services","AccessPoint"};
					// The private element is inserted before the first Services or AccessPoint
					// child, keeping schema order. If neither exists, InsertBefore with null
					// appends it at the end.
					eAppendBeforeElement = XmlUtils.GetElement(ref eIEDElement,ref sElements,ref m_TargetNamespaceManager,ref m_sTargetNSPrefix);
					eIEDElement.InsertBefore(
						aTargetSCL.ImportNode(ePrivatePart,true),
						eAppendBeforeElement);
					bSuccessStatus = true;
				}
			}

			return bSuccessStatus;
		}
		
		/// <summary>	 			
		/// This function Moves all the Objects from the source Private Xml(Import from Engineering Tool)
		/// to the target SCL File
		/// </summary>
		/// <param name="aTargetSCL"/>
		/// <param name="aSourcePrivate"/>
		/// <param name="bMenusEnabled"/>
		/// <param name="bParametersEnabled"/>
		/// <returns>Name of the PCMP to be added as Private type="DRAVEVIO_PCMObjectTypeName" 
		/// element to the SCL 2.1</returns>		
		public string AddPrivatePart(ref XmlDocument aTargetSCL,ref XmlDocument aSourcePrivate, bool bMenusEnabled, bool bParametersEnabled)
		{
			string sPCMObjectTypeName = null;
			string sXPath="";					
			if(aTargetSCL!=null && aSourcePrivate!=null)
			{
				// Both managers are refreshed. Later queries on the source document still use the
				// target manager, so the commonSA prefix must be declared on the target root.
				SetNamespaceManager(ref aSourcePrivate,1);
				SetNamespaceManager(ref aTargetSCL,2);


				XmlElement eIEDElement=null;
				//Get the IED Element			
				sXPath= "/"+m_sTargetNSPrefix+"SCL/"+m_sTargetNSPrefix+"IED";
				eIEDElement=(XmlElement)aTargetSCL.SelectSingleNode(sXPath,m_TargetNamespaceManager);
				if(eIEDElement!=null)
				{
					//If Private Type - "DRAVEVIO_CommonSA_FBDescription" does not exist, create one
					XmlElement eFBDescription=null;
					 sXPath=m_sTargetNSPrefix+"Private[@type='DRAVEVIO_CommonSA_FBDescription']";
					eFBDescription=(XmlElement)eIEDElement.SelectSingleNode(sXPath,m_TargetNamespaceManager);
					// <DRAVEVIO:Private type="DRAVEVIO_CommonSA_FBDescription">
					if(eFBDescription==null)
					{	
						// Creating the element in the target default namespace makes it match the
						// "local:Private" query on later calls, so the block is created only once
						// per IED.
						eFBDescription =aTargetSCL.CreateElement("Private",m_sTargetNameSpaceURI);						
						eFBDescription.SetAttribute("type","DRAVEVIO_CommonSA_FBDescription");
						
						XmlElement eAppendBeforeElement=null;
						//also this element has to be appended before AccessPoint
						string []sElements=new string[]{"AccessPoint"};
						eAppendBeforeElement = XmlUtils.GetElement(ref eIEDElement,ref  sElements,ref m_TargetNamespaceManager,ref m_sTargetNSPrefix);
						eIEDElement.InsertBefore(eFBDescription,eAppendBeforeElement);
												
					}

					// <DRAVEVIO:Private type="DRAVEVIO_CommonSA_FBDescription">
					//	<commonSA:SAObjects>
					XmlElement eSAObjects=null;
					XmlElement eObject=null;
					sXPath="commonSA:SAObjects";
					eSAObjects=(XmlElement)eFBDescription.SelectSingleNode(sXPath,m_TargetNamespaceManager);
					//Insert DocumentElement from the source if <commonSA:SAObjects> doesnot exist
					if(eSAObjects==null)
					{
                        // On the first call, the whole source root is copied under the
                        // FBDescription with its attributes stripped. The local name of the source
                        // root becomes the SAObjects element.
                        eSAObjects = (XmlElement) aTargetSCL.ImportNode(aSourcePrivate.DocumentElement,true);
                        eSAObjects.RemoveAllAttributes();
                        
						sXPath="commonSA:Object[@type='Function']";
						// eObject is looked up on the imported copy, so menu and parameter removal
						// below acts on nodes that already belong to the target.
						eObject=(XmlElement)eSAObjects.SelectSingleNode(sXPath, m_TargetNamespaceManager);
						eFBDescription.AppendChild(eSAObjects);
					}
					else
					{										
						sXPath="commonSA:Object";
						// On later calls each source Object is appended. Existing objects of the
						// same type are not replaced, so repeated imports accumulate duplicates.
						XmlNodeList oObjectList=aSourcePrivate.DocumentElement.SelectNodes(sXPath,m_TargetNamespaceManager);
						if(oObjectList!=null && oObjectList.Count>0)
						{							
							string sObjectType=null;
							XmlElement eSourceObject=null;
							for(int nIndex=0;nIndex<oObjectList.Count;nIndex++)
							{
								eSourceObject =(XmlElement)oObjectList.Item(nIndex);
								if(eSourceObject!=null)
								{
									//Function Object information is updated
									if(eSourceObject.GetAttribute("type")=="Function")
										eObject = eSourceObject;
									
									sObjectType=eSourceObject.GetAttribute("type");
									if(sObjectType!=null)
									{										
										eSAObjects.AppendChild(aTargetSCL.ImportNode(eSourceObject,true));
									}
								}
							}
						}
					}
					//Using for PCM Object Generation
					if(eObject!=null)
					{
						//Get the Name and Revision of the Function block
						XmlElement eFunctionBlockName=null;
						XmlElement eFunctionBlockRevision=null;
						sXPath="commonSA:Name";
						eFunctionBlockName=(XmlElement)eObject.SelectSingleNode(sXPath,m_TargetNamespaceManager);
						if(eFunctionBlockName!=null)
						{
							// The result is name plus fbRevision, e.g. "Fun1" with fbRevision "2"
							// gives "Fun1-2". If there is no Node child, the bare name is returned
							// with no dash.
							sPCMObjectTypeName=eFunctionBlockName.InnerText;
							sXPath="commonSA:Node";
							eFunctionBlockRevision=(XmlElement)eObject.SelectSingleNode(sXPath,m_TargetNamespaceManager);
							if(eFunctionBlockRevision!=null)
							sPCMObjectTypeName+="-"+eFunctionBlockRevision.GetAttribute("fbRevision");
						}
					}
					if(eSAObjects!=null)
					{
						//Optimizing for Engineering Tool SCL Import requrements
						//insertion of these elements is not considered critical to End SCL file
						//expected by Control Monitor
						XmlElement eMenuOrParameter=null;
						string sMenuOrParameterXPath;
						// Pass 0 handles Parameters and pass 1 handles Menu. A flag set to true
						// keeps that part; false removes it.
						for(int nMenuOrParameter=0;nMenuOrParameter<2;nMenuOrParameter++)
						{
							if(nMenuOrParameter==0)
							{
								if(bParametersEnabled==true)
									continue;
								sMenuOrParameterXPath="commonSA:Object[@type='Function']/commonSA:Parameters";
							}
							else if(nMenuOrParameter==1)
                            {
								if(bMenusEnabled==true)
									continue;
								sMenuOrParameterXPath="commonSA:Object[@type='Function']/commonSA:Menu";
                            }
							else
								continue;
							// SelectSingleNode removes only the first match, so only the first
							// Function object is cleaned.
							eMenuOrParameter=(XmlElement)eSAObjects.SelectSingleNode(sMenuOrParameterXPath,m_TargetNamespaceManager);
							if(eMenuOrParameter!=null && eMenuOrParameter.ParentNode!=null)
								eMenuOrParameter.ParentNode.RemoveChild(eMenuOrParameter);
						}
					}
				}
			}
			// Returns null when the target has no IED, the Function object is missing, or it has
			// no Name.
			return sPCMObjectTypeName;
		}

		/// <summary>	 			
		/// This function appends the Obejct name of the PCM to the SCL file
		/// </summary>
		/// <param name="aTargetSCL"/>
		/// <param name="sPCMObjectTypeName"/>
		/// <returns>true if the element was appended.</returns>		
		public bool AddPCMObjectTypeName(ref XmlDocument aTargetSCL,string sPCMObjectTypeName)
		{
			bool bSuccessStatus = false;
			XmlElement eIEDElement;
			string []sElements;
			XmlElement eAppendBeforeElement=null;
			string sXPath="";
			if(aTargetSCL!=null && sPCMObjectTypeName!=null)
			{
				SetNamespaceManager(ref aTargetSCL,2);

				sXPath= "/"+m_sTargetNSPrefix+"SCL/"+m_sTargetNSPrefix+"IED";
				eIEDElement=(XmlElement)aTargetSCL.SelectSingleNode(sXPath,m_TargetNamespaceManager);
				if(eIEDElement!=null)
				{
					//Create an Private element - "DRAVEVIO_PCMObjectTypeName"
					XmlElement ePCMObjectTypeName;
					// No existing element is checked, so each call adds another Private of this
					// type.
					ePCMObjectTypeName = aTargetSCL.CreateElement("Private",m_sTargetNameSpaceURI);
					ePCMObjectTypeName.InnerText=sPCMObjectTypeName;
					ePCMObjectTypeName.SetAttribute("type","DRAVEVIO_PCMObjectTypeName");

					//also this element has to be appended before AccessPoint
					sElements=new string[]{"AccessPoint"};
					eAppendBeforeElement = XmlUtils.GetElement(ref eIEDElement,ref  sElements,ref m_TargetNamespaceManager,ref m_sTargetNSPrefix);

					//Append the Private element of of PCM Object Type Name to IED Element
					eIEDElement.InsertBefore(ePCMObjectTypeName,eAppendBeforeElement);
					bSuccessStatus = true;
				}
			}
			return bSuccessStatus;
		}

		/// <summary>	 			
		/// This function appends the Function list with Object Ids
		/// </summary>
		/// <param name="dSCLDocument"/>
		/// <param name="aApplicationFunctions"/>
		/// <param name="aSystemFunctions"/>
		/// <returns></returns>
		internal bool AddFunctionListDescriptions(
			ref XmlDocument dSCLDocument,
			ref ArrayList aApplicationFunctions,
			ref ArrayList aSystemFunctions)
		{
			bool bStatus=false;
			string sXPath=null;
			// Component ids are numbered across both lists, system functions first. With 2 system
			// and 3 application entries, the ids run 1 to 5.
			int nCounter=1;
			if(dSCLDocument!=null && aApplicationFunctions!=null && aSystemFunctions!=null)
			{
				SetNamespaceManager(ref dSCLDocument,2);
				//Create an Private element - "DRAVEVIO_CommonSA_FunctionListDescriptions"
				XmlElement eIEDElement;
				sXPath= "/"+m_sTargetNSPrefix+"SCL/"+m_sTargetNSPrefix+"IED";
				eIEDElement=(XmlElement)dSCLDocument.SelectSingleNode(sXPath,m_TargetNamespaceManager);
				if(eIEDElement!=null)
				{
					//The <commonSA.FunctionListDescriptions> element has to be created
					XmlElement eFunctionListDescriptions=dSCLDocument.CreateElement("Private",m_sTargetNameSpaceURI);
					eFunctionListDescriptions.SetAttribute("type","DRAVEVIO_CommonSA_FunctionListDescriptions");
					
					//also this element has to be appended before AccessPoint
					XmlElement eAppendBeforeElement=null;
					string []sElements=new string[]{"AccessPoint"};
					eAppendBeforeElement = XmlUtils.GetElement(ref eIEDElement,ref  sElements,ref m_TargetNamespaceManager,ref m_sTargetNSPrefix);

					//Append the FunctionListDescriptions element of of PCM Object Type Name to IED Element
					eIEDElement.InsertBefore(eFunctionListDescriptions,eAppendBeforeElement);


					//This element would be created as <newtag xmlns="commonSA.dravevio.com"/>
					XmlElement eObject;
					//<commonSA:SAObjects>
					//<commonSA:Object type = "SystemFunctions">
					XmlElement eObjects=dSCLDocument.CreateElement("commonSA","SAObjects","commonSA.dravevio.com");
					//SAObjects element will always be part of the eFunctionListDescriptions element
					eFunctionListDescriptions.AppendChild(eObjects);
					for(int nObjectTypeIndex=0;nObjectTypeIndex<2;nObjectTypeIndex++)
					{
						ArrayList aSCFunctionList=null;
						if(nObjectTypeIndex==0)
							aSCFunctionList=aSystemFunctions;
						else if(nObjectTypeIndex==1)
							aSCFunctionList=aApplicationFunctions;
							
						// Each list gets its Object element only when non-empty, so an empty list
						// produces no element at all.
						if(aSCFunctionList.Count>0)
						{
							eObject =dSCLDocument.CreateElement("commonSA","Object","commonSA.dravevio.com");
							if(nObjectTypeIndex==0)
							eObject.SetAttribute("type","SystemFunctions");
							else
								eObject.SetAttribute("type","ApplicationFunctions");
							eObjects.AppendChild(eObject);

							//<commonSA:Application>
							XmlElement eApplication =dSCLDocument.CreateElement("commonSA","Application","commonSA.dravevio.com");
							eObject.AppendChild(eApplication);

							//<commonSA:Components>
							//<commonSA:Component id = "1">
							XmlElement eComponents =dSCLDocument.CreateElement("commonSA","Components","commonSA.dravevio.com");
							eApplication.AppendChild(eComponents);
						
							for(int aSCFunctionListIndex=0;aSCFunctionListIndex<aSCFunctionList.Count;aSCFunctionListIndex++)
							{
								string sFBRef=(string)aSCFunctionList[aSCFunctionListIndex];
								if(sFBRef!=null)
								{
									string sFBVersion="";
									string sFBType="";
									//Get the FBType and FBVersion from the strings
									int nDashIndex=sFBRef.IndexOf("-");
									if(nDashIndex>0)
									{
										sFBType=sFBRef.Substring(0,nDashIndex);
										if(sFBRef.Length>nDashIndex+1)
											sFBVersion=sFBRef.Substring(nDashIndex+1);
										XmlElement eComponent =dSCLDocument.CreateElement("commonSA","Component","commonSA.dravevio.com");
										eComponent.SetAttribute("id",nCounter.ToString());
										eComponents.AppendChild(eComponent);

										//<commonSA:FBRef fbRevision="">S10Fun1</commonSA:FBRef>
										XmlElement eFBRef =dSCLDocument.CreateElement("commonSA","FBRef","commonSA.dravevio.com");
										eFBRef.SetAttribute("fbRevision",sFBVersion);
										eFBRef.InnerText=sFBType;
										eComponent.AppendChild(eFBRef);

										//Create a private element which just contains the component id (like here 1),to which
										//this component is used.
										XmlElement eFunctionInstanceIdElement;
										//<DRAVEVIO:Private type="DRAVEVIO_CommonSA_FunctionInstanceRef">1</DRAVEVIO:Private>
										eFunctionInstanceIdElement =dSCLDocument.CreateElement("Private",m_sTargetNameSpaceURI);
										eFunctionInstanceIdElement.SetAttribute("type","DRAVEVIO_CommonSA_FunctionInstanceRef");
										eFunctionInstanceIdElement.InnerText=nCounter.ToString();


										//Update the LN which matches our FunctionType
										sXPath="/"+m_sTargetNSPrefix+"SCL/"+m_sTargetNSPrefix+"IED/"+
							m_sTargetNSPrefix+"AccessPoint/"+m_sTargetNSPrefix+"Server/"+m_sTargetNSPrefix+"LDevice/"+
							m_sTargetNSPrefix+"LN[@lnType]";
						
										XmlNodeList dLNTypeNodeList =dSCLDocument.SelectNodes(sXPath,m_TargetNamespaceManager);										
										if(dLNTypeNodeList!=null && dLNTypeNodeList.Count>0)
										{
											XmlElement eLNTypeElement=null;
											for(int nLNTypeIndex=0;nLNTypeIndex<dLNTypeNodeList.Count;nLNTypeIndex++)
											{
												eLNTypeElement =(XmlElement)dLNTypeNodeList.Item(nLNTypeIndex);
												// The function type is matched in code, so a quote in it cannot break the query.
												if(eLNTypeElement!=null && eLNTypeElement.GetAttribute("lnType").IndexOf(sFBType,StringComparison.Ordinal)>-1)
												{
													//also this element has to be appended before DOI
													sElements=new string[]{"DOI"};
													XmlElement eDOIElement;
													eDOIElement = XmlUtils.GetElement(ref eLNTypeElement,ref  sElements,ref m_TargetNamespaceManager,ref m_sTargetNSPrefix);
													// A clone is inserted for each match because one
													// node can have only one parent. It goes before the
													// first DOI child, or is appended if there is none.
													eLNTypeElement.InsertBefore(eFunctionInstanceIdElement.Clone(),eDOIElement);
												}												
											}
										}
										nCounter++;
									}
								}
							}
						}
					}
					bStatus=true;
				}
			}
			return bStatus;
		}

		/// <summary>	 			
		/// This function appends the Validation Schema Location to the SCL File
		/// </summary>
		/// <param name="dSCLDocument"/>
		/// <param name="sSchemaLocation"/>
		/// <returns></returns>
		internal bool SetValidationAttributes(
			ref XmlDocument dSCLDocument,
			string sSchemaLocation)
		{
			bool bStatus=false;
			System.Text.StringBuilder sSchemaLocationStringBuilder = new System.Text.StringBuilder();
			string sDocumentSchemaLocation="";
			if(dSCLDocument!=null && dSCLDocument.DocumentElement!=null)
			{
				//Append Namespace
				//xmlns:DRAVEVIO="commonSA.dravevio.com"
				dSCLDocument.DocumentElement.SetAttribute("xmlns:commonSA","commonSA.dravevio.com");

				//Get the Schema location Attribute
				sDocumentSchemaLocation=dSCLDocument.DocumentElement.GetAttribute("schemaLocation", "http://www.w3.org/2001/XMLSchema-instance");
				sSchemaLocationStringBuilder.Append(sDocumentSchemaLocation);
				//Append DRAVEVIO Schema File - Note this is designated to 
				//xsi:schemaLocation="61850.com:SCL file:///c:/SCL.xsd
				//external commonSA.dravevio.com file:///c:/commonSA.xsd"
				//So caller function should provide appropriate Schema location
				sSchemaLocationStringBuilder.Append(" commonSA.dravevio.com "+sSchemaLocation+"commonSA.xsd");

				//Update the final schema location
				dSCLDocument.DocumentElement.SetAttribute("schemaLocation", "http://www.w3.org/2001/XMLSchema-instance", sSchemaLocationStringBuilder.ToString());
				bStatus=true;
			}
			return bStatus;
		}
	}
}
