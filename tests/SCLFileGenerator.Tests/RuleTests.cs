using System;
using System.Xml;
using Xunit;
using static SCLFileGenerator.Tests.FunctionTree;

namespace SCLFileGenerator.Tests
{
	/// <summary>
	/// The rules, branches and error paths that the jobs of CreateSCLFile rest on.
	/// </summary>
	public class RuleTests
	{
		[Fact]
		public void FindsMandatoryFileBesideCommunicationFolder()
		{
			// Only 5 parts are dropped after a "Communication" folder, so the root stays the tree's.
			FunctionTree oTree = new FunctionTree("Iec");
			XmlDocument oSCL = Generate(new[] { oTree.Write(@"Functions\Station\Communication\Iec\CB.xml", BREAKER) }, new string[0]);

			Assert.Equal("StatUrg", Values(oSCL, "//s:LN0/s:DataSet[@name='StatUrg']/@name"));
		}

		[Fact]
		public void ReadsOnlyFunctionFilesThatAreGiven()
		{
			FunctionTree oTree = new FunctionTree();
			string sBreaker = oTree.Application("CB.xml", BREAKER);
			string sBroken = oTree.Application("Broken.xml", "<SCL");

			Assert.Equal(sBroken, Assert.ThrowsAny<Exception>(() => Generate(new[] { sBreaker, sBroken }, new string[0])).HelpLink);
			// null and "" entries are skipped, and a file whose root is neither SCL nor SAObjects adds nothing.
			Assert.Equal(Generate(new[] { sBreaker }, new string[0]).OuterXml,
				Generate(new[] { sBreaker, null, "", oTree.Application("Other.xml", "<Other/>") }, new[] { "", null }).OuterXml);
			Assert.IsType<XmlDeclaration>(Assert.Single(Generate(new string[0], new string[0]).ChildNodes));
		}

		[Fact]
		public void MergesTypesDataSetsAndReportControlsOnce()
		{
			XmlDocument oSCL = GenerateFeeder(new FunctionTree(), DISCONNECTOR);

			// DISCONNECTOR repeats CB_XCBR, DPC and Dbpos; CB_LLN0 and DC_LLN0 are of class LLN0.
			Assert.Equal("DEV_LLN0,M_GGIO,DEV_LPHD,CB_XCBR,CB_CSWI,DC_XSWI,DPC,Dbpos,LPL", Values(oSCL, "//s:DataTypeTemplates/*/@id"));
			Assert.Equal("120,120", Values(oSCL, "//s:LN0/s:DataSet[@name='CB']/s:FCDA/@lnInst"));
			// DCO's FCDAs stand in the second data set of DISCONNECTOR's LN0.
			Assert.Equal("StatUrg,CB,DCO,ESW", Values(oSCL, "//s:LN0/s:DataSet/@name"));
			// The mandatory rcbMand is left out: rcbCB already names the data set CB.
			Assert.Equal("rcbCB,rcbDCO,rcbStatUrg", Values(oSCL, "//s:LN0/s:ReportControl/@name"));
		}

		[Fact]
		public void AddsMandatoryTypesAndValuesWhereUsed()
		{
			FunctionTree oTree = new FunctionTree();
			XmlDocument oSCL = Generate(
				new[] { oTree.Application("ME.xml", Scl("ME-1", "",
					LN("", "RFUF", "1", "ME") + LN("", "QVVR", "1", "ME") + LN("", "RFLO", "1", "ME") + LN("", "PTOC", "1", "ME"),
					"<LNodeType id='ME' lnClass='MMXU'><DO name='PhV' type='DEL_simple'/></LNodeType>")) },
				new[] { oTree.Write(@"Functions\System\Dev.xml", DEVICE) });
			XmlDocument oBoth = Generate(
				new[] { oTree.Application("WYE.xml", Scl("WYE-1", "", "",
					"<LNodeType id='WYE' lnClass='MMXU'><DO name='PhV' type='DEL_simple'/><DO name='A' type='WYE_simple'/></LNodeType>")) },
				new string[0]);

			Assert.Equal("LPL,DEL_simple", Values(oSCL, "//s:DOType/@id"));
			Assert.Equal("LPL,DEL_simple,WYE_simple,DEL_limit", Values(oBoth, "//s:DOType/@id"));
			Assert.Equal("RFUF,QVVR,RFLO", Values(oSCL, "//s:DOI[@name='NamPlt']/s:DAI[@name='lnNs']/../../@lnClass"));
			Assert.Equal("NA:NA", Values(oSCL, "//s:LN[@lnClass='LPHD']/s:DOI[@name='PhyNam']/s:DAI/@sAddr"));
		}

