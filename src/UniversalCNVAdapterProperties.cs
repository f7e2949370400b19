/*
 * Loads the settings for running an external CNV program and reading its files from a config file
 * beside the plugin DLL, and exposes them as properties. The constructor builds the path, opens
 * the file with ConfigurationManager and calls SetProperties, which overwrites field defaults with
 * every non-empty value. If the file is absent it throws, so no instance exists without a config.
 * Browsable attributes decide which properties a property grid shows, and ScoreThreshold's setter
 * clamps what it stores.
 */
using System;
using System.IO;
using System.Globalization;
using System.ComponentModel;
using System.Windows.Forms;
using System.Configuration;

namespace UniversalCNVAdapterPlugin
{
	/// <summary>
	/// Configurable algorithm parameters and optional output
	/// </summary>
	internal class UniversalCNVAdapterProperties
	{
        /// <summary>
        /// Get/Set algorithm input properties:
        /// </summary>
        protected bool redirectOutput = false;
        /// <summary>
        /// Set only in the constructor, just before SetProperties reads every key from it, so
        /// SetProperties must not run earlier.
        /// </summary>
        KeyValueConfigurationCollection appSettings;
        /// <summary>
        /// Kept open for the life of the object; only its AppSettings section is read here.
        /// </summary>
        Configuration config;

        protected string algorithmName = "Universal CNV Adapter";
        protected string algorithmVersion = "1.0.5";
        protected string algorithmAuthor = "Ralnedex, Inc.";
        protected bool runApp = true;
        protected bool deleteTempFiles = true;
        protected string outputFiles = "";
        protected string intensityAndCallFiles = "";
        protected string exePath = "";
        /// <summary>
        /// This default skips the setter's clamp, but 30 already lies inside the 0 to 500000 range.
        /// </summary>
        protected float scoreThreshold = 30f;
        /// <summary>
        /// Kept as one string of four space-separated tokens; no code here splits or checks it.
        /// </summary>
        protected string commandLineParams = "10 2000000 4 1";
        protected string inputFilesExtension = ".txt";
        protected string outputFilesExtension = ".txt";
        protected string outputFilesAdditionalExtension = "";
        /// <summary>
        /// A config value must parse as an int; no range check is made, so zero or a negative
        /// number is stored as given.
        /// </summary>
        protected int outputFileHeaderSkipLines = 1;
        /// <summary>
        /// Holds five comma-separated entries, lined up by position with the five names in the next
        /// field, as "LogRRatio" with "Log R Ratio".
        /// </summary>
        protected string inputFileColumns = "SNPName,Chromosome,Position,LogRRatio,BAlleleFreq";
        protected string inputFileColumnNames = "Name,Chromosome,Position,Log R Ratio,B Allele Frequency";
        /// <summary>
        /// Splitting on commas gives ten fields, with fields 4 to 7 empty, so "Value" is field 8
        /// and "Confidence" field 9, counting from 0.
        /// </summary>
        protected string outputFileColumns = "SampleID,Chromosome,Start,Stop,,,,,Value,Confidence";

        /// <summary>
        /// The config file is this name plus ".config", in the folder built in the constructor.
        /// </summary>
        protected string dllFile = "UniversalCNVAdapterPlugin.dll";

        public UniversalCNVAdapterProperties()
        {
            // Builds StartupPath\CNVAlgorithm\UniversalCNVAdapter\UniversalCNVAdapterPlugin.dll
            // one segment at a time, so the file checked is that path with ".config" added.
            string dllConfigFile = Path.Combine(Application.StartupPath, "CNVAlgorithm");
            dllConfigFile = Path.Combine(dllConfigFile, "UniversalCNVAdapter");
            dllConfigFile = Path.Combine(dllConfigFile, dllFile);
            // OpenExeConfiguration appends ".config" to the given path, so that is the file checked.
            if (File.Exists(dllConfigFile + ".config")) 
            {
                // Load a config file from a custom location.
                config = ConfigurationManager.OpenExeConfiguration(dllConfigFile);
                // SetProperties reads only this appSettings collection; other config sections are
                // ignored.
                appSettings = config.AppSettings.Settings;

                // Field initializers have already run here, so any key whose value is empty keeps
                // its default rather than becoming blank.
                SetProperties();
            }
            else 
            {
                // The message gives the full path searched, which shows where the file must go.
                throw new Exception("Missing config file: " + dllConfigFile + ".config");
            }
        }

