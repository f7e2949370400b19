/*
 * Runs an external copy-number program for one sample and turns its tab-separated result file into
 * bookmark regions for the host. EvaluateCNVAlgorithm first sets tempDir. When RunApp is on,
 * runApp writes the sample's SNP data to an input file, unless a directory of ready inputs is
 * configured, then launches the configured executable with templated arguments. When RunApp is
 * off, a result file already in tempDir is read instead. parseAppOutput then keeps rows whose
 * confidence passes the threshold. The shared settings object, tempDir, the last command line and
 * the lists of created files are the state carried between these steps.
 */
using System;
using System.IO;
using System.Text;
using System.Configuration;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Illumina.GenomeStudio.ColumnPlugin;

namespace UniversalCNVAdapterPlugin {
    /// <summary>
    /// Host-facing plug-in class: each call works on one sample, and the sample ID (or the sample
    /// name when the ID is blank) names that sample's input, output and log files.
    /// </summary>
    public class UniversalCNVAdapter : CNVAlgorithm {
        /// <summary>
        /// Column names matched against the comma-separated column lists in the settings; some,
        /// such as Chromosome, are used both when writing input rows and when reading result rows.
        /// </summary>
        private const String SNPName                = "SNPName";
	private const String Chromosome             = "Chromosome";
	private const String Position               = "Position";
	private const String LogRRatio              = "LogRRatio";
	private const String BAlleleFreq            = "BAlleleFreq";
	private const String XRaw 	            = "XRaw";
	private const String YRaw 		    = "YRaw";
        private const String XNorm                  = "XNorm";
	private const String YNorm 	            = "YNorm";
	private const String Call 		    = "Call";
	private const String HetFreq 		    = "HetFreq";
	private const String ExpClusters 	    = "ExpClusters";
	private const String IntensityOnly 	    = "IntensityOnly";
	private const String SampleID 		    = "SampleID";
	private const String Start 		    = "Start";
	private const String Stop 		    = "Stop";
	private const String Value 		    = "Value";
	private const String Confidence 	    = "Confidence";
        /// <summary>
        /// Set by setTempDir at the start of every evaluation and used for generated input files
        /// and for the result file read back.
        /// </summary>
        private String tempDir;
        /// <summary>
        /// Last command line built by runApp; it is quoted in the missing-output error so the user
        /// can check the arguments.
        /// </summary>
        private String args;
        /// <summary>
        /// Static, so every instance shares one settings object, and the AlgorithmProperties setter
        /// replaces it for all of them.
        /// </summary>
        private static UniversalCNVAdapterProperties properties = new UniversalCNVAdapterProperties();
        /// <summary>
        /// Paths that deleteTempFiles removes; the code only appends to these lists, so they grow
        /// over repeated runs on one instance.
        /// </summary>
        private List<string> inputFiles                         = new List<string>();
        private List<string> outputFiles                        = new List<string>();
        private ISampleAndChromosomeData2 projectData;

        public UniversalCNVAdapter() {}

        /// <summary>
        /// Each stage's exception is rewrapped with a stage prefix, keeping the original as inner
        /// exception. Temp files are deleted only after parsing succeeds, so a failure leaves the
        /// files in place for inspection.
        /// </summary>
        public override List<CNVBookmarkRegion> EvaluateCNVAlgorithm(ISampleAndChromosomeData2 projectData) {
        	this.projectData       = projectData;
        	setTempDir();
    	List<CNVBookmarkRegion> cnvbook     = new List<CNVBookmarkRegion>();
    	String outputDir     = "";

        if(properties.RunApp) {
            try {
                outputDir          = runApp(projectData);
            }
            catch (Exception e) {
                throw new Exception("Exception during runApp: " + e.Message, e);
            }

        } else {
            // With RunApp off, the result file is expected to be in tempDir already, written by an
            // earlier run or by hand.
            outputDir				= tempDir;
        }

	try { 
	    	cnvbook			= parseAppOutput(outputDir, projectData);
	} catch (Exception e) {
	        throw new Exception("Exception during parseAppOutput: " + e.Message, e);
    }	
	if(properties.DeleteTempFiles) { deleteTempFiles(); }	

		return cnvbook;
	}

