using System.Xml;
using System.Collections;


namespace SCLFileGenerator
{
	/// <summary>
	/// This class is responsible for parsing the mandatory elements file and
	/// returning the mandatory xml chunks of the SCL file needed
	/// for iec61850 communication.
	/// </summary>
	public class MandatoryPart : BasePart
	{
		private XmlDocument m_dMandatoryElements = null;
		
		public MandatoryPart()
		{			
		}

		/// <summary>	 			
		/// This function takes the mandatory elements file path and loads the document
		/// for processing.
		/// </summary>
		/// <param name="sFilePath">File path of the xml document that contains
		/// mandatory elements xml chunk.</param>
		/// <returns>true if the document was loaded.</returns>		
		internal bool LoadMandatoryElements(string sFilePath)
		{
			bool bStatus = false;

			m_dMandatoryElements = null;
			// A null or empty path clears the previous document, so every Get method afterwards
			// returns null; a Hashtable result comes back empty instead.
			if(sFilePath != null && sFilePath != "" )
			{
				m_dMandatoryElements = new XmlDocument();
				// Load throws on a missing or malformed file, so the method never returns false
				// for those cases.
				m_dMandatoryElements.Load(sFilePath);

				// Must run before any Get method, because the queries depend on m_sSourceNSPrefix
				// and m_SourceNamespaceManager. If the file has no default namespace, the prefix
				// stays "" and the names are matched unqualified.
				m_sSourceNSPrefix = "";
				SetNamespaceManager(ref m_dMandatoryElements,1);
				bStatus=true;
			}
			return bStatus;
		}

		/// <summary>	 			
		/// This function returns the Private elements from the loaded document.
		/// </summary>
		/// <returns>XmlNodeList object that contains Private elements from loaded document.</returns>		
		internal XmlNodeList GetPrivates()
		{
			XmlNodeList dNodeListPrivate=null;
			if(m_dMandatoryElements != null && 
				m_dMandatoryElements.DocumentElement != null)
			{
				dNodeListPrivate=m_dMandatoryElements.SelectNodes("/"+m_sSourceNSPrefix+"SCLElements/"+m_sSourceNSPrefix+"Private",m_SourceNamespaceManager);
			}
			return dNodeListPrivate;
		}

		/// <summary>	 			
		/// This function returns the LLN0 DOI elements from the loaded document.
		/// </summary>
		/// <returns>XmlNodeList object that contains LLN0 DOI elements from loaded document.</returns>		
		internal XmlNodeList GetLLN0DOIs()
		{
			XmlNodeList dNodeListLLN0DOIs=null;
			if(m_dMandatoryElements != null && 
				m_dMandatoryElements.DocumentElement != null)
			{
				dNodeListLLN0DOIs=m_dMandatoryElements.SelectNodes("/"+m_sSourceNSPrefix+"SCLElements/"+m_sSourceNSPrefix+"LLN0DOIs/"+m_sSourceNSPrefix+"DOI",m_SourceNamespaceManager);
			}
			return dNodeListLLN0DOIs;
		}

		/// <summary>	 			
		/// This function returns the LN DOI elements from the loaded document.
		/// </summary>
		/// <returns>XmlNodeList object that contains LN DOI elements from loaded document.</returns>		
		internal XmlNodeList GetLNDOIs()
		{
			XmlNodeList dNodeListLNDOIs=null;
			if(m_dMandatoryElements != null && 
				m_dMandatoryElements.DocumentElement != null)
			{
				dNodeListLNDOIs=m_dMandatoryElements.SelectNodes("/"+m_sSourceNSPrefix+"SCLElements/"+m_sSourceNSPrefix+"LNDOIs/"+m_sSourceNSPrefix+"DOI",m_SourceNamespaceManager);
			}
			return dNodeListLNDOIs;
		}

		/// <summary>	 			
		/// This function returns the DO elements of the LLN0 node type from the loaded document.
		/// </summary>
		/// <returns>XmlNodeList object that contains LLN0 DO elements from loaded document.</returns>		
		internal XmlNodeList GetLLN0DOs()
		{
			XmlNodeList dNodeListLLN0DOs=null;
			if(m_dMandatoryElements != null && 
				m_dMandatoryElements.DocumentElement != null)
			{
				dNodeListLLN0DOs=m_dMandatoryElements.SelectNodes("/"+m_sSourceNSPrefix+"SCLElements/"+m_sSourceNSPrefix+"LNodeType[@lnClass='LLN0']/"+m_sSourceNSPrefix+"DO",m_SourceNamespaceManager);
			}
			return dNodeListLLN0DOs;
		}

		/// <summary>	 			
		/// This function returns the DO elements of the LN node type from the loaded document.
		/// </summary>
		/// <returns>XmlNodeList object that contains LN DO elements from loaded document.</returns>		
		internal XmlNodeList GetLNDOs()
		{
			XmlNodeList dNodeListLNDOs=null;
			if(m_dMandatoryElements != null && 
				m_dMandatoryElements.DocumentElement != null)
			{
				dNodeListLNDOs=m_dMandatoryElements.SelectNodes("/"+m_sSourceNSPrefix+"SCLElements/"+m_sSourceNSPrefix+"LNodeType[@lnClass='LN']/"+m_sSourceNSPrefix+"DO",m_SourceNamespaceManager);
			}
			return dNodeListLNDOs;
		}