        private void SetProperties()
        {
            // Every key is indexed directly and then dereferenced, so each of the eighteen keys
            // must exist in the config file; an absent key returns null and throws here. Present
            // but empty values keep the field defaults.
            if(!string.IsNullOrEmpty(appSettings["AlgorithmName"].Value)) 
            {
                this.algorithmName = appSettings["AlgorithmName"].Value;
            }
            if(!string.IsNullOrEmpty(appSettings["AlgorithmVersion"].Value)) 
            {
                this.algorithmVersion = appSettings["AlgorithmVersion"].Value;
            }
            if(!string.IsNullOrEmpty(appSettings["AlgorithmAuthor"].Value)) 
            {
                this.algorithmAuthor = appSettings["AlgorithmAuthor"].Value;
            }
            if (!string.IsNullOrEmpty(appSettings["RunApp"].Value)) 
            {
                // Boolean.Parse accepts "true" or "false" in any letter case; text such as "1" or
                // "yes" throws FormatException and stops construction.
                this.runApp = Boolean.Parse(appSettings["RunApp"].Value);
            }
            if (!string.IsNullOrEmpty(appSettings["RedirectOutput"].Value)) 
            {
                // Same parsing rule as RunApp: a value other than true or false throws.
                this.redirectOutput = Boolean.Parse(appSettings["RedirectOutput"].Value);
            }
            if (!string.IsNullOrEmpty(appSettings["DeleteTempFiles"].Value)) 
            {
                // Same parsing rule as RunApp: a value other than true or false throws.
                this.deleteTempFiles = Boolean.Parse(appSettings["DeleteTempFiles"].Value);
            }
            if(!string.IsNullOrEmpty(appSettings["OutputFiles"].Value)) 
            {
                this.outputFiles = appSettings["OutputFiles"].Value;
            }
            if(!string.IsNullOrEmpty(appSettings["IntensityAndCallFiles"].Value)) 
            {
                this.intensityAndCallFiles = appSettings["IntensityAndCallFiles"].Value;
            }
            if(!string.IsNullOrEmpty(appSettings["ExePath"].Value)) 
            {
                this.exePath = appSettings["ExePath"].Value;
            }
            if (!string.IsNullOrEmpty(appSettings["ScoreThreshold"].Value)) 
            {
                // The value takes a dot as decimal separator whatever the culture, and passes the
                // clamp in the ScoreThreshold setter.
                this.ScoreThreshold = float.Parse(appSettings["ScoreThreshold"].Value, CultureInfo.InvariantCulture);
            }
            if(!string.IsNullOrEmpty(appSettings["CommandLineParams"].Value)) 
            {
                this.commandLineParams = appSettings["CommandLineParams"].Value;
            }
            if(!string.IsNullOrEmpty(appSettings["InputFilesExtension"].Value)) 
            {
                this.inputFilesExtension = appSettings["InputFilesExtension"].Value;
            }
            if(!string.IsNullOrEmpty(appSettings["OutputFilesExtension"].Value)) 
            {
                this.outputFilesExtension = appSettings["OutputFilesExtension"].Value;
            }
            if(!string.IsNullOrEmpty(appSettings["OutputFilesAdditionalExtension"].Value)) 
            {
                this.outputFilesAdditionalExtension = appSettings["OutputFilesAdditionalExtension"].Value;
            }
            if (!string.IsNullOrEmpty(appSettings["OutputFileHeaderSkipLines"].Value)) 
            {
                // int.Parse uses the current culture and throws on text that is not a whole
                // number, such as "1.5".
                this.outputFileHeaderSkipLines = int.Parse(appSettings["OutputFileHeaderSkipLines"].Value);
            }
            if(!string.IsNullOrEmpty(appSettings["InputFileColumns"].Value)) 
            {
                this.inputFileColumns = appSettings["InputFileColumns"].Value;
            }
            if(!string.IsNullOrEmpty(appSettings["InputFileColumnNames"].Value)) 
            {
                this.inputFileColumnNames = appSettings["InputFileColumnNames"].Value;
            }
            if(!string.IsNullOrEmpty(appSettings["OutputFileColumns"].Value)) 
            {
                this.outputFileColumns = appSettings["OutputFileColumns"].Value;
            }
        }