	/// <summary>
	/// Reads the result file from tempDir. For example, sample "S1" with additional extension
	/// ".cnv" and extension ".txt" gives tempDir\S1.cnv.txt. Without an additional extension it
	/// gives tempDir\S1.txt.
	/// </summary>
	private List<CNVBookmarkRegion> parseAppOutput(String outputDir, ISampleAndChromosomeData2 projectData) {
		List<CNVBookmarkRegion> cnvbook = new List<CNVBookmarkRegion>();

		String sampleID				= projectData.SampleID;
		if(sampleID == "")
		  sampleID = projectData.SampleName;

		String cnvOutput			= "";
	    if(properties.OutputFilesAdditionalExtension == "")
		cnvOutput				= tempDir + "\\" + sampleID + properties.OutputFilesExtension;
	    else 
		cnvOutput				= tempDir + "\\" + sampleID + properties.OutputFilesAdditionalExtension + properties.OutputFilesExtension;

        	if(!File.Exists(cnvOutput)) {
        		String exceptionMessage	= "";
        		exceptionMessage   	+= "The CNV algorithm's output file: " + cnvOutput + "\n was not found.  \n\n";
	    	exceptionMessage	+= "Please check the OutputFilesExtension setting \n";
			exceptionMessage	+= "and the temporary directory at " + tempDir + "\n";
			exceptionMessage	+= "to confirm the correct output filename.\n\n";
			exceptionMessage	+= "Also confirm correct command line arguments: \n\n";
			exceptionMessage	+= args;
			throw new Exception(exceptionMessage);        		
		}
	
		// OutputFileColumns gives the column order of the result file. A name missing from it
		// makes Array.IndexOf return -1, and indexing cols with -1 throws, which surfaces as a
		// parse exception.
		String[] outputCols 		= properties.OutputFileColumns.Split(',');
		String[] outputFileLines    	= File.ReadAllLines(cnvOutput);
		// The first OutputFileHeaderSkipLines lines are skipped. A blank or short line after them
		// has too few fields and fails in the parse calls below.
		for(int lineIndex = properties.OutputFileHeaderSkipLines; lineIndex < outputFileLines.Length; lineIndex++) {
			String currentLine  	= outputFileLines[lineIndex].Trim();
			String[] cols       	= currentLine.Split('\t');

			int confidenceIndex	= Array.IndexOf(outputCols, Confidence);
			
			float confidenceValue 	= float.Parse(cols[confidenceIndex], CultureInfo.InvariantCulture);
			// Only rows with confidence strictly above ScoreThreshold are kept. With a threshold
			// of 10, a row at 10 is dropped and a row at 10.5 is kept. A NaN confidence also fails
			// the comparison and is dropped.
			if(!(confidenceValue > properties.ScoreThreshold)) { continue; }
			
			CNVBookmarkRegion  cnv = new CNVBookmarkRegion();
			int chrIndex        = Array.IndexOf(outputCols, Chromosome);
			int startIdx        = Array.IndexOf(outputCols, Start);
			int stopIdx         = Array.IndexOf(outputCols, Stop);
			int valueIdx        = Array.IndexOf(outputCols, Value);

			// Numeric chromosome codes written by the tool (23, 24, 25, 99) are turned back into
			// names before storing.
			String chr		    = getStringChromosome(cols[chrIndex]);
			cnv.chr             = chr;
			cnv.start           = int.Parse(cols[startIdx]);
			cnv.stop            = int.Parse(cols[stopIdx]);
			cnv.value           = float.Parse(cols[valueIdx], CultureInfo.InvariantCulture);
			cnv.confidence      = confidenceValue;

			cnvbook.Add(cnv);
	}

		return cnvbook;
	}

