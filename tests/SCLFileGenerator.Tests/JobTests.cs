/*
 * Each fact runs CreateSCLFile through FunctionTree and checks one part of the output: merged IED
 * content with the mandatory elements, the private parts that name functions, the Substation built
 * from logical nodes, and its layout from a mimic file. Every fact builds its own FunctionTree, so
 * no files carry over.
 */
using System.Xml;
using Xunit;
using static SCLFileGenerator.Tests.FunctionTree;

namespace SCLFileGenerator.Tests
{
	/// <summary>
	/// One test a job of CreateSCLFile.
	/// </summary>
	public class JobTests
	{
		[Fact]
		public void MergesSclFunctionsAndMandatoryElements()
		{
			XmlDocument oSCL = GenerateFeeder(new FunctionTree(), DISCONNECTOR);

			// These come from Generate's fixed arguments, not from the function files' own Header
			// ids or IED name T.
			Assert.Equal("Hdr,IED1", Values(oSCL, "/s:SCL/s:Header/@id|/s:SCL/s:IED/@name"));
			// The mandatory LN goes in before the merged LNs: system function first, then the applications.
			Assert.Equal("GGIO,LPHD,XCBR,CSWI,XSWI,XSWI", Values(oSCL, "//s:LDevice/s:LN/@lnClass"));
			// NamPlt carries the version of each LN's own function.
			Assert.Equal("v:1,v:2,v:2,v:1,v:1", Values(oSCL, "//s:LN/s:DOI[@name='NamPlt']/s:DAI/@sAddr"));
			// Health comes from the mandatory LLN0DOIs; no function file gives LN0 a DOI.
			Assert.Equal("Health", Values(oSCL, "//s:LN0/s:DOI/@name"));
			Assert.Equal("Health", Values(oSCL, "//s:LN0/s:DataSet[@name='StatUrg']/s:FCDA/@doName"));
			// DC_XSWI had no DO in its file; NamPlt is the DO of the mandatory LN type.
			Assert.Equal("NamPlt", Values(oSCL, "//s:LNodeType[@id='DC_XSWI']/s:DO/@name"));
			Assert.Equal("M_GGIO", Values(oSCL, "//s:LNodeType[@lnClass='GGIO']/@id"));
		}

		[Fact]
		public void AddsPrivatePart()
		{
			XmlDocument oSCL = GenerateFeeder(new FunctionTree(), SAObjects("IO", ""));

			Assert.Equal("IO", Values(oSCL, "//s:IED/s:Private[@type='DRAVEVIO_CommonSA_FBDescription']/c:SAObjects/c:Object/c:Name"));
			// Both come out empty because Generate passes false for the menu and parameter flags.
			Assert.Equal("", Values(oSCL, "//c:Object/c:Menu|//c:Object/c:Parameters"));
			Assert.Equal("PCM1", Values(oSCL, "//s:IED/s:Private[@type='DRAVEVIO_PCMObjectTypeName']"));
			// Ids count in order: DEV from the system file, then CB and the SAObjects name IO; the
			// text is the header id part before '-'.
			Assert.Equal("1,DEV,2,CB,3,IO", Values(oSCL, "//c:Component/@id|//c:FBRef"));
			// The XCBR LN points back to its function's component id, 2 for the breaker.
			Assert.Equal("2", Values(oSCL, "//s:LN[@lnType='CB_XCBR']/s:Private[@type='DRAVEVIO_CommonSA_FunctionInstanceRef']"));
			Assert.Equal("m", Values(oSCL, "//s:IED/s:Private[@type='Mand']"));

			// A quote in the function type is matched like any other character.
			FunctionTree oTree = new FunctionTree();
			// &apos; parses to a literal quote, so the header id and lnType contain O'B.
			XmlDocument oQuoted = Generate(new[] { oTree.Application("CB.xml", BREAKER), oTree.Application("OB.xml", Scl("O&apos;B-1", "", LN("", "GGIO", "5", "O&apos;B_GGIO"), "")) }, new string[0]);
			Assert.Equal("2", Values(oQuoted, "//s:LN[@inst='5']/s:Private"));
		}