		/// <summary>	 			
		/// This function returns the LNodeType elements other than LN and LLN0 from the loaded document.
		/// </summary>
		/// <returns>XmlNodeList object that contains LNodeType elements from loaded document.</returns>		
		internal XmlNodeList GetLNodeTypes()
		{
			XmlNodeList dNodeListLNodeTypes=null;
			if(m_dMandatoryElements != null && 
				m_dMandatoryElements.DocumentElement != null)
			{
				// Both predicates require lnClass to be present. An LNodeType without lnClass is
				// excluded from this list as well as from the LN and LLN0 lists.
				dNodeListLNodeTypes=m_dMandatoryElements.SelectNodes("/"+m_sSourceNSPrefix+"SCLElements/"+m_sSourceNSPrefix+"LNodeType[@lnClass!='LN' and @lnClass!='LLN0']",m_SourceNamespaceManager);
			}
			return dNodeListLNodeTypes;
		}

		/// <summary>	 			
		/// This function returns the LN elements from the loaded document.
		/// </summary>
		/// <returns>XmlNodeList object that contains LN elements from loaded document.</returns>		
		internal XmlNodeList GetLNs()
		{
			XmlNodeList dNodeListLNs=null;
			if(m_dMandatoryElements != null && 
				m_dMandatoryElements.DocumentElement != null)
			{
				dNodeListLNs=m_dMandatoryElements.SelectNodes("/"+m_sSourceNSPrefix+"SCLElements/"+m_sSourceNSPrefix+"LNs/"+m_sSourceNSPrefix+"LN",m_SourceNamespaceManager);
			}
			return dNodeListLNs;
		}

		/// <summary>	 			
		/// This function returns the DOType, DAType and EnumType elements from the loaded document.
		/// </summary>
		/// <returns>XmlNodeList object that contains type elements from loaded document.</returns>		
		internal XmlNodeList GetDOTypesAndEnums()
		{
			XmlNodeList dNodeListDOTypesAndEnums=null;
			if(m_dMandatoryElements != null && 
				m_dMandatoryElements.DocumentElement != null)
			{
				dNodeListDOTypesAndEnums=m_dMandatoryElements.SelectNodes(
					"/"+m_sSourceNSPrefix+"SCLElements/"+m_sSourceNSPrefix+"DOTypesAndEnums/"+m_sSourceNSPrefix+"*[name()='DOType' or name()='DAType' or name()='EnumType']",
					m_SourceNamespaceManager);
			}
			return dNodeListDOTypesAndEnums;
		}

		/// <summary>	 			
		/// This function returns the FCDA elements of the LLN0 'StatUrg' data set from the loaded document.
		/// </summary>
		/// <returns>XmlNodeList object that contains FCDA elements from loaded document.</returns>		
		internal XmlNodeList GetLLN0FCDAs()
		{
			XmlNodeList dNodeListLLN0FCDAs=null;
			if(m_dMandatoryElements != null && 
				m_dMandatoryElements.DocumentElement != null)
			{
				// Only the data set named StatUrg is read; FCDAs of any other LLN0 data set are
				// ignored.
				dNodeListLLN0FCDAs=m_dMandatoryElements.SelectNodes("/"+m_sSourceNSPrefix+"SCLElements/"+m_sSourceNSPrefix+"LLN0DataSet/"+m_sSourceNSPrefix+"DataSet[@name='StatUrg']/"+m_sSourceNSPrefix+"FCDA",m_SourceNamespaceManager);
			}
			return dNodeListLLN0FCDAs;
		}

		/// <summary>	 			
		/// This function returns the ReportControl elements from the loaded document.
		/// </summary>
		/// <returns>Hashtable of ReportControl elements keyed by their datSet attribute.</returns>		
		internal Hashtable GetReportControls()
		{
			XmlNodeList dReportControls=null;
			Hashtable dReportControlsHash = new Hashtable();
			XmlElement eReportControl=null;
			IEnumerator dReportControlsEnumerator=null;
			if(m_dMandatoryElements != null && 
				m_dMandatoryElements.DocumentElement != null)
			{				
				// The [@datSet] predicate keeps ReportControls without a data set out of the
				// table, so every key is non-empty only if the attribute has a value.
				dReportControls=m_dMandatoryElements.SelectNodes("/"+m_sSourceNSPrefix+"SCLElements/"+m_sSourceNSPrefix+"ReportControls/"+m_sSourceNSPrefix+"ReportControl[@datSet]",m_SourceNamespaceManager);
				if(dReportControls!=null && dReportControls.Count>0)
				{
					dReportControlsEnumerator=dReportControls.GetEnumerator();
					dReportControlsEnumerator.Reset();
					while(dReportControlsEnumerator.MoveNext())
					{
						eReportControl=(XmlElement)dReportControlsEnumerator.Current;
						if(eReportControl!=null)
							//Using datset as the key; a later ReportControl for the same data set replaces an earlier one
							dReportControlsHash[eReportControl.GetAttribute("datSet")]=eReportControl;
					}
				}
			}
			return dReportControlsHash;
		}
	
	}
}
