/*
 * Runs the example host as its own process against a fresh copy of its build, so the plug-in reads
 * only the copy's .config. The constructor copies the build and points OutputFiles at a work
 * folder. Each test then edits config keys with Configure, writes sample files with Sample and
 * Snps, and starts the host with Run. It checks the exit code, standard output, standard error and
 * the files left in the work folder, and Dispose removes the whole copy.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit;

namespace UniversalCNVAdapter.Tests {
    // Each test runs the example host's build from a temporary copy, as the host application runs the
    // plug-in: its settings come from the copy's .config, and OutputFiles points at the copy's work folder.
    public class UniversalCNVAdapterTests : IDisposable {
        /// <summary>
        /// The value comes from assembly metadata under the key HostDir. First throws when no such
        /// attribute exists, so every test fails before it starts.
        /// </summary>
        static readonly string HostBuild = typeof(UniversalCNVAdapterTests).Assembly
            .GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "HostDir").Value;
        /// <summary>
        /// This is a new random folder under the temp path for each instance, and xUnit builds one
        /// instance per test, so tests never share config or work files.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly string work;
        /// <summary>
        /// Counts the sample files written so far, so each file gets a new name.
        /// </summary>
        int samples;
        /// <summary>
        /// This locale reaches the host through LC_ALL; null keeps the inherited environment.
        /// </summary>
        string locale;

        public UniversalCNVAdapterTests() {
            foreach (string file in Directory.GetFiles(HostBuild, "*", SearchOption.AllDirectories)) {
                // The part of the path after HostBuild is appended to dir, so the plug-in still
                // sits under CNVAlgorithm/UniversalCNVAdapter beside the copied ExampleHost.exe.
                string copy = dir + file.Substring(HostBuild.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            work = Directory.CreateDirectory(Path.Combine(dir, "work")).FullName;
            // This must come after the copy, since it rewrites the copied config rather than the
            // build's.
            Configure("OutputFiles", work);
        }

        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>
        /// Takes keys and values in turn. Single throws if a key is missing or appears twice, and
        /// an odd count fails on the absent value.
        /// </summary>
        void Configure(params string[] keyValues) {
            string config = Path.Combine(dir, "CNVAlgorithm/UniversalCNVAdapter/UniversalCNVAdapterPlugin.dll.config");
            XDocument doc = XDocument.Load(config);
            for (int i = 0; i < keyValues.Length; i += 2)
                doc.Descendants("add").Single(a => (string)a.Attribute("key") == keyValues[i]).SetAttributeValue("value", keyValues[i + 1]);
            doc.Save(config);
        }

        string Sample(string id, string name, string gender, params string[] snps) {
            // Files are numbered sample1.txt, sample2.txt and so on, so names never collide within
            // a test. The layout matches SampleData.Load: three lines of headers and sample
            // fields, then SNPs.
            string path = Path.Combine(dir, "sample" + ++samples + ".txt");
            File.WriteAllLines(path, new[] { "SampleID\tSampleName\tGender", id + "\t" + name + "\t" + gender, "SNP" }.Concat(snps));
            return path;
        }

        // SNPs at positions 1000, 1100, ... with the Log R Ratio that lrr gives for each index.
        static string[] Snps(string chr, int count, Func<int, float> lrr) {
            // Each line has eleven tab-separated columns in the order SampleData.Load reads them.
            // The Log R Ratio is written with a dot, so the file parses under any culture. For
            // example, index 5 gives position 1000 + 100 x 5 = 1500.
            return Enumerable.Range(0, count).Select(i => "rs" + i + "\t" + chr + "\t" + (1000 + 100 * i) + "\t"
                + lrr(i).ToString(CultureInfo.InvariantCulture) + "\t0.5\t1\t1\t1\t1\tAB\t0.5").ToArray();
        }

        /// <summary>
        /// Log R Ratio is -1 at indices 5 to 14 (positions 1500 to 2400) and 0 elsewhere. On
        /// chromosome 1, CnvProgram gives copy number round(2 x 2^-1) = 1 there and 2 elsewhere.
        /// That makes one region with score 10 x 10 x 1 = 100.
        /// </summary>
        static string[] Deletion() { return Snps("1", 20, i => i >= 5 && i < 15 ? -1f : 0f); }

        Tuple<int, string, string> Run(params string[] args) {
            // Each argument is wrapped in double quotes, so paths and names with spaces stay
            // single arguments.
            ProcessStartInfo start = new ProcessStartInfo(Path.Combine(dir, "ExampleHost.exe"), string.Join(" ", args.Select(a => "\"" + a + "\""))) {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            // Under Mono this lets backslash paths resolve on a case-sensitive file system.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            if (locale != null) start.EnvironmentVariables["LC_ALL"] = locale;
            using (Process host = Process.Start(start)) {
                // Both streams are drained asynchronously before waiting. Reading them only after
                // exit could leave the host blocked on a full pipe.
                var err = host.StandardError.ReadToEndAsync();
                var output = host.StandardOutput.ReadToEndAsync();
                // The limit is two minutes. A host still running is killed before the assertion
                // fails, so no process outlives the test.
                bool exited = host.WaitForExit(120000);
                if (!exited) host.Kill();
                Assert.True(exited, "The host hung.");
                return Tuple.Create(host.ExitCode, output.Result, err.Result);
            }
        }

        /// <summary>
        /// Returns file names only, sorted, so a test can compare the whole set left in the work
        /// folder.
        /// </summary>
        string[] WorkFiles() { return Directory.GetFiles(work).Select(Path.GetFileName).OrderBy(f => f).ToArray(); }

        // The program reads and writes numbers with a dot, also where the host's culture uses a comma.
        [Theory]
        [InlineData(true, "en-US")]
        [InlineData(false, "de-DE")]
        public void RunsTheCnvProgramOnTwoSamplesAndReturnsItsRegions(bool deleteTempFiles, string culture) {
            // Turns en-US into en_US.UTF-8, the form LC_ALL takes.
            locale = culture.Replace('-', '_') + ".UTF-8";
            // A threshold of 62.25 sits just under the female sample's score of 62.5, so that
            // region is kept.
            Configure("DeleteTempFiles", deleteTempFiles.ToString(), "ScoreThreshold", "62.25");
            // For the female sample on X, 2 x 2^0.625 is about 3.08, which rounds to 3, and the
            // score is 10 x 10 x 0.625 = 62.5. Its empty ID makes the plug-in name files after the
            // sample name, as the expected file names show.
            var run = Run(Sample("S1", "Male one", "Male", Deletion()),
                          Sample("", "Female two", "Female", Snps("X", 20, i => i >= 5 && i < 15 ? 0.625f : 0f)));

            Assert.Equal(0, run.Item1);
            Assert.Contains("Male one\t1\t1500\t2400\t1\t100\n", run.Item2);
            // The host prints the confidence in its own culture, so under de-DE it shows a comma.
            Assert.Contains("Female two\tX\t1500\t2400\t3\t" + 62.5f.ToString(new CultureInfo(culture)) + "\n", run.Item2);
            // With DeleteTempFiles false, each sample's input .txt and output .cnv remain; true
            // leaves the work folder empty.
            Assert.Equal(deleteTempFiles ? new string[0] : new[] { "Female two.cnv", "Female two.txt", "S1.cnv", "S1.txt" }, WorkFiles());
        }

        [Fact]
        public void RedirectOutputLogsWhatTheProgramPrinted() {
            Configure("RedirectOutput", "true");
            // Sample S2 alternates 0 and -1, so each odd index is a one-probe region: 2000
            // regions, each printed as a line. That is enough output to fill a pipe if nothing
            // read it while the program runs.
            Assert.Equal(0, Run(Sample("S1", "One", "Male", Deletion()), Sample("S2", "Two", "Male", Snps("2", 4000, i => i % 2 * -1f))).Item1);

            // Each log is named after the sample ID with .log.txt, in the work folder.
            string log = File.ReadAllText(Path.Combine(work, "S1.log.txt"));
            Assert.Contains("CnvProgram: 1 regions in 20 probes of sample S1", log);
            Assert.Contains("CnvProgram: wrote " + work + "\\S1.cnv", log);
            // More than a pipe buffer of output does not stall the program.
            Assert.Contains("CnvProgram: 2000 regions in 4000 probes of sample S2", File.ReadAllText(Path.Combine(work, "S2.log.txt")));
        }

        [Fact]
        public void WithRunAppFalseAnExistingOutputFileIsReadAndNoProgramStarts() {
            // A blank ExePath makes runApp fail whenever a program would start, so success shows
            // that none was started.
            Configure("RunApp", "false", "ExePath", "");
            // The chromosome is given as code 23, which the expected output shows as X. The last
            // two fields supply value 0 and confidence 55.
            File.WriteAllLines(Path.Combine(work, "S1.cnv"), new[] { "header", "S1\t23\t100\t200\t\t\t\t\t0\t55" });

            var run = Run(Sample("S1", "One", "Male"));
            Assert.Equal(0, run.Item1);
            Assert.Contains("One\tX\t100\t200\t0\t55\n", run.Item2);
            Assert.DoesNotContain("Args = ", run.Item2);
        }

        [Fact]
        public void WithIntensityAndCallFilesTheProgramIsHandedThePreMadeInput() {
            string premade = Directory.CreateDirectory(Path.Combine(dir, "premade")).FullName;
            // Four chromosome 7 probes at -1 give copy number 1 and score 10 x 4 x 1 = 40. This
            // differs from the chromosome 1 region the sample's own SNPs would give.
            File.WriteAllLines(Path.Combine(premade, "S1.txt"), new[] { "Chromosome\tPosition\tLog R Ratio", "7\t500\t-1", "7\t600\t-1", "7\t700\t-1", "7\t800\t-1" });
            Configure("IntensityAndCallFiles", premade, "DeleteTempFiles", "false");

            var run = Run(Sample("S1", "One", "Male", Deletion()));
            Assert.Contains("Args = \"" + premade + "\\S1.txt\"", run.Item2);
            Assert.Contains("One\t7\t500\t800\t1\t40\n", run.Item2);
            Assert.DoesNotContain("One\t1\t", run.Item2);
            // Only the program's output is left; no input file is generated in the work folder.
            Assert.Equal(new[] { "S1.cnv" }, WorkFiles());
        }

        [Fact]
        public void TheIdentityComesFromTheConfig() {
            Configure("AlgorithmName", "Test Caller", "AlgorithmVersion", "2.1", "AlgorithmAuthor", "Lab");
            string output = Run().Item2;
            // The name shown is AlgorithmName followed by AlgorithmVersion, and the description is
            // the name alone.
            Assert.Contains("Name: Test Caller 2.1\n", output);
            Assert.Contains("Author: Lab\n", output);
            Assert.Contains("Version: 2.1\n", output);
            Assert.Contains("Description: Test Caller\n", output);
        }

        [Fact]
        public void OutputParseSkipsHeadersFindsColumnsAndKeepsOnlyScoresAboveTheThreshold() {
            // Columns are listed in file order, with confidence first and value last.
            Configure("RunApp", "false", "OutputFileHeaderSkipLines", "2", "OutputFileColumns", "Confidence,Chromosome,Start,Stop,Value",
                      "OutputFilesAdditionalExtension", ".calls", "ScoreThreshold", "40");
            // This decoy has a high score; with the extra extension, only S1.calls.cnv may be
            // read.
            File.WriteAllLines(Path.Combine(work, "S1.cnv"), new[] { "h", "h", "99\t1\t1\t2\t0" });
            // After two skipped headers, confidence 40 is dropped and 41 kept, so only scores
            // strictly above the threshold pass. Codes 23, 24, 25 and 99 come out as X, Y, XY and
            // M.
            File.WriteAllLines(Path.Combine(work, "S1.calls.cnv"), new[] { "h1", "h2",
                "40\t5\t1\t2\t0", "41\t23\t10\t20\t1", "50\t24\t30\t40\t3", "50\t25\t50\t60\t0", "50\t99\t70\t80\t1", "50\t7\t90\t95\t4" });

            var lines = Run(Sample("S1", "One", "Male")).Item2.Split('\n').Where(l => l.StartsWith("One\t"));
            Assert.Equal(new[] { "One\tX\t10\t20\t1\t41", "One\tY\t30\t40\t3\t50", "One\tXY\t50\t60\t0\t50", "One\tM\t70\t80\t1\t50", "One\t7\t90\t95\t4\t50" }, lines);
        }

        [Fact]
        public void CommandLineSubstitutesQuotesAndFallsBackToTheSampleName() {
            Configure("CommandLineParams", "[inputfile],[outputfile],[sampleid],[gender],--extra");
            // Gender m becomes male and an empty gender becomes female. B's empty ID falls back to
            // the name, whose quotes come out escaped with backslashes.
            var run = Run(Sample("A1", "A", "m"), Sample("", "B \"b\"", "Female"), Sample("C1", "C", ""));

            Assert.Equal(0, run.Item1);
            Assert.Contains("Args = \"" + work + "\\A1.txt\" \"" + work + "\\A1.cnv\" \"A1\" \"male\" \"--extra\"\n", run.Item2);
            Assert.Contains("Args = \"" + work + "\\B \\\"b\\\".txt\" \"" + work + "\\B \\\"b\\\".cnv\" \"B \\\"b\\\"\" \"female\" \"--extra\"\n", run.Item2);
            Assert.Contains("\"C1\" \"female\" \"--extra\"\n", run.Item2);
        }

        [Fact]
        public void InputFileHasTheNamedHeaderAndAColumnPerWord() {
            Configure("DeleteTempFiles", "false", "InputFilesExtension", ".in",
                      "InputFileColumns", "SNPName,Chromosome,Position,LogRRatio,BAlleleFreq,XRaw,YRaw,XNorm,YNorm,Call,HetFreq,ExpClusters,IntensityOnly,Other",
                      "InputFileColumnNames", "Name,Chromosome,Position,Log R Ratio,BAF,XR,YR,XN,YN,GT,HF,EC,IO,Other");
            // The expected file adds ExpClusters 1, 2 and 3, IntensityOnly 1 only for the first
            // SNP, and an empty Other column.
            Assert.Equal(0, Run(Sample("S1", "One", "Male", "cnvi1\t1\t1000\t0.25\t0.5\t100\t200\t0.75\t1.5\tAB\t0.125",
                                                         "M12\tX\t2000\t-0.5\t0\t300\t20\t1\t0.25\tAA\t0", "rs3\t1\t3000\t0\t1\t5\t6\t7\t8\tBB\t1")).Item1);

            Assert.Equal(new[] { "Name\tChromosome\tPosition\tLog R Ratio\tBAF\tXR\tYR\tXN\tYN\tGT\tHF\tEC\tIO\tOther",
                                 "cnvi1\t1\t1000\t0.25\t0.5\t100\t200\t0.75\t1.5\tAB\t0.125\t1\t1\t",
                                 "M12\tX\t2000\t-0.5\t0\t300\t20\t1\t0.25\tAA\t0\t2\t0\t",
                                 "rs3\t1\t3000\t0\t1\t5\t6\t7\t8\tBB\t1\t3\t0\t" }, File.ReadAllLines(Path.Combine(work, "S1.in")));
        }

        [Fact]
        public void ErrorPathsNameWhatIsMissing() {
            string sample = Sample("S1", "One", "Male", Deletion());
            // The program still writes S1.cnv, so the extended name S1.calls.cnv is missing and
            // parsing fails with exit code 1.
            Configure("OutputFilesAdditionalExtension", ".calls");
            var run = Run(sample);
            Assert.Equal(1, run.Item1);
            Assert.Contains("Exception during parseAppOutput: The CNV algorithm's output file: " + work + "\\S1.calls.cnv\n was not found.", run.Item3);

            // The same sample file is reused, and each run reads the config as just edited.
            Configure("ExePath", "");
            Assert.Contains("Exception during runApp: Error: The ExePath setting is currently blank.", Run(sample).Item3);

            string missing = Path.Combine(dir, "none.exe");
            Configure("ExePath", missing);
            Assert.Contains("Error: The executable program is not present at: " + missing, Run(sample).Item3);
        }
    }
}