		/// <summary>
		/// Browsable(false) hides this from a property grid, so it can be changed only in the
		/// config file or in code.
		/// </summary>
		[Browsable(false)]
		[Category("Algorithm Input Parameters")]
		[Description("The name of the external algorithm.  Change this in config file to change the name in BeadStudio")] 
		public string AlgorithmName 
		{
            get { return algorithmName; }
			set { algorithmName = value; }
		}

		[Browsable(false)]
		[Category("Algorithm Input Parameters")]
		[Description("The version of the external algorithm.  Change this in config file to change the name in BeadStudio")] 
		public string AlgorithmVersion 
		{
            get { return algorithmVersion; }
			set { algorithmVersion = value; }
		}

		[Browsable(false)]
		[Category("Algorithm Input Parameters")]
		[Description("The author of the external algorithm.  Change this in config file to change the name in BeadStudio")] 
		public string AlgorithmAuthor 
		{
            get { return algorithmAuthor; }
			set { algorithmAuthor = value; }
		}

        /// <summary>
        /// Hidden from the grid; when false, existing output files take the place of a new run, per
        /// its description.
        /// </summary>
        [Browsable(false)]
        [Category("Algorithm Input Parameters")]
        [Description("Run external application to generate output.  Setting to false allows usage of existing application output files..")]
        public bool RunApp
        {
            get { return runApp; }
            set { runApp = value; }
        }

        /// <summary>
        /// Hidden from the grid; its value comes only from the RedirectOutput key or from code.
        /// </summary>
        [Browsable(false)]
        [Category("Algorithm Input Parameters")]
        [Description("Redirect output to log file")]
        public bool RedirectOutput
        {
            get { return redirectOutput; }
            set { redirectOutput = value; }
        }

        /// <summary>
        /// Browsable(true) lets a user change this in a property grid after the config values are
        /// loaded.
        /// </summary>
        [Browsable(true)]
        [Category("Algorithm Input Parameters")]
        [Description("Delete temporary files.  Temp files include the Log R Ratio & B Allele Freq input files, and the application's output files.")]
        public bool DeleteTempFiles
        {
            get { return deleteTempFiles; }
            set { deleteTempFiles = value; }
        }

        /// <summary>
        /// Empty by default, which counts as not provided for this setting.
        /// </summary>
        [Browsable(false)]
        [Category("Algorithm Input Parameters")]
        [Description("If provided, then store input and output files in this directory.")]
        public string OutputFiles
        {
            get { return outputFiles; }
            set { outputFiles = value; }
        }

        /// <summary>
        /// Empty by default; a non-empty config value replaces it.
        /// </summary>
        [Browsable(false)]
        [Category("Algorithm Input Parameters")]
        [Description("If provided, then parse this file instead of creating application input data within plugin.")]
        public string IntensityAndCallFiles
        {
            get { return intensityAndCallFiles; }
            set { intensityAndCallFiles = value; }
        }

        /// <summary>
        /// Empty unless the ExePath key gives a value; the setter stores any string without
        /// checking it.
        /// </summary>
        [Browsable(true)]
        [Category("Algorithm Input Parameters")]
        [Description("Executable program path.")]
        public string ExePath
        {
            get { return exePath; }
            set { exePath = value; }
        }