	/// <summary>
	/// Checks that ExePath is set and exists, prepares the input, runs the tool to completion and
	/// returns tempDir as the output directory.
	/// </summary>
	private String runApp(ISampleAndChromosomeData2 projectData) {
		if(properties.ExePath == "") {
				String exceptionMessage		= "";
				exceptionMessage			+= "Error: The ExePath setting is currently blank.\n\n";
				exceptionMessage			+= "Please verify that you have obtained the 3rd party CNV Analysis executable program before using this plug-in.\n\n";
			exceptionMessage			        += "Use the full path to the 3rd party executable as ExePath in the config file at: C:\\Program Files\\Illumina\\GenomeStudio 2.0\\CNVAlgorithm\\UniversalCNVAdapter\\UniversalCNVAdapterPlugin.dll.config";
			throw new Exception(exceptionMessage);
		}	

	if(!File.Exists(properties.ExePath)) {
			String exceptionMessage		= "";
			exceptionMessage			+= "Error: The executable program is not present at: " + properties.ExePath + "\n\n";
			exceptionMessage			+= "Please check the setting: ExePath\n\n";
			exceptionMessage			+= "in the config file at: C:\\Program Files\\Illumina\\GenomeStudio 2.0\\CNVAlgorithm\\UniversalCNVAdapter\\UniversalCNVAdapterPlugin.dll.config";
			throw new Exception(exceptionMessage);
		}
		
	// A non-blank IntensityAndCallFiles names a directory of existing input files. Otherwise
	// CreateInputFiles writes one into tempDir and returns that directory. The per-sample log is
	// also written to this directory.
	String intDir              = properties.IntensityAndCallFiles;
	if(intDir == "")
	    	intDir                 = CreateInputFiles(projectData);

	    	String outputDir           = tempDir;
    	Hashtable sampleGenders    = getSampleGenders(projectData);
    	String gender              = "";

    	String sampleid 				= projectData.SampleID;
  		if(sampleid == "")
			sampleid				= projectData.SampleName;
  		
    	String inputFile           = intDir + "\\" + sampleid + properties.InputFilesExtension;
    	String outputFile          = outputDir + "\\" + sampleid;
    	
    	// A leftover result file is removed first, so parseAppOutput's existence check can only
    	// pass if this run writes a new one.
    	if(properties.OutputFilesAdditionalExtension == "") {
		    	if(File.Exists(outputFile + properties.OutputFilesExtension))
				File.Delete(outputFile + properties.OutputFilesExtension);
	}
    else {
		    	if(File.Exists(outputFile + properties.OutputFilesAdditionalExtension + properties.OutputFilesExtension))
				File.Delete(outputFile + properties.OutputFilesAdditionalExtension + properties.OutputFilesExtension);
    }

        	ProcessStartInfo startInfo = new ProcessStartInfo();

        // The table holds only this sample, keyed the same way as sampleid, and "female" is the
        // fallback.
        if(sampleGenders.Contains(sampleid))
      		gender             = (string)sampleGenders[sampleid];
        else 
        	gender             = "female";
  
        args                       = "";
        // CommandLineParams is a comma-separated token list. Each token is substituted, wrapped in
        // double quotes with inner quotes escaped by backslash, and joined with spaces. For
        // example, "-i,[inputfile],-o,[outputfile]" becomes "-i" "<intDir>\S1<ext>" "-o"
        // "<tempDir>\S1<out ext>". The [outputfile] value omits OutputFilesAdditionalExtension,
        // while the file read back includes it.
        String[] paramsArray       = properties.CommandLineParams.Split(',');
        String currentArgOut       = "";

    	for(int iter = 0; iter < paramsArray.Length; iter++) {
        	currentArgOut          = SubstituteArgValues(paramsArray[iter], outputFile + properties.OutputFilesExtension, inputFile, gender, sampleid);
    	args                        += "\"" + currentArgOut.Replace("\"", "\\\"") + "\"";
    	if(iter < paramsArray.Length - 1) { args += " "; }
    }

    Console.WriteLine("Args = " + args);

	startInfo.FileName             = properties.ExePath;
	startInfo.Arguments            = args;
	// The tool runs from its own folder, so relative paths it uses resolve there.
	startInfo.WorkingDirectory     = new FileInfo(properties.ExePath).DirectoryName;
	startInfo.WindowStyle          = ProcessWindowStyle.Hidden;
	// The console window is suppressed only when output is captured to the log.
	startInfo.CreateNoWindow       = properties.RedirectOutput;
	// UseShellExecute must be false for stream redirection to be allowed.
	startInfo.UseShellExecute      = false;
	startInfo.RedirectStandardOutput = properties.RedirectOutput;
	startInfo.RedirectStandardError = properties.RedirectOutput;
		
		Process myProcess;
	try {
		myProcess                      = Process.Start(startInfo);
	} catch (Exception e) {
		    throw new Exception("Error while starting external process: " + e.Message, e);
		}
		
		StreamReader stdOut            = null;
	StreamReader stdErr                = null;
	Task<String> stdOutText            = null;
	Task<String> stdErrText            = null;
	if(properties.RedirectOutput) {
			stdOut                             = myProcess.StandardOutput;
		stdErr				   = myProcess.StandardError;
			// Both streams are read while the tool runs, so a full pipe buffer cannot block it.
			stdOutText                         = stdOut.ReadToEndAsync();
			stdErrText                         = stdErr.ReadToEndAsync();
		}
		
		// No timeout: the plug-in blocks until the tool exits.
		myProcess.WaitForExit();
		
		String output                  = "";
	// The log holds all of standard output followed by all of standard error, not interleaved.
	if(myProcess.HasExited && properties.RedirectOutput) {
			output                        = stdOutText.Result;
			output			      += stdErrText.Result;
	    }
	// When the async reads together produced no text, the streams are read once more
	// synchronously.
	if(output == "" && properties.RedirectOutput) {
			output                        = stdOut.ReadToEnd();
		output			      += stdErr.ReadToEnd();
		}
		myProcess.Dispose();
		
		if(properties.RedirectOutput) {
	    	// The log is written as <sampleid>.log.txt next to the input file and overwrites any
	    	// earlier log.
	    	String outputLogs              = intDir + "\\" + sampleid + ".log.txt";
	    	TextWriter tw = new StreamWriter(outputLogs, false); 
		try {
			tw.Write(output);
		}
	    	finally {
	    		if(tw != null)
	    			tw.Dispose();
			}	
		}

    	// The recorded name matches the path parseAppOutput opens, so deleteTempFiles removes the
    	// file that was read.
    	if(properties.OutputFilesAdditionalExtension == "")
        	outputFiles.Add(outputFile + properties.OutputFilesExtension);
    	else 
        	outputFiles.Add(outputFile + properties.OutputFilesAdditionalExtension + properties.OutputFilesExtension);
   
    return outputDir;
}

/// <summary>
/// Only whole tokens are replaced, and the match is exact and case-sensitive, so
/// "--out=[outputfile]" or "[OutputFile]" is passed through unchanged.
/// </summary>
private String SubstituteArgValues(string currentArgIn, string outputFile, string inputFile, string gender, string sampleid)
{
    String currentArgOut          = "";

    if(currentArgIn == "[outputfile]")
        currentArgOut             = outputFile;
    else if(currentArgIn == "[inputfile]")
        currentArgOut             = inputFile;
    else if(currentArgIn == "[gender]")
        currentArgOut             = gender;
    else if(currentArgIn == "[sampleid]")
        currentArgOut             = sampleid;
    else
        currentArgOut             = currentArgIn;

    return currentArgOut;
}

/// <summary>
/// Returns a one-entry table keyed by sample ID, or by sample name when the ID is blank. Any gender
/// starting with "m" or "M" becomes "male", and everything else, including blank, becomes "female".
/// If reading the gender throws, "female" is used and the error is written to the console.
/// </summary>
private Hashtable getSampleGenders(ISampleAndChromosomeData2 projectData) { 
    Hashtable sampleGenders       = new Hashtable();
    string gender                 = "";
    try {
        gender                    = projectData.Gender;
    
        if(gender.ToUpper().StartsWith("M"))
            gender                = "male";
        else 
            gender                = "female";
    }                                                                              
    catch (Exception e) {
        gender                    = "female";
        Console.WriteLine("Gender accessor isn't available, Error = " + e.Message);
    }

    if(projectData.SampleID == "")
           sampleGenders.Add(projectData.SampleName, gender);
    else
            sampleGenders.Add(projectData.SampleID, gender);
    return sampleGenders;
}

