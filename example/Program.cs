/*
 * Splits the two ';'-separated function file lists, calls CreateSCLFile with fixed header and IED
 * settings, and saves the resulting XmlDocument to the output path. A MIMICDecoder built from the
 * fourth argument is passed on when one is given. Exit code 0 means the file was saved; any
 * exception prints its message and HelpLink to standard error and returns 1.
 */
using System;
using System.Xml;
using MIMIC;

namespace SCLFileGeneratorExample
{
	/// <summary>
	/// Generates the SCL file of one IED from its function files and, when one is given, from
	/// its single line diagram (mimic) file.
	/// </summary>
	class Program
	{
		static int Main(string[] args)
		{
			const string sHeaderId = "Example";
			const string sIEDName = "IED1";
			const string sIEDType = "FeederIED";
			const string sIEDConfigVersion = "1.0";
			const string sSchemaLocation = "";
			const string sPCMObjectTypeName = "FeederIED";
			const bool bMenusEnabled = false;
			const bool bParametersEnabled = false;
			const string sVersion = "1";
			// The tests show that only "2006" selects the 2006 SCL namespace; this value and any
			// other yield the 2003 namespace and schema location.
			const string sSchemaVersion = "2003";

			// Fewer than three or more than four arguments print the usage and exit before any
			// file is read.
			if (args.Length < 3 || args.Length > 4)
			{
				Console.Error.WriteLine("usage: SCLFileGeneratorExample OUTPUT APPLICATION_FUNCTIONS SYSTEM_FUNCTIONS [MIMIC]");
				Console.Error.WriteLine("  APPLICATION_FUNCTIONS and SYSTEM_FUNCTIONS are ';'-separated lists of function file paths; SYSTEM_FUNCTIONS may be \"\".");
				return 1;
			}
			try
			{
				string[] aApplicationFunctionFilePaths = args[1].Split(';');
				// An empty SYSTEM_FUNCTIONS argument splits into one empty entry, which the tests
				// show CreateSCLFile skipping.
				string[] aSystemFunctionFilePaths = args[2].Split(';');
				SCLFileGenerator.SCLFileGenerator oGenerator = new SCLFileGenerator.SCLFileGenerator();
				XmlDocument oSCLFile;

				// MIMICDecoder loads and parses the mimic file in its constructor, so a missing or
				// malformed mimic file throws here and ends in the catch below.
				if (args.Length == 4)
					oSCLFile = oGenerator.CreateSCLFile(aApplicationFunctionFilePaths, aSystemFunctionFilePaths,
						sHeaderId, sIEDName, sIEDType, sIEDConfigVersion, sSchemaLocation, sPCMObjectTypeName,
						bMenusEnabled, bParametersEnabled, new MIMICDecoder(args[3]), sVersion, sSchemaVersion);
				else
					oSCLFile = oGenerator.CreateSCLFile(aApplicationFunctionFilePaths, aSystemFunctionFilePaths,
						sHeaderId, sIEDName, sIEDType, sIEDConfigVersion, sSchemaLocation, sPCMObjectTypeName,
						bMenusEnabled, bParametersEnabled, sVersion, sSchemaVersion);
				oSCLFile.Save(args[0]);
				return 0;
			}
			catch (Exception eX)
			{
				// HelpLink names the function file that broke the generation.
				Console.Error.WriteLine(eX.Message);
				Console.Error.WriteLine(eX.HelpLink);
				return 1;
			}
		}
	}
}