        /// <summary>
        /// The only property whose setter changes its input; both config loading and grid edits
        /// pass through the clamp.
        /// </summary>
        [Browsable(true)]
        [Category("Algorithm Input Parameters")]
        [Description("CNV regions with a score below the threshold will be ignored.")]
        public float ScoreThreshold
        {
            get { return scoreThreshold; }
            // Clamps into 0 to 500000: -5 is stored as 0, 600000 as 500000, and 45.5 is kept as it
            // is.
            set { scoreThreshold = Math.Min(500000, Math.Max(0, value)); }
        }

        /// <summary>
        /// Visible and editable in the grid; the setter stores any string, empty included.
        /// </summary>
        [Browsable(true)]
        [Category("Algorithm Input Parameters")]
        [Description("If provided, then add these parameters to the command line.")]
        public string CommandLineParams 
        {
            get { return commandLineParams; }
            set { commandLineParams = value; }
        }

        /// <summary>
        /// Default ".txt", including the leading dot, so a config value likely needs the dot too.
        /// </summary>
        [Browsable(false)]
        [Category("Algorithm Input Parameters")]
        [Description("If provided, then this is the extension for input files.")]
        public string InputFilesExtension 
        {
            get { return inputFilesExtension; }
            set { inputFilesExtension = value; }
        }

        /// <summary>
        /// Default ".txt"; see OutputFilesAdditionalExtension for the text that comes before it.
        /// </summary>
        [Browsable(false)]
        [Category("Algorithm Input Parameters")]
        [Description("If provided, then this is the ending extension for output files.")]
        public string OutputFilesExtension 
        {
            get { return outputFilesExtension; }
            set { outputFilesExtension = value; }
        }

        /// <summary>
        /// Empty by default, which adds nothing before the output extension.
        /// </summary>
        [Browsable(false)]
        [Category("Algorithm Input Parameters")]
        [Description("If provided, then this is the additional extension that CNV program appends to the output filename before adding the outputFilesExtension.")]
        public string OutputFilesAdditionalExtension 
        {
            get { return outputFilesAdditionalExtension; }
            set { outputFilesAdditionalExtension = value; }
        }

        /// <summary>
        /// Hidden from the grid; it stores whatever int it gets, with no clamp like
        /// ScoreThreshold's.
        /// </summary>
        [Browsable(false)]
        [Category("Algorithm Input Parameters")]
        [Description("The number of output file header lines to skip when parsing the output data.")]
        public int OutputFileHeaderSkipLines 
        {
            get { return outputFileHeaderSkipLines; }
            set { outputFileHeaderSkipLines = value; }
        }

        /// <summary>
        /// Visible in the grid, which keeps this comma list in line with InputFileColumnNames by
        /// position; the setter checks neither the count nor the entries.
        /// </summary>
        [Browsable(true)]
        [Category("Algorithm Input Parameters")]
        [Description("The comma-delimited list of input file value columns.  These follow a controlled vocabulary.")]
        public string InputFileColumns 
        {
            get { return inputFileColumns; }
            set { inputFileColumns = value; }
        }

        /// <summary>
        /// Editable alongside InputFileColumns; changing one list's length without the other breaks
        /// the pairing by position.
        /// </summary>
        [Browsable(true)]
        [Category("Algorithm Input Parameters")]
        [Description("The comma-delimited list of input file column names.  These are defined by the CNV application called by BeadStudio.")]
        public string InputFileColumnNames 
        {
            get { return inputFileColumnNames; }
            set { inputFileColumnNames = value; }
        }

        /// <summary>
        /// Empty entries between commas must be kept, since they hold the later fields in their
        /// positions.
        /// </summary>
        [Browsable(true)]
        [Category("Algorithm Input Parameters")]
        [Description("The comma-delimited list of output file value columns.  These follow a controlled vocabulary.")]
        public string OutputFileColumns 
        {
            get { return outputFileColumns; }
            set { outputFileColumns = value; }
        }
	}
}
