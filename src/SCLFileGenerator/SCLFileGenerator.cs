namespace SCLFileGenerator
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Text;
    using System.Collections;
    using MIMIC;

    /// <summary>
    /// Builds one SCL document per call by merging function description files with a
    /// mandatory-elements template. The part objects are created once and reused, so the standard
    /// part is Reset at the start of every generation.
    /// </summary>
    public class SCLFileGenerator
    {
        #region Private members

        private PrivatePart m_PrivatePart = null;
        private StandardPart m_StandardPart = null;
        private SubstationPart m_SubstationPart = null;
        private MandatoryPart m_MandatoryPart = null;
        private string m_sMandatoryPath = null;

        #endregion

        #region Constructor
        /// <summary>
        /// Creates an instance of the class SCLFileGenerator.
        /// Creates the part objects for SCL file generation.
        /// </summary>
        public SCLFileGenerator()
        {
            m_PrivatePart = new PrivatePart();
            m_StandardPart = new StandardPart();
            m_SubstationPart = new SubstationPart();
            m_MandatoryPart = new MandatoryPart();
        }

        #endregion

        #region Public methods

        #region Overloaded CreateSCLFile methods

        /// <summary>
        /// Creates the SCL file from the single line diagram. Standard, Private, Substation and Mandatory
        /// part objects are used to create SCL file. 
        /// </summary>
        /// <param name="aApplicationFunctionFilePaths">Application function file paths of the application functions in 
        /// the SLD.</param>
        /// <param name="sHeaderId">Id attribute value for Header element of SCL file.</param>
        /// <param name="sIEDName">IED name attribute value for IED element of SCL file.</param>
        /// <param name="sIEDType">IED type attribute value for IED element of SCL file.</param>
        /// <param name="sIEDConfigVersion">ConfigVersion name attribute value for IED element of SCL file.</param>
        /// <param name="sSchemaLocation">Base location of schema element.</param>
        /// <param name="bMenusEnabled">Menus enabled attribute value in SCL file.</param>
        /// <param name="bParametersEnabled">Parameters enabled attribute value in SCL file.</param>
        /// <returns>SCL file document.</returns>
        public XmlDocument CreateSCLFile(string[] aApplicationFunctionFilePaths, string[] aSystemFunctionFilePaths,
                                        string sHeaderId, string sIEDName, string sIEDType, string sIEDConfigVersion,
                                        string sSchemaLocation, string sPCMObjectTypeName, bool bMenusEnabled, bool bParametersEnabled,
                                        string sVersion, string schemaVersion)
        {
            XmlDocument oSCLFile = new XmlDocument();
            XmlDocument oFunction = new XmlDocument();
            string sFilePath = null;
            ArrayList arrOfSystemFunctionIds = new ArrayList();
            ArrayList arrOfApplicationFunctionIds = new ArrayList();
            ArrayList arrOfFunctionListIndexes = new ArrayList();
            XmlNodeList oLLN0DOIs = null;
            XmlNodeList oLNDOIs = null;
            XmlNodeList oLLN0DOs = null;
            XmlNodeList oLNDOs = null;
            XmlNodeList oLLN0FCDAs = null;
            XmlNodeList oDOTypesAndEnums = null;
            Hashtable htReportControls = null;
            XmlNodeList oLNs = null;
            XmlNodeList oLNodeTypes = null;

            // A trailing backslash is appended so later code can join file names straight onto the
            // location. For example, "C:\Schemas" becomes "C:\Schemas\". A null or empty location
            // is left unchanged.
            if (null != sSchemaLocation && sSchemaLocation != "" && sSchemaLocation[sSchemaLocation.Length - 1] != '\\')
                sSchemaLocation += "\\";

            // Everything except the XML declaration and the validation attributes depends on at
            // least one application function path. If there is none, or the first entry is null,
            // the document stays without a root element.
            if (null != aApplicationFunctionFilePaths
                && aApplicationFunctionFilePaths.Length > 0 && null != aApplicationFunctionFilePaths[0])
            {
                // The first application path alone decides where the mandatory-elements file is
                // looked up. All functions are therefore assumed to sit in the same folder tree.
                string strPattern = "\\";
                char charSeperator = Convert.ToChar(strPattern);
                string[] strSplit = null;
                strSplit = aApplicationFunctionFilePaths[0].Split(charSeperator);
                string sFunctionPath = "";

                // Takes the common root of the function tree. For "C:\a\b\c\d\e\f\g.xml" (8
                // segments, third-from-last "e") the last 6 segments are dropped, giving "C:\a".
                // When the third-from-last segment is "Communication", only 5 are dropped. With 6
                // or fewer segments the root stays empty, and the mandatory path then starts with
                // "\FI IED Common".
                if(strSplit.Length > 6)
                    if (String.Compare(strSplit[strSplit.Length - 3], "Communication") == 0)
                        sFunctionPath = String.Join("\\", strSplit, 0, strSplit.Length - 5);
                    else
                        sFunctionPath = String.Join("\\", strSplit, 0, strSplit.Length - 6);

                // The second-to-last segment, the folder holding the file, becomes part of the
                // mandatory file name. In the example above this is "f", giving
                // "SCL_MandatoryElementsf.xml".
                string sFunction = strSplit[strSplit.Length - 2];

                // The literal "REX521" is compared case-sensitively. sPCMObjectTypeName must not
                // be null here, or Equals throws.
                if (sPCMObjectTypeName.Equals("REX521"))
                    m_sMandatoryPath = sFunctionPath + "\\FI IED Common\\Mandatory Elements\\SCL_MandatoryElements"
                        + sFunction + "REX521.xml";
                else
                    m_sMandatoryPath = sFunctionPath + "\\FI IED Common\\Mandatory Elements\\SCL_MandatoryElements"
                        + sFunction + ".xml";

                //Load Mandatory Elements File and get the information
                if (null != m_MandatoryPart && m_MandatoryPart.LoadMandatoryElements(m_sMandatoryPath))
                {
                    // If the mandatory file fails to load, all of these remain null. The setters
                    // below then receive null lists and tables.
                    oLLN0DOIs = m_MandatoryPart.GetLLN0DOIs();
                    oLNDOIs = m_MandatoryPart.GetLNDOIs();
                    oLLN0DOs = m_MandatoryPart.GetLLN0DOs();
                    oLNDOs = m_MandatoryPart.GetLNDOs();
                    oLLN0FCDAs = m_MandatoryPart.GetLLN0FCDAs();
                    oDOTypesAndEnums = m_MandatoryPart.GetDOTypesAndEnums();
                    htReportControls = m_MandatoryPart.GetReportControls();
                    oLNs = m_MandatoryPart.GetLNs();
                    oLNodeTypes = m_MandatoryPart.GetLNodeTypes();
                }

                //Generate SCL standard part
                if (null != m_StandardPart)
                {
                    // The standard part is shared across calls, so state from a previous
                    // generation must be cleared before adding new functions.
                    m_StandardPart.Reset();

                    // Pass 0 handles system function files and pass 1 handles application function
                    // files. System functions are therefore merged first. aSystemFunctionFilePaths
                    // must not be null, because its Length is read here.
                    for (int iIndex = 0; iIndex < 2; iIndex++)
                    {
                        int iPathCount = 0;

                        if (iIndex == 0)
                            iPathCount = aSystemFunctionFilePaths.Length;
                        else if (iIndex == 1)
                            iPathCount = aApplicationFunctionFilePaths.Length;

                        for (int iCount = 0; iCount < iPathCount; iCount++)
                        {
                            if (iIndex == 0)
                                sFilePath = aSystemFunctionFilePaths[iCount];
                            else if (iIndex == 1)
                                sFilePath = aApplicationFunctionFilePaths[iCount];

                            if (null != sFilePath && sFilePath != "")
                            {
                                try
                                {
                                    // The same XmlDocument is reused for every file. Each Load
                                    // replaces its previous content.
                                    oFunction.Load(sFilePath);

                                    // Only files whose root element is "SCL" go into the standard
                                    // part. Other application files are left for the private-part
                                    // loop below.
                                    if (null != oFunction.DocumentElement && oFunction.DocumentElement.Name == "SCL")
                                    {
                                        string sFunctionTypeId = m_StandardPart.AddStandardPart(ref oSCLFile, ref oFunction, ref oLNDOIs);

                                        // A null type id means the file contributed no function
                                        // id, so nothing is listed for it. Duplicate ids are not
                                        // filtered in this loop.
                                        if (null != sFunctionTypeId)
                                            if (iIndex == 0)
                                                arrOfSystemFunctionIds.Add(sFunctionTypeId);
                                            else if (iIndex == 1)
                                                arrOfApplicationFunctionIds.Add(sFunctionTypeId);

                                        // Records which application indexes were already merged as
                                        // SCL files, so the private-part loop skips them. The
                                        // index is recorded even if no type id was returned.
                                        if (iIndex == 1)
                                            arrOfFunctionListIndexes.Add(iCount);
                                    }
                                }
                                catch (Exception eX)
                                {
                                    // Stores the failing file path on the exception so the caller
                                    // can tell which function file broke the generation.
                                    eX.HelpLink = sFilePath;
									throw eX;
                                }
                            }
                        }
                    }

                    // Set XML language attribute for whole schema. Add the values for these items elsewhere.
                    m_StandardPart.SetLanguageSupport(ref oSCLFile);
                    // Set Header and IED attributes.
                    m_StandardPart.SetHeaderAndIEDAttribute(ref oSCLFile, sHeaderId, sVersion, sIEDName, sIEDType, sIEDConfigVersion);
                    // Set schema validation module location.
                    m_StandardPart.SetValidationAttributes(ref oSCLFile, sSchemaLocation);
                    // Set LLN0 DOIs
                    m_StandardPart.SetLLN0DOIs(ref oSCLFile, ref oLLN0DOIs);
                    // Set LN DOs
                    m_StandardPart.SetLNDOs(ref oSCLFile, ref oLLN0DOs, true);
                    // The flag selects LLN0 DOs (true) or ordinary LN DOs (false). Both calls must
                    // run after the functions are merged, because they act on the merged document.
                    m_StandardPart.SetLNDOs(ref oSCLFile, ref oLNDOs, false);
                    // Add LNs
                    m_StandardPart.AddLNs(ref oSCLFile, ref oLNs);
                    // Add LNodeTypes
                    m_StandardPart.AddLNodeTypes(ref oSCLFile, ref oLNodeTypes);
                    // Set LLN0 FCDAs
                    m_StandardPart.SetLLN0FCDAs(ref oSCLFile, ref oLLN0FCDAs);
                    // Set DOTypes and EnumTypes
                    m_StandardPart.SetDOTypesAndEnumTypes(ref oSCLFile, ref oDOTypesAndEnums);
                    // Set ReportControl blocks
                    m_StandardPart.SetReportControls(ref oSCLFile, ref htReportControls);
                    // Add DAIs to LNs that are non-standard
                    m_StandardPart.AddDAIToNonStandardLNs(ref oSCLFile);
                    // Set the LPHD physical name.
                    m_StandardPart.SetLPHDPhysicalName(ref oSCLFile, sIEDType);
                }

                //Generate Private part,
                if (null != m_PrivatePart && null != m_MandatoryPart)
                {
                    // Set schema validation module location.
                    m_PrivatePart.SetValidationAttributes(ref oSCLFile, sSchemaLocation);
                    // Add PCM object type name as Private element.
                    m_PrivatePart.AddPCMObjectTypeName(ref oSCLFile, sPCMObjectTypeName);

                    // Add the Server, LPHD and most of the LNs based on the application functions.
                    int iLength = aApplicationFunctionFilePaths.Length;

                    // Only application files not already handled as SCL files reach this loop.
                    // Here a root name containing "SAObjects" marks a vendor-format function.
                    for (int iCount = 0; iCount < iLength; iCount++)
                        if (!arrOfFunctionListIndexes.Contains(iCount))
                        {
                            sFilePath = aApplicationFunctionFilePaths[iCount];

                            if (null != sFilePath && sFilePath != "")
                            {
                                try
                                {
                                    oFunction.Load(sFilePath);

                                    if (null != oFunction.DocumentElement
                                        && null != oFunction.DocumentElement.Name
                                        && oFunction.DocumentElement.Name.IndexOf("SAObjects") > -1)
                                    {
                                        // bMenusEnabled and bParametersEnabled are passed through
                                        // to the private part for each vendor function.
                                        string sFunctionTypeId = m_PrivatePart.AddPrivatePart(ref oSCLFile, ref oFunction, bMenusEnabled, bParametersEnabled);

                                        // A function may already be listed from the standard pass,
                                        // so its id is added only once.
                                        if (null != sFunctionTypeId && !arrOfApplicationFunctionIds.Contains(sFunctionTypeId))
                                            arrOfApplicationFunctionIds.Add(sFunctionTypeId);
                                    }
                                }
                                catch (Exception eX)
                                {
                                    // Same as in the standard pass: the path of the file being
                                    // read is attached before rethrowing.
                                    eX.HelpLink = sFilePath;
									throw eX;
                                }
                            }
                        }

                    // Add Function List description
                    m_PrivatePart.AddFunctionListDescriptions(ref oSCLFile, ref arrOfApplicationFunctionIds, ref arrOfSystemFunctionIds);

                    // Add lacking Private elements from the Mandatory Elements.
                    XmlNodeList oMandatoryPrivates = m_MandatoryPart.GetPrivates();

                    // GetPrivates may return null, for example when the mandatory file did not
                    // load. In that case no extra Private elements are added.
                    if (null != oMandatoryPrivates)
                    {
                        XmlElement oMandatoryPrivateElement = null;

                        foreach (XmlElement oMandatoryPrivate in oMandatoryPrivates)
                        {                      
                            // Copied into a local variable because a foreach iteration variable
                            // cannot be passed by ref.
                            oMandatoryPrivateElement = oMandatoryPrivate;

                            m_PrivatePart.AddPrivatePart(ref oSCLFile, ref oMandatoryPrivateElement);
                        }
                    }
                }

                //Generate Substation part
                if (null != m_SubstationPart)
                    m_SubstationPart.AddSubstationPart(ref oSCLFile);
            }

            // Add the XML declaration after the schema generation so that the language attribute set by
            // SetLanguageSupport method is saved in the XML declaration.
            XmlDeclaration declaration = oSCLFile.CreateXmlDeclaration("1.0", Encoding.UTF8.WebName, null);
            // The declaration must go before the root. If no root was built, DocumentElement is
            // null and InsertBefore appends the declaration at the end instead.
            XmlElement oRoot = oSCLFile.DocumentElement;

            oSCLFile.InsertBefore(declaration, oRoot);

            // Inject other needed validation attributes.
            if (null != m_StandardPart)
                m_StandardPart.InjectValidationAttributes(ref oSCLFile, sSchemaLocation, schemaVersion);

            return oSCLFile;
        }

        /// <summary>
        /// Creates the SCL file from the single line diagram. Standard, Private, Substation and Mandatory
        /// part objects are used to create SCL file. 
        /// </summary>
        /// <param name="aApplicationFunctionFilePaths">Application function file paths of the application functions in 
        /// the SLD.</param>
        /// <param name="sHeaderId">Id attribute value for Header element of SCL file.</param>
        /// <param name="sIEDName">IED name attribute value for IED element of SCL file.</param>
        /// <param name="sIEDType">IED type attribute value for IED element of SCL file.</param>
        /// <param name="sIEDConfigVersion">ConfigVersion name attribute value for IED element of SCL file.</param>
        /// <param name="sSchemaLocation">Base location of schema element.</param>
        /// <param name="bMenusEnabled">Menus enabled attribute value in SCL file.</param>
        /// <param name="bParametersEnabled">Parameters enabled attribute value in SCL file.</param>
        /// <returns>SCL file document.</returns>
        public XmlDocument CreateSCLFile(string[] aApplicationFunctionFilePaths, string[] aSystemFunctionFilePaths,
                                        string sHeaderId, string sIEDName, string sIEDType, string sIEDConfigVersion,
                                        string sSchemaLocation, string sPCMObjectTypeName, bool bMenusEnabled, bool bParametersEnabled,
            MIMICDecoder MimicDecoder, string sVersion, string schemaVersion)
        {
            // This overload matches the one above step for step. The only difference is that the
            // MIMICDecoder is handed to the substation part, so any change to the generation order
            // should be made in both.
            XmlDocument oSCLFile = new XmlDocument();
            XmlDocument oFunction = new XmlDocument();
            string sFilePath = null;
            ArrayList arrOfSystemFunctionIds = new ArrayList();
            ArrayList arrOfApplicationFunctionIds = new ArrayList();
            ArrayList arrOfFunctionListIndexes = new ArrayList();
            XmlNodeList oLLN0DOIs = null;
            XmlNodeList oLNDOIs = null;
            XmlNodeList oLLN0DOs = null;
            XmlNodeList oLNDOs = null;
            XmlNodeList oLLN0FCDAs = null;
            XmlNodeList oDOTypesAndEnums = null;
            Hashtable htReportControls = null;
            XmlNodeList oLNs = null;
            XmlNodeList oLNodeTypes = null;

            // A trailing backslash is appended so file names can be joined directly; null or empty
            // stays unchanged.
            if (null != sSchemaLocation && sSchemaLocation != "" && sSchemaLocation[sSchemaLocation.Length - 1] != '\\')
                sSchemaLocation += "\\";

            // Without a first application path, only the declaration and the validation attributes
            // are produced.
            if (null != aApplicationFunctionFilePaths
                && aApplicationFunctionFilePaths.Length > 0 && null != aApplicationFunctionFilePaths[0])
            {
                string strPattern = "\\";
                char charSeperator = Convert.ToChar(strPattern);
                string[] strSplit = null;
                strSplit = aApplicationFunctionFilePaths[0].Split(charSeperator);
                string sFunctionPath = "";

                // Same root derivation as in the other overload: drop 5 segments after a
                // "Communication" folder, otherwise 6. At 6 segments or fewer the root stays
                // empty.
                if (strSplit.Length > 6)
                    if (String.Compare(strSplit[strSplit.Length - 3], "Communication") == 0)
                        sFunctionPath = String.Join("\\", strSplit, 0, strSplit.Length - 5);
                    else
                        sFunctionPath = String.Join("\\", strSplit, 0, strSplit.Length - 6);

                string sFunction = strSplit[strSplit.Length - 2];

                // sPCMObjectTypeName must not be null; the "REX521" comparison is case-sensitive.
                if (sPCMObjectTypeName.Equals("REX521"))
                    m_sMandatoryPath = sFunctionPath + "\\FI IED Common\\Mandatory Elements\\SCL_MandatoryElements"
                        + sFunction + "REX521.xml";
                else
                    m_sMandatoryPath = sFunctionPath + "\\FI IED Common\\Mandatory Elements\\SCL_MandatoryElements"
                        + sFunction + ".xml";

                //Load Mandatory Elements File and get the information
                if (null != m_MandatoryPart && m_MandatoryPart.LoadMandatoryElements(m_sMandatoryPath))
                {
                    oLLN0DOIs = m_MandatoryPart.GetLLN0DOIs();
                    oLNDOIs = m_MandatoryPart.GetLNDOIs();
                    oLLN0DOs = m_MandatoryPart.GetLLN0DOs();
                    oLNDOs = m_MandatoryPart.GetLNDOs();
                    oLLN0FCDAs = m_MandatoryPart.GetLLN0FCDAs();
                    oDOTypesAndEnums = m_MandatoryPart.GetDOTypesAndEnums();
                    htReportControls = m_MandatoryPart.GetReportControls();
                    oLNs = m_MandatoryPart.GetLNs();
                    oLNodeTypes = m_MandatoryPart.GetLNodeTypes();
                }

                //Generate SCL standard part
                if (null != m_StandardPart)
                {
                    m_StandardPart.Reset();

                    // System functions are merged first, then application functions.
                    // aSystemFunctionFilePaths must not be null.
                    for (int iIndex = 0; iIndex < 2; iIndex++)
                    {
                        int iPathCount = 0;

                        if (iIndex == 0)
                            iPathCount = aSystemFunctionFilePaths.Length;
                        else if (iIndex == 1)
                            iPathCount = aApplicationFunctionFilePaths.Length;

                        for (int iCount = 0; iCount < iPathCount; iCount++)
                        {
                            if (iIndex == 0)
                                sFilePath = aSystemFunctionFilePaths[iCount];
                            else if (iIndex == 1)
                                sFilePath = aApplicationFunctionFilePaths[iCount];

                            if (null != sFilePath && sFilePath != "")
                            {
                                try
                                {
                                    oFunction.Load(sFilePath);

                                    // Only SCL-rooted files are merged into the standard part.
                                    if (null != oFunction.DocumentElement && oFunction.DocumentElement.Name == "SCL")
                                    {
                                        string sFunctionTypeId = m_StandardPart.AddStandardPart(ref oSCLFile, ref oFunction, ref oLNDOIs);

                                        if (null != sFunctionTypeId)
                                            if (iIndex == 0)
                                                arrOfSystemFunctionIds.Add(sFunctionTypeId);
                                            else if (iIndex == 1)
                                                arrOfApplicationFunctionIds.Add(sFunctionTypeId);

                                        // Marks this application index as handled, so it is
                                        // skipped in the private-part loop.
                                        if (iIndex == 1)
                                            arrOfFunctionListIndexes.Add(iCount);
                                    }
                                }
                                catch (Exception eX)
                                {
                                    // Attaches the failing file path to the exception before
                                    // rethrowing it.
                                    eX.HelpLink = sFilePath;
                                    throw eX;
                                }
                            }
                        }
                    }

                    // Set XML language attribute for whole schema. Add the values for these items elsewhere.
                    m_StandardPart.SetLanguageSupport(ref oSCLFile);
                    // Set Header and IED attributes.
                    m_StandardPart.SetHeaderAndIEDAttribute(ref oSCLFile, sHeaderId, sVersion, sIEDName, sIEDType, sIEDConfigVersion);
                    // Set schema validation module location.
                    m_StandardPart.SetValidationAttributes(ref oSCLFile, sSchemaLocation);
                    // Set LLN0 DOIs
                    m_StandardPart.SetLLN0DOIs(ref oSCLFile, ref oLLN0DOIs);
                    // Set LN DOs
                    m_StandardPart.SetLNDOs(ref oSCLFile, ref oLLN0DOs, true);
                    m_StandardPart.SetLNDOs(ref oSCLFile, ref oLNDOs, false);
                    // Add LNs
                    m_StandardPart.AddLNs(ref oSCLFile, ref oLNs);
                    // Add LNodeTypes
                    m_StandardPart.AddLNodeTypes(ref oSCLFile, ref oLNodeTypes);
                    // Set LLN0 FCDAs
                    m_StandardPart.SetLLN0FCDAs(ref oSCLFile, ref oLLN0FCDAs);
                    // Set DOTypes and EnumTypes
                    m_StandardPart.SetDOTypesAndEnumTypes(ref oSCLFile, ref oDOTypesAndEnums);
                    // Set ReportControl blocks
                    m_StandardPart.SetReportControls(ref oSCLFile, ref htReportControls);
                    // Add DAIs to LNs that are non-standard
                    m_StandardPart.AddDAIToNonStandardLNs(ref oSCLFile);
                    // Set the LPHD physical name.
                    m_StandardPart.SetLPHDPhysicalName(ref oSCLFile, sIEDType);
                }

                //Generate Private part,
                if (null != m_PrivatePart && null != m_MandatoryPart)
                {
                    // Set schema validation module location.
                    m_PrivatePart.SetValidationAttributes(ref oSCLFile, sSchemaLocation);
                    // Add PCM object type name as Private element.
                    m_PrivatePart.AddPCMObjectTypeName(ref oSCLFile, sPCMObjectTypeName);

                    // Add the Server, LPHD and most of the LNs based on the application functions.
                    int iLength = aApplicationFunctionFilePaths.Length;

                    // Handles application files that were not SCL-rooted, treating roots
                    // containing "SAObjects" as vendor functions.
                    for (int iCount = 0; iCount < iLength; iCount++)
                        if (!arrOfFunctionListIndexes.Contains(iCount))
                        {
                            sFilePath = aApplicationFunctionFilePaths[iCount];

                            if (null != sFilePath && sFilePath != "")
                            {
                                try
                                {
                                    oFunction.Load(sFilePath);

                                    if (null != oFunction.DocumentElement
                                        && null != oFunction.DocumentElement.Name
                                        && oFunction.DocumentElement.Name.IndexOf("SAObjects") > -1)
                                    {
                                        string sFunctionTypeId = m_PrivatePart.AddPrivatePart(ref oSCLFile, ref oFunction, bMenusEnabled, bParametersEnabled);

                                        // Adds each function id only once, since it may already
                                        // have been listed by the standard pass.
                                        if (null != sFunctionTypeId && !arrOfApplicationFunctionIds.Contains(sFunctionTypeId))
                                            arrOfApplicationFunctionIds.Add(sFunctionTypeId);
                                    }
                                }
                                catch (Exception eX)
                                {
                                    eX.HelpLink = sFilePath;
                                    throw eX;
                                }
                            }
                        }

                    // Add Function List description
                    m_PrivatePart.AddFunctionListDescriptions(ref oSCLFile, ref arrOfApplicationFunctionIds, ref arrOfSystemFunctionIds);

                    // Add lacking Private elements from the Mandatory Elements.
                    XmlNodeList oMandatoryPrivates = m_MandatoryPart.GetPrivates();

                    if (null != oMandatoryPrivates)
                    {
                        XmlElement oMandatoryPrivateElement = null;

                        foreach (XmlElement oMandatoryPrivate in oMandatoryPrivates)
                        {
                            // A local copy is needed because the foreach variable cannot be passed
                            // by ref.
                            oMandatoryPrivateElement = oMandatoryPrivate;

                            m_PrivatePart.AddPrivatePart(ref oSCLFile, ref oMandatoryPrivateElement);
                        }
                    }
                }

                //Generate Substation part
                if (null != m_SubstationPart)
                    m_SubstationPart.AddSubstationPart(ref oSCLFile, MimicDecoder);
            }

            // Add the XML declaration after the schema generation so that the language attribute set by
            // SetLanguageSupport method is saved in the XML declaration.
            XmlDeclaration declaration = oSCLFile.CreateXmlDeclaration("1.0", Encoding.UTF8.WebName, null);
            // If no root was built, DocumentElement is null and the declaration is appended
            // instead of being inserted before the root.
            XmlElement oRoot = oSCLFile.DocumentElement;

            oSCLFile.InsertBefore(declaration, oRoot);

            // Inject other needed validation attributes.
            if (null != m_StandardPart)
                m_StandardPart.InjectValidationAttributes(ref oSCLFile, sSchemaLocation, schemaVersion);

            return oSCLFile;
        }

        #endregion

        #endregion
    }
}
