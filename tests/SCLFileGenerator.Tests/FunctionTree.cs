/*
 * Lays out function files in a fresh temporary folder and wraps CreateSCLFile for the tests. The
 * constructor writes the mandatory-elements file, and Write, Application and Mimic add files under
 * the same root. Scl, LN and SAObjects build the XML text for those files. Generate and
 * GenerateFeeder run the generator on the returned paths, and Values flattens XPath results so a
 * test can compare a whole selection with one Assert.Equal.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using MIMIC;

namespace SCLFileGenerator.Tests
{
	/// <summary>
	/// A function tree in a temporary folder: application functions under
	/// Functions\Application\Control\Switchgear\Feeder and the mandatory-elements file that
	/// CreateSCLFile looks up for that folder. Paths are handed on with backslashes, as a caller does.
	/// </summary>
	internal class FunctionTree
	{
		public const string SCL_NS = "http://www.iec.ch/61850/2003/SCL";
		public const string XSI_NS = "http://www.w3.org/2001/XMLSchema-instance";
		public const string ESLD_NS = "http://www.sld.example/61850/2006/SCL_SLD";
		public const string SXY_NS = "http://www.iec.ch/61850/2003/SCLcoordinates";

		/// <summary>
		/// Holds a Private marker, the DOIs added to LLN0 and to LNs, the mandatory GGIO LN and its
		/// type, DO types, the StatUrg data set and two report controls. The second control points
		/// at data set CB, so it collides with BREAKER's rcbCB. The swRev sAddr is the text that
		/// the tests see replaced by a function version such as v:1.
		/// </summary>
		public const string MANDATORY = "<SCLElements xmlns='" + SCL_NS + "'><Private type='Mand'>m</Private>" +
			"<LLN0DOIs><DOI name='Health'/></LLN0DOIs>" +
			"<LNDOIs><DOI name='NamPlt'><DAI name='swRev' sAddr='v:versionnumber of the functionblock'/></DOI></LNDOIs>" +
			"<LNodeType id='LLN0' lnClass='LLN0'><DO name='NamPlt' type='LPL'/></LNodeType>" +
			"<LNodeType id='LN' lnClass='LN'><DO name='NamPlt' type='LPL'/></LNodeType>" +
			"<LNodeType id='M_GGIO' lnClass='GGIO'/><LNs><LN lnClass='GGIO' inst='1' lnType='M_GGIO'/></LNs>" +
			"<DOTypesAndEnums><DOType id='LPL'/><DOType id='DEL_simple'/><DOType id='WYE_simple'/><DOType id='DEL_limit'/></DOTypesAndEnums>" +
			"<LLN0DataSet><DataSet name='StatUrg'><FCDA lnClass='LLN0' doName='Health' fc='ST'/></DataSet></LLN0DataSet>" +
			"<ReportControls><ReportControl name='rcbStatUrg' datSet='StatUrg'/><ReportControl name='rcbMand' datSet='CB'/></ReportControls>" +
			"</SCLElements>";

		/// <summary>
		/// Header ids take the form name-number: the tests expect the part before '-' as FBRef text
		/// and the number in NamPlt, e.g. CB-2 gives v:2 on its XCBR and CSWI LNs. The tests expect
		/// this PhyNam sAddr to come out as NA:NA.
		/// </summary>
		public static readonly string DEVICE = Scl("DEV-1", "",
			"<LN lnClass='LPHD' inst='1' lnType='DEV_LPHD'><DOI name='PhyNam'><DAI name='vendor' sAddr='IED:IED'/></DOI></LN>",
			"<LNodeType id='DEV_LLN0' lnClass='LLN0'/><LNodeType id='DEV_LPHD' lnClass='LPHD'/>");
		public static readonly string BREAKER = Scl("CB-2",
			"<DataSet name='CB'><FCDA prefix='CB' lnClass='XCBR' lnInst='120' fc='ST'/><FCDA prefix='CB' lnClass='CSWI' lnInst='120' fc='ST'/></DataSet>" +
			"<ReportControl name='rcbCB' datSet='CB'/>",
			LN("CB", "XCBR", "120", "CB_XCBR") + LN("CB", "CSWI", "120", "CB_CSWI"),
			"<LNodeType id='CB_LLN0' lnClass='LLN0'/><LNodeType id='CB_XCBR' lnClass='XCBR'/><LNodeType id='CB_CSWI' lnClass='CSWI'/>" +
			"<DOType id='DPC'/><EnumType id='Dbpos'/>");
		/// <summary>
		/// Repeats CB_XCBR, DPC and Dbpos from BREAKER so the tests can check that types are merged
		/// once; only the DCO data set has a report control.
		/// </summary>
		public static readonly string DISCONNECTOR = Scl("DC-1",
			"<DataSet name='ESW'><FCDA prefix='ESW' lnClass='XSWI' lnInst='124' fc='ST'/></DataSet>" +
			"<DataSet name='DCO'><FCDA prefix='DCO' lnClass='XSWI' lnInst='122' fc='ST'/></DataSet><ReportControl name='rcbDCO' datSet='DCO'/>",
			LN("DCO", "XSWI", "122", "DC_XSWI") + LN("ESW", "XSWI", "124", "DC_XSWI"),
			"<LNodeType id='DC_LLN0' lnClass='LLN0'/><LNodeType id='DC_XSWI' lnClass='XSWI'/><LNodeType id='CB_XCBR' lnClass='XCBR'/>" +
			"<DOType id='DPC'/><EnumType id='Dbpos'/>");

		/// <summary>
		/// A GUID-named folder per instance gives each FunctionTree its own files, so tests never
		/// see each other's trees.
		/// </summary>
		private string m_sRoot = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

		public FunctionTree(string sMandatoryFolder = "Feeder")
		{
			// The mandatory file name ends with the folder name; the default matches the Feeder
			// folder that Application writes into.
			Write(@"FI IED Common\Mandatory Elements\SCL_MandatoryElements" + sMandatoryFolder + ".xml", MANDATORY);
		}

		/// <summary>
		/// Writes a file at a backslash path below the root and returns its full backslash path.
		/// </summary>
		public string Write(string sPath, string sXml)
		{
			// Backslashes become forward slashes so Path.Combine and CreateDirectory also work
			// where '\' is not a separator.
			string sFile = Path.Combine(m_sRoot, sPath.Replace('\\', '/'));
			Directory.CreateDirectory(Path.GetDirectoryName(sFile));
			File.WriteAllText(sFile, sXml);
			// Turned back into backslashes, the form a caller hands to CreateSCLFile.
			return sFile.Replace('/', '\\');
		}

		public string Application(string sName, string sXml)
		{
			return Write(@"Functions\Application\Control\Switchgear\Feeder\" + sName, sXml);
		}

		public MIMICDecoder Mimic(string sObjects)
		{
			// MIMICDecoder reads every direct child element of the root, so sObjects may mix
			// Object, Node, Busbar, Ground and Triangle elements.
			return new MIMICDecoder(Write("mimic.xml", "<MIMIC>" + sObjects + "</MIMIC>"));
		}

		public static string Scl(string sHeaderId, string sLN0, string sLNs, string sTypes)
		{
			// The IED is always named T with one LDevice LD0 whose LN0 has type DEV_LLN0;
			// arguments are inserted unescaped, so callers pass escaped XML such as &apos;.
			return "<SCL xmlns='" + SCL_NS + "'><Header id='" + sHeaderId + "'/><IED name='T'><AccessPoint name='AP1'><Server>" +
				"<LDevice inst='LD0'><LN0 lnClass='LLN0' inst='' lnType='DEV_LLN0'>" + sLN0 + "</LN0>" + sLNs + "</LDevice>" +
				"</Server></AccessPoint></IED><DataTypeTemplates>" + sTypes + "</DataTypeTemplates></SCL>";
		}

		public static string LN(string sPrefix, string sClass, string sInst, string sType)
		{
			return "<LN prefix='" + sPrefix + "' lnClass='" + sClass + "' inst='" + sInst + "' lnType='" + sType + "'/>";
		}

		public static string SAObjects(string sName, string sOtherObjects)
		{
			// sOtherObjects follows the Function object and must use the commonSA prefix declared
			// on this root.
			return "<commonSA:SAObjects xmlns:commonSA='commonSA.dravevio.com'><commonSA:Object type='Function'>" +
				"<commonSA:Name>" + sName + "</commonSA:Name><commonSA:Node fbRevision='1'/><commonSA:Menu/><commonSA:Parameters/>" +
				"</commonSA:Object>" + sOtherObjects + "</commonSA:SAObjects>";
		}

		public static XmlDocument Generate(string[] aApplications, string[] aSystems, MIMICDecoder oMimic = null, string sSchemaVersion = "2003")
		{
			SCLFileGenerator oGenerator = new SCLFileGenerator();
			if (oMimic == null)
				return oGenerator.CreateSCLFile(aApplications, aSystems, "Hdr", "IED1", "T1", "1.0", "", "PCM1", false, false, "1", sSchemaVersion);
			return oGenerator.CreateSCLFile(aApplications, aSystems, "Hdr", "IED1", "T1", "1.0", "", "PCM1", false, false, oMimic, "1", sSchemaVersion);
		}

		/// <summary>
		/// Generates a feeder: BREAKER and the second application, with DEVICE as the system function.
		/// </summary>
		public static XmlDocument GenerateFeeder(FunctionTree oTree, string sSecondApplication, MIMICDecoder oMimic = null)
		{
			// The breaker comes first, so after the system function it is numbered 2; the second
			// application is always written to DC.xml.
			return Generate(
				new[] { oTree.Application("CB.xml", BREAKER), oTree.Application("DC.xml", sSecondApplication) },
				new[] { oTree.Write(@"Functions\System\Dev.xml", DEVICE) }, oMimic);
		}

		/// <summary>
		/// Joins the values (attributes) or texts (elements) that the XPath selects with ",".
		/// Prefixes: s (SCL), c (commonSA), sxy and esld.
		/// </summary>
		public static string Values(XmlNode oNode, string sXPath)
		{
			// The SCL default namespace must be addressed through the s prefix, since XPath 1.0
			// has no default namespace.
			XmlNamespaceManager oManager = new XmlNamespaceManager(new NameTable());
			oManager.AddNamespace("s", SCL_NS);
			oManager.AddNamespace("c", "commonSA.dravevio.com");
			oManager.AddNamespace("sxy", SXY_NS);
			oManager.AddNamespace("esld", ESLD_NS);
			ArrayList aValues = new ArrayList();
			foreach (XmlNode oSelected in oNode.SelectNodes(sXPath, oManager))
				aValues.Add(oSelected.Value ?? oSelected.InnerText);
			// No match yields an empty string, which tests compare against for absent or empty
			// nodes.
			return String.Join(",", (string[])aValues.ToArray(typeof(string)));
		}
	}
}
