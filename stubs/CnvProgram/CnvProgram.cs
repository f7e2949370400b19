// Stand-in for the third-party CNV program that the plug-in runs (the real one is the user's to obtain).
// It reads and writes numbers with a dot, whatever the machine's culture, and prints a line a region.
// Rule: copy number = round(normal x 2^LogR), normal 2 (1 on X and Y for a male); score = 10 x sum of |LogR| over the run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace CnvProgram {
    static class Program {
        static readonly Dictionary<string, string> NumericChromosomes = new Dictionary<string, string> {
            { "X", "23" }, { "Y", "24" }, { "XY", "25" }, { "M", "99" }, { "MT", "99" } };

        // Arguments: input file, output file, sample id, gender.
        static int Main(string[] args) {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            string[] lines = File.ReadAllLines(args[0]);
            string[] header = lines[0].Split('\t');
            int chrCol = Array.IndexOf(header, "Chromosome");
            int posCol = Array.IndexOf(header, "Position");
            int lrrCol = Array.IndexOf(header, "Log R Ratio");
            bool male = args[3] == "male";

            var probes = lines.Skip(1).Select(line => line.Split('\t'))
                .Select(cols => new { Chr = cols[chrCol], Pos = int.Parse(cols[posCol]), LogR = float.Parse(cols[lrrCol]) })
                .OrderBy(p => p.Chr).ThenBy(p => p.Pos).ToList();
            Func<int, int> normal = i => male && (probes[i].Chr == "X" || probes[i].Chr == "Y") ? 1 : 2;
            Func<int, int> copyNumber = i => (int)Math.Round(normal(i) * Math.Pow(2, probes[i].LogR));

            List<string> output = new List<string> { "SampleID\tChromosome\tStart\tStop\tProbes\tMeanLogR\tLength\tGender\tCopyNumber\tScore" };
            for (int first = 0, last; first < probes.Count; first = last + 1) {
                for (last = first; last + 1 < probes.Count && probes[last + 1].Chr == probes[first].Chr
                        && copyNumber(last + 1) == copyNumber(first); last++) { }
                if (copyNumber(first) == normal(first)) continue;

                var run = probes.Skip(first).Take(last - first + 1).ToList();
                string chr;
                if (!NumericChromosomes.TryGetValue(run[0].Chr, out chr)) chr = run[0].Chr;
                float score = 10 * run.Sum(p => Math.Abs(p.LogR));
                output.Add(string.Join("\t", args[2], chr, run[0].Pos, run[run.Count - 1].Pos, run.Count,
                    run.Average(p => p.LogR), run[run.Count - 1].Pos - run[0].Pos + 1, args[3], copyNumber(first), score));
                Console.WriteLine("CnvProgram: region " + output[output.Count - 1]);
            }
            File.WriteAllLines(args[1], output);
            Console.WriteLine("CnvProgram: " + (output.Count - 1) + " regions in " + probes.Count + " probes of sample " + args[2]);
            Console.Error.WriteLine("CnvProgram: wrote " + args[1]);
            return 0;
        }
    }
}