		[Fact]
		public void SelectsSchemaVersion()
		{
			string[] aApplications = { new FunctionTree().Application("CB.xml", BREAKER) };
			XmlElement o2006 = Generate(aApplications, new string[0], null, "2006").DocumentElement;
			XmlElement oOther = Generate(aApplications, new string[0], null, "2007").DocumentElement;

			Assert.Equal("http://www.iec.ch/61850/2006/SCL", o2006.GetAttribute("xmlns"));
			Assert.Equal("http://www.iec.ch/61850/2006/SCL SCL.xsd", o2006.GetAttribute("schemaLocation", XSI_NS));
			Assert.Equal("http://www.iec.ch/61850/2003/SCL", oOther.GetAttribute("xmlns"));
			Assert.Equal("http://www.iec.ch/61850/2003/SCL SCL.xsd", oOther.GetAttribute("schemaLocation", XSI_NS));
		}

		[Fact]
		public void ListsFunctionsAndObjectsInOnePrivatePart()
		{
			FunctionTree oTree = new FunctionTree();
			XmlDocument oSCL = Generate(
				new[] { oTree.Application("CB.xml", BREAKER), oTree.Application("IO.xml", SAObjects("IO", "<commonSA:Object type='Setting'/>")),
					oTree.Application("IOB.xml", SAObjects("IOB", "")) },
				new[] { oTree.Write(@"Functions\System\Dev.xml", DEVICE), oTree.Write(@"Functions\System\Plain.xml", Scl("PLAIN", "", "", "")) });

			Assert.Equal("Function,Setting,Function", Values(oSCL, "(//s:Private[@type='DRAVEVIO_CommonSA_FBDescription']/c:SAObjects)[1]/c:Object/@type"));
			// System functions are numbered first; PLAIN has no "-" and gets no component.
			Assert.Equal("1,DEV,2,CB,3,IO,4,IOB", Values(oSCL, "//c:Component/@id|//c:FBRef"));
		}

		[Fact]
		public void GroupsSwitchgearByInstanceAndPrefix()
		{
			FunctionTree oTree = new FunctionTree();
			XmlDocument oSCL = Generate(new[] { oTree.Application("SW.xml", Scl("SW-1", "",
				LN("CB", "XCBR", "80", "S") + LN("CB", "CSWI", "120", "S") + LN("CB", "XCBR", "70", "S") +
				LN("DCO", "XSWI", "122", "S") + LN("DCO3", "XSWI", "123", "S") + LN("ESW", "XSWI", "124", "S") + LN("ESW3", "XSWI", "125", "S") +
				LN("CB", "XCBR", "200", "S") + LN("X", "XSWI", "201", "S"), "")) }, new string[0]);

			Assert.Equal("80,120,70", Values(oSCL, "//s:ConductingEquipment[@name='Q01']/s:LNode/@lnInst"));
			Assert.Equal("Q01,CBR,Q3,DIS,Q4,DIS,Q5,DIS,Q6,DIS,Q100,CBR,Q101,", Values(oSCL, "//s:ConductingEquipment/@*[name()='name' or name()='type']"));
		}

		[Fact]
		public void LaysOutVirtualCopiesBusbarTerminalsAndGround()
		{
			FunctionTree oTree = new FunctionTree();
			XmlDocument oSCL = Generate(new[] { oTree.Application("CB.xml", BREAKER) }, new string[0],
				oTree.Mimic("<Object type='1' x='2' y='3'><Node name='Busbar1/N1'/></Object><Object type='1' x='8' y='3' virtual='true' master='1'/>" +
					"<Node name='grounded' x='1' y='1'/><Ground x='4' y='9' dir='UP'/><Ground x='5' y='9' dir='RIGHT'/>"));

			// The virtual object gets a copy of Q01 that names its master.
			Assert.Equal("Q01,6,9,Q01_Slave,24,9,Q01", Values(oSCL, "//s:ConductingEquipment/@name|//s:ConductingEquipment/@sxy:*|//s:ConductingEquipment/@esld:master"));
			Assert.Equal("TEMPLATE/3/Busbar1/N1,TEMPLATE,3,Busbar1,N1", Values(oSCL, "//s:ConductingEquipment[@name='Q01']/s:Terminal/@*"));
			// The grounded node is placed at the first ground symbol, not at its own place.
			Assert.Equal("grounded,TEMPLATE/3/BAY/grounded,12,27,north", Values(oSCL, "//s:ConnectivityNode[@name='grounded']/@*"));
		}
	}
}