	/// <summary>
	/// The angle is scaled so the positive x axis gives 0 and the positive y axis gives 1. The
	/// radius is the plain sum x + y. For example, x = 1 and y = 1 give t = 0.5 and r = 2. Both
	/// outputs are NaN at the origin.
	/// </summary>
	public virtual void RectToPolar(float x, float y, out float r, out float t) {
    	if (x == 0 && y == 0) {
		r              = float.NaN;
		t              = float.NaN;
        	return;
    	}
    	t                  = (float)(Math.Atan2(y, x) * 2 / Math.PI);
    	r                  = x + y;
	}

    /// <summary>
    /// Interpolates theta linearly between the AA, AB and BB cluster theta means onto 0, 0.5 and 1,
    /// clamped outside. With means 0.1, 0.5 and 0.9, theta 0.3 gives 0.25 and theta 0.7 gives 0.75.
    /// </summary>
    private static float ComputeBAlleleFreq(ISNPRecord snp)
    {
        float x                       = snp.NormX;
        float y                       = snp.NormY;
        float theta                   = (float)(Math.Atan2(y, x) * 2 / Math.PI);

        //GenTrain cluster parameter
        float ThetaMean0              = snp.ClusterPositionAA.ThetaMean;
        float ThetaMean1              = snp.ClusterPositionAB.ThetaMean;
        float ThetaMean2              = snp.ClusterPositionBB.ThetaMean;

        if (float.IsNaN(ThetaMean0) || float.IsNaN(ThetaMean1) || float.IsNaN(ThetaMean2)) 
            return float.NaN;

        if (theta < ThetaMean0) 
            return 0.0f;
        if (theta < ThetaMean1) 
            return (theta - ThetaMean0) / (ThetaMean1 - ThetaMean0) * 0.5f;
        if (theta < ThetaMean2) 
            return 0.5f + (theta - ThetaMean1) / (ThetaMean2 - ThetaMean1) * 0.5f;

        return 1.0f;
    }

