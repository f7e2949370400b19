// Example host: does the host application's part for the CNV plug-in and no more. It loads the
// plug-in from CNVAlgorithm/UniversalCNVAdapter/ under its own folder, prints its identity, runs it
// on each sample file given (after the settings window with --settings) and prints the regions.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Illumina.GenomeStudio.ColumnPlugin;

namespace ExampleHost {
    class SnpRecord : ISNPRecord2 {
        public string SNPName { get; set; }
        public string Chromosome { get; set; }
        public int ChromosomePosition { get; set; }
        public float LogR { get; set; }
        public float BAlleleFreq { get; set; }
        public float RawX { get; set; }
        public float RawY { get; set; }
        public float NormX { get; set; }
        public float NormY { get; set; }
        public string Call { get; set; }
        public float HetFreq { get; set; }
    }

    // A sample file is tab-separated: a header line, the sample's ID, name and gender, a header line,
    // then one SNP a line: name, chromosome, position, Log R Ratio, B Allele Freq, raw X, raw Y,
    // normalized X, normalized Y, call, het freq.
    class SampleData : ISampleAndChromosomeData2 {
        SnpRecord[] snps;
        public string SampleID { get; private set; }
        public string SampleName { get; private set; }
        public string Gender { get; private set; }
        public int NumberOfSnpRecord { get { return snps.Length; } }
        public int NumberOfSNPs { get { return snps.Length; } }
        public ISNPRecord2 GetSNPRecordV2(int index) { return snps[index]; }

        public static SampleData Load(string path) {
            string[] lines = File.ReadAllLines(path);
            string[] sample = lines[1].Split('\t');
            Func<string, float> num = s => float.Parse(s, CultureInfo.InvariantCulture);
            return new SampleData {
                SampleID = sample[0], SampleName = sample[1], Gender = sample[2],
                snps = lines.Skip(3).Select(line => line.Split('\t')).Select(c => new SnpRecord {
                    SNPName = c[0], Chromosome = c[1], ChromosomePosition = int.Parse(c[2]), LogR = num(c[3]),
                    BAlleleFreq = num(c[4]), RawX = num(c[5]), RawY = num(c[6]), NormX = num(c[7]), NormY = num(c[8]),
                    Call = c[9], HetFreq = num(c[10]) }).ToArray()
            };
        }
    }

    static class Program {
        [STAThread]
        static int Main(string[] args) {
            try {
                string pluginDir = Path.Combine(Path.Combine(Application.StartupPath, "CNVAlgorithm"), "UniversalCNVAdapter");
                Assembly plugin = Assembly.LoadFrom(Path.Combine(pluginDir, "UniversalCNVAdapterPlugin.dll"));
                Type type = plugin.GetTypes().First(t => t.IsSubclassOf(typeof(CNVAlgorithm)) && !t.IsAbstract);
                CNVAlgorithm algorithm = (CNVAlgorithm)Activator.CreateInstance(type);
                Console.WriteLine("Name: " + algorithm.Name);
                Console.WriteLine("Author: " + algorithm.Author);
                Console.WriteLine("Version: " + algorithm.Version);
                Console.WriteLine("Company: " + algorithm.Company);
                Console.WriteLine("Url: " + algorithm.Url);
                Console.WriteLine("Description: " + algorithm.Description);
                Console.WriteLine("CreateDate: " + algorithm.CreateDate);

                if (args.Contains("--settings"))
                    ShowSettings(algorithm);
                foreach (string file in args.Where(a => a != "--settings")) {
                    SampleData sample = SampleData.Load(file);
                    foreach (CNVBookmarkRegion region in algorithm.EvaluateCNVAlgorithm(sample))
                        Console.WriteLine(string.Join("\t", sample.SampleName, region.chr, region.start, region.stop, region.value, region.confidence));
                }
                return 0;
            } catch (Exception e) {
                for (Exception inner = e; inner != null; inner = inner.InnerException)
                    Console.Error.WriteLine(inner.Message);
                return 1;
            }
        }

        static void ShowSettings(CNVAlgorithm algorithm) {
            object settings = algorithm.AlgorithmProperties;
            Form form = new Form { Text = algorithm.Name + " settings", Width = 520, Height = 560 };
            form.Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = settings });
            Application.Run(form);
            algorithm.AlgorithmProperties = settings;
        }
    }
}
