using System;
using System.Xml;
using System.Xml.XPath;

namespace SCLFileGenerator
{
	/// <summary>
	/// This class is abstract base class for functions used for 
	/// MandatoryPart and PrivatePart
	/// </summary>
	public class BasePart
	{
		protected const string LOCAL_NS="local";
		protected System.Xml.XmlNamespaceManager m_SourceNamespaceManager;
		protected System.Xml.XmlNamespaceManager m_TargetNamespaceManager;
		protected string m_sToolID="SCLFileGenerator ver 1.24";
		protected string m_sSourceNSPrefix = "";
		protected string m_sTargetNSPrefix = "";
		// NameSpace of the output file
		protected string m_sSourceNameSpaceURI = "";
		protected string m_sTargetNameSpaceURI = "";

		public BasePart()
		{
		}

		/// <summary>	 			
		/// This function xml document object for prefix and namespace manager.
		/// </summary>
		/// <param name="aDocument">XmlDocument where the namespaces are to be set.</param>
		/// <param name="shType">1 for the source document, 2 for the target document.</param>
		protected void SetNamespaceManager(ref XmlDocument aDocument, short shType)
		{
			string sKey = null;
			if(aDocument != null)
			{
				XmlNamespaceManager dNamespaceManager = null;

				if (shType == 1)
				{
					m_SourceNamespaceManager = new XmlNamespaceManager(aDocument.NameTable);
					dNamespaceManager = m_SourceNamespaceManager;
				}
				else if(shType == 2)
				{
					m_TargetNamespaceManager = new XmlNamespaceManager(aDocument.NameTable);
					dNamespaceManager = m_TargetNamespaceManager;
				}
				// For getting namespaces from SCL top element into namespace manager
				XPathNavigator nav = 
					aDocument.DocumentElement.CreateNavigator();

				// Only namespace declarations in scope on the SCL root element are registered;
				// declarations that appear only on nested elements are not visible to later XPath
				// queries.
				if (nav.MoveToFirstNamespace()) 
				{		
					do
					{
						// Skips the reserved xml and xmlns prefixes, and also any other prefix
						// that happens to start with "xml".
						if(!nav.Name.StartsWith("xml"))
						{
							//prefix will be "" for the default XML namespace, by adding here "local:" to be used in SelectNode command.
							if (nav.Name == "")
							{
								// XPath cannot address a default namespace without a prefix, so it
								// is registered as "local". Every query then prefixes names with
								// "local:", e.g. "/local:SCL/local:IED".
								sKey=LOCAL_NS;
								if (shType == 1)
								{
									m_sSourceNSPrefix = LOCAL_NS;
									m_sSourceNSPrefix += ":";
									// And for adding namespaces to the generated SCL file
									m_sSourceNameSpaceURI = nav.Value;
								}
								else if(shType == 2)
								{
									m_sTargetNSPrefix = LOCAL_NS;
									m_sTargetNSPrefix += ":";
									// And for adding namespaces to the generated SCL file
									m_sTargetNameSpaceURI = nav.Value;
								}
							}
							else
								sKey=nav.Name;
							{
								// The braces here run for both branches, so prefixed and default
								// namespaces are both added. An unknown shType leaves the manager
								// null, and this call would then throw.
								dNamespaceManager.AddNamespace(sKey,nav.Value);
							}
						}
					}while(nav.MoveToNextNamespace());
				}
			}
		}

	}	
}