    /// <summary>
    /// Compares the sample's intensity r with the expected intensity at its theta, interpolated
    /// between the two neighboring cluster centers, and returns log2 of their ratio.
    /// </summary>
    private static float ComputeLogRRatio(ISNPRecord snp)
    {
        float lrr                        = float.NaN;
        float leftMean;
        float rightMean;
        float leftRMean;
        float rightRMean;
        float theta;

        float x                          = snp.NormX;
        float y                          = snp.NormY;
        theta                            = (float)(Math.Atan2(y, x) * 2 / Math.PI);
        float r                          = x + y;

        //GenTrain cluster parameter
        float ThetaMean0                 = snp.ClusterPositionAA.ThetaMean;
        float ThetaMean1                 = snp.ClusterPositionAB.ThetaMean;
        float ThetaMean2                 = snp.ClusterPositionBB.ThetaMean;
        float RMean0                     = snp.ClusterPositionAA.RMean;
        float RMean1                     = snp.ClusterPositionAB.RMean;
        float RMean2                     = snp.ClusterPositionBB.RMean;

        // Theta below the AB mean uses the AA–AB segment; otherwise it uses AB–BB, including
        // beyond BB, where interpolation extrapolates.
        if (theta < ThetaMean1)
        {
            leftMean                     = ThetaMean0;
            rightMean                    = ThetaMean1;
            leftRMean                    = RMean0;
            rightRMean                   = RMean1;
        }
        else
        {
            leftMean                     = ThetaMean1;
            rightMean                    = ThetaMean2;
            leftRMean                    = RMean1;
            rightRMean                   = RMean2;
        }

        // For example, theta means 0.1 and 0.5 with R means 1.0 and 1.4 at theta 0.3 give an
        // expected R of 1.2. An r of 1.2 then gives log2(1) = 0.
        float newRMean                   = leftRMean + (theta - leftMean) * (rightRMean - leftRMean) / (rightMean - leftMean);

        lrr                              = r / newRMean;
        lrr                              = (float)(Math.Log(lrr, 2.0));

        // Extreme values, such as negative infinity when r is 0, are reported as NaN rather than
        // as a number.
        if (lrr < -100 || lrr > 100)      lrr = float.NaN;

        return lrr;

	}