		[Fact]
		public void BuildsSubstationFromLogicalNodes()
		{
			XmlDocument oSCL = GenerateFeeder(new FunctionTree(), DISCONNECTOR);

			// The Substation goes in before the IED.
			Assert.Equal("IED1", Values(oSCL, "/s:SCL/s:Substation/following-sibling::*[1]/@name"));
			Assert.Equal("LLN0,GGIO", Values(oSCL, "//s:Bay[@name='BAY']/s:LNode/@lnClass"));
			// XCBR and CSWI share Q01 of type CBR; the DCO and ESW switches become Q3 and Q5 of
			// type DIS.
			Assert.Equal("Q01,CBR,Q3,DIS,Q5,DIS", Values(oSCL, "//s:Bay/s:ConductingEquipment/@*[name()='name' or name()='type']"));
			Assert.Equal("XCBR,CSWI", Values(oSCL, "//s:ConductingEquipment[@name='Q01']/s:LNode/@lnClass"));

			// Each IED's own logical devices are listed once, under its name.
			FunctionTree oTree = new FunctionTree();
			XmlDocument oTwoIEDs = Generate(new[] { oTree.Application("TWO.xml", Scl("TWO-1", "", LN("", "PTOC", "1", "P"), "").Replace("</IED>",
				"</IED><IED name='U'><AccessPoint name='AP1'><Server><LDevice inst='LD1'><LN0 lnClass='LLN0' inst='' lnType='U'/></LDevice></Server></AccessPoint></IED>")) }, new string[0]);
			// LD0 of the renamed first IED appears three times under IED1, while the second IED
			// keeps its name U for LD1.
			Assert.Equal("IED1,LD0,IED1,LD0,IED1,LD0,U,LD1", Values(oTwoIEDs, "//s:Bay/s:LNode/@*[name()='iedName' or name()='ldInst']"));
		}

		[Fact]
		public void LaysOutSubstationFromMimic()
		{
			FunctionTree oTree = new FunctionTree();
			XmlDocument oSCL = GenerateFeeder(oTree, DISCONNECTOR,
				oTree.Mimic("<Object type='1' x='10' y='6' id='1' label='CB'><Node name='Busbar1/N1' x='10' y='2'/><Node name='N2'/></Object>" +
					"<Object type='11' x='10' y='10' id='2'><Node name='N2'/><Node name='N3'/></Object>" +
					"<Node name='N2'/><Node name='N3'/><Busbar name='Busbar1'><Node name='Busbar1/N1'/></Busbar>" +
					"<Triangle x='10' y='14' dir='DOWN'><Node name='N3'/></Triangle>"));

			// Q5 has no drawing object and is removed.
			Assert.Equal("Q01,Q3,IFL1", Values(oSCL, "//s:Bay/s:ConductingEquipment/@name"));
			// Diagram places are scaled by three: Q01 drawn at (10,6) comes out at 30,18, and the
			// triangle at (10,14) becomes IFL1 at 30,42.
			Assert.Equal("30,18,CB,30,30,30,42,vertical", Values(oSCL, "//s:ConductingEquipment/@sxy:*|//s:ConductingEquipment/@esld:*"));
			// The busbar part of a node name is dropped in terminals: Busbar1/N1 becomes N1.
			Assert.Equal("N1,N2,N2,N3,N3", Values(oSCL, "//s:ConductingEquipment/s:Terminal/@cNodeName"));
			// Nodes outside busbars go into bay BAY, while busbar nodes go into a bay named after
			// the busbar.
			Assert.Equal("TEMPLATE/3/BAY/N2,TEMPLATE/3/BAY/N3", Values(oSCL, "//s:Bay[@name='BAY']/s:ConnectivityNode/@pathName"));
			Assert.Equal("TEMPLATE/3/Busbar1/N1", Values(oSCL, "//s:Bay[@name='Busbar1']/s:ConnectivityNode/@pathName"));
		}
	}
}
