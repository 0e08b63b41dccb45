using System.IO;
using System.Xml;
using Xunit;
using static SCLFileGenerator.Tests.FunctionTree;

namespace SCLFileGenerator.Tests
{
	/// <summary>
	/// What a saved SCL file shows of the second breaker, the ground symbols and the schema location.
	/// </summary>
	public class SavedFileTests
	{
		[Fact]
		public void SavesSecondBreakerGroundAndSchemaLocation()
		{
			FunctionTree oTree = new FunctionTree();
			XmlDocument oSCL = Generate(
				new[] { oTree.Application("CB.xml", Scl("CB-1", "", LN("CB", "XCBR", "120", "X") + LN("CB", "XCBR", "71", "X"), "")) },
				new string[0],
				oTree.Mimic("<Object type='1' x='2' y='3'><Node name='N1'/></Object>" +
					"<Object type='2' x='6' y='3'><Node name='grounded' x='6' y='5'/><Node name='grounded' x='7' y='5'/></Object>" +
					"<Node name='N1'/><Node name='grounded'/><Ground x='6' y='6' dir='LEFT'/>"));
			StringWriter oSaved = new StringWriter();
			oSCL.Save(oSaved);

			Assert.Equal("Q01,120,Q02,71", Values(oSCL, "//s:ConductingEquipment/@name|//s:ConductingEquipment/s:LNode/@lnInst"));
			Assert.Equal("west", Values(oSCL, "//s:ConnectivityNode[@name='grounded']/@esld:dir"));
			// The second grounded terminal draws a line to the first one's place.
			Assert.Contains("<esld:Line>", oSaved.ToString());
			Assert.Contains("<esld:StopAt sxy:x=\"18\" sxy:y=\"15\" esld:dir=\"north\" />", oSaved.ToString());
			Assert.Contains("xsi:schemaLocation=\"http://www.iec.ch/61850/2003/SCL SCL.xsd\"", oSaved.ToString());
		}
	}
}