	/// <summary>
	/// Writes a header line (InputFileColumnNames with commas turned into tabs) and then one
	/// tab-separated row per SNP record in InputFileColumns order. It returns tempDir. snpIndex and
	/// snp live outside the try so the error message can name the record being written.
	/// </summary>
	private string CreateInputFiles(ISampleAndChromosomeData2 projectData) {
	    int snpIndex            = 0;
    	string projectDir       = tempDir;
    	
    	String sampleid 			= projectData.SampleID;
  		if(sampleid == "")
			sampleid				= projectData.SampleName;
  		
    	string inputFile        = projectDir + "\\" + sampleid + properties.InputFilesExtension;
    
    	ISNPRecord2 snp         = null;
   		float lrr               = 0;
   	    float baf               = 0;

	try {
    	using (TextWriter tw    = new StreamWriter(inputFile, false))
        {
           	String headers      = properties.InputFileColumnNames.Replace(",", "\t");
           	tw.WriteLine(headers);
			for (int i = 0; i < projectData.NumberOfSnpRecord; i++) {
		            snpIndex    = i;
		            snp         = projectData.GetSNPRecordV2(i);

		            StringBuilder stringBuilder = new StringBuilder();
                	String[] columnOrder = properties.InputFileColumns.Split(',');
                
                	for(int j = 0; j < columnOrder.Length; j++) {
                    	stringBuilder.Append(getColumnValue(snp, columnOrder[j]));
                    	if(j != columnOrder.Length - 1) stringBuilder.Append("\t");
                	}
                
                	tw.WriteLine(stringBuilder.ToString());
            	}
        	}
   		
    	// The path is recorded for deletion only after the whole file was written without error.
    	inputFiles.Add(inputFile);

	    }
    	catch (Exception e) {
		String exceptionMessage	= "Exception thrown in CreateInputFiles.\n\n";
		exceptionMessage		+= "snp index = " + snpIndex + "\n";
		exceptionMessage		+= "sample id = " + projectData.SampleID + "\n";
		exceptionMessage		+= "sample name = " + projectData.SampleName + "\n";
		exceptionMessage		+= "Chromosome = " + (snp == null ? "" : snp.Chromosome) + "\n";
		exceptionMessage		+= "Position = " + (snp == null ? "" : snp.ChromosomePosition.ToString()) + "\n";
		exceptionMessage		+= "Log R Ratio = " + lrr + "\n";
		exceptionMessage		+= "B Allele Freq = " + baf + "\n";
		exceptionMessage		+= "Number of snp records = " + projectData.NumberOfSnpRecord + "\n";
		exceptionMessage		+= "Number of total snps = " + projectData.NumberOfSNPs + "\n";
    		throw new Exception(exceptionMessage + "\n" + e.Message, e);
	}   
    
    return projectDir;
}
    
/// <summary>
/// An unrecognised column name yields an empty field, so the row keeps the same number of columns
/// as the header.
/// </summary>
private string getColumnValue(ISNPRecord2 snp, String currentColumn) {
    String colValue = "";
    if(currentColumn == SNPName)
        colValue    = snp.SNPName;
    else if(currentColumn == Chromosome)
        colValue    = snp.Chromosome;
    else if(currentColumn == Position)
        colValue    = snp.ChromosomePosition.ToString();
    else if(currentColumn == LogRRatio) {
        // Numbers are written with a dot as decimal separator, whatever the current culture.
        colValue    = snp.LogR.ToString(CultureInfo.InvariantCulture);
    } else if(currentColumn == BAlleleFreq) {
        colValue    = snp.BAlleleFreq.ToString(CultureInfo.InvariantCulture);
    } else if(currentColumn == XRaw) {
        colValue    = snp.RawX.ToString(CultureInfo.InvariantCulture);
    } else if(currentColumn == YRaw) {
        colValue    = snp.RawY.ToString(CultureInfo.InvariantCulture);
    } else if(currentColumn == XNorm) {
        colValue    = snp.NormX.ToString(CultureInfo.InvariantCulture);
    } else if(currentColumn == YNorm) {
        colValue    = snp.NormY.ToString(CultureInfo.InvariantCulture);
    } else if(currentColumn == Call)
        colValue    = snp.Call.ToString();
    else if(currentColumn == HetFreq)
        colValue    = snp.HetFreq.ToString(CultureInfo.InvariantCulture);
    else if(currentColumn == ExpClusters) {
        // The value is chosen only by SNP name prefix: "cnv" gives 1, "M" gives 2, and any other
        // name gives 3.
        if(snp.SNPName.StartsWith("cnv"))
            colValue  = "1";
        else if(snp.SNPName.StartsWith("M"))
            colValue  = "2";
        else
            colValue  = "3";
    } else if(currentColumn == IntensityOnly) {
        // Names starting with "cnv" give 1; all others give 0.
        if(snp.SNPName.StartsWith("cnv"))
            colValue  = "1";
        else
            colValue  = "0";
    } else
        colValue    = "";       
        
    return colValue;
}

/// <summary>
/// Inverse of getStringChromosome. Any name containing "M" maps to 99, so "MT" becomes 99, which
/// getStringChromosome turns back into "M".
/// </summary>
private string getNumericChromosome(string stringChr) {
    string numChr = "";
    
    if(stringChr == "X")
        numChr    = "23";
    else if(stringChr == "Y")
        numChr    = "24";
    else if(stringChr == "XY")
        numChr    = "25";
    else if(stringChr.Contains("M")) 
        numChr    = "99";
    else
        numChr    = stringChr; 

    return numChr;
}

/// <summary>
/// Codes other than 23, 24, 25 and 99 pass through unchanged, so "7" stays "7".
/// </summary>
private string getStringChromosome(string numericChr) {
    string stringChr = "";
    
    if(numericChr == "23")
        stringChr    = "X";
    else if(numericChr == "24")
        stringChr    = "Y";
    else if(numericChr == "25")
        stringChr    = "XY";
    else if(numericChr == "99") 
        stringChr    = "M";
    else
        stringChr    = numericChr; 
        
    return stringChr;
}

/// <summary>
/// Also removes an "&lt;input&gt;.out.log" companion next to each input file. File.Delete does not
/// treat an already-missing file as an error.
/// </summary>
private void deleteTempFiles() {
	foreach(string filePath in inputFiles){
		File.Delete(filePath);
		if(File.Exists(filePath + ".out.log"))
		    File.Delete(filePath + ".out.log");
	}

	foreach(string filePath in outputFiles)
		File.Delete(filePath);
	}

	//---------------------------------------------------------
	// Temp File Handling
	//---------------------------------------------------------						
	private void setTempDir() {
		// A non-blank OutputFiles setting is used as given. Otherwise a fixed subfolder of the
		// local application-data folder is used and created when absent.
		tempDir					= properties.OutputFiles;

		if(tempDir == "") {
		    	// Setting up the temp directory to be within the AppData folder
			String appDataFolder	= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Illumina");
			tempDir					= Path.Combine(appDataFolder, "UniversalCNVAdapter");
	
			// Create temp directory if it doesn't already exist
    		if (!Directory.Exists(tempDir)) 
        		Directory.CreateDirectory(tempDir);
    	}	
}
    public override string Name {
        // Combines name and version with a space, for example "Tool 1.2".
        get { return properties.AlgorithmName + " " + properties.AlgorithmVersion; }
    }
    public override string Author {
        get { return properties.AlgorithmAuthor; }
    }
    public override string Version {
        get { return properties.AlgorithmVersion;  }
    }
    public override string Company {
        // Returns the author setting as well; there is no separate company setting.
        get { return properties.AlgorithmAuthor; }
    }
    public override string Url {
        get { return "http://www.vendor.example"; }
    }
    public override string Description {
        get { return properties.AlgorithmName;  }
    }
    public override string CreateDate {
        //---------------------------------------------------------
        // The format of the date as displayed on the plug-in 
        // properties dialog
        //---------------------------------------------------------
        get { return "08/30/07"; }
    }
	/// <summary>
	/// Exposes the shared settings object to the host for editing. A value of another type is cast
	/// to null by "as" and stored.
	/// </summary>
	public override object AlgorithmProperties	{
		get { return properties; }
		set { properties = value as UniversalCNVAdapterProperties; }
	}
  }
}
