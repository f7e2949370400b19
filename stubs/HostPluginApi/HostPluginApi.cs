// Stand-in for the host application's plug-in API, which ships with the host and is not available
// here: only the members that the CNV plug-in uses, shaped as its lines use them.
using System.Collections.Generic;

namespace Illumina.GenomeStudio.ColumnPlugin {
    public abstract class CNVAlgorithm {
        public abstract List<CNVBookmarkRegion> EvaluateCNVAlgorithm(ISampleAndChromosomeData2 projectData);
        public abstract string Name { get; }
        public abstract string Author { get; }
        public abstract string Version { get; }
        public abstract string Company { get; }
        public abstract string Url { get; }
        public abstract string Description { get; }
        public abstract string CreateDate { get; }
        public abstract object AlgorithmProperties { get; set; }
    }

    public interface ISampleAndChromosomeData2 {
        string SampleID { get; }
        string SampleName { get; }
        string Gender { get; }
        int NumberOfSnpRecord { get; }
        int NumberOfSNPs { get; }
        ISNPRecord2 GetSNPRecordV2(int index);
    }

    public interface ISNPRecord2 {
        string SNPName { get; }
        string Chromosome { get; }
        int ChromosomePosition { get; }
        float LogR { get; }
        float BAlleleFreq { get; }
        float RawX { get; }
        float RawY { get; }
        float NormX { get; }
        float NormY { get; }
        string Call { get; }
        float HetFreq { get; }
    }

    public interface ISNPRecord {
        float NormX { get; }
        float NormY { get; }
        ClusterPosition ClusterPositionAA { get; }
        ClusterPosition ClusterPositionAB { get; }
        ClusterPosition ClusterPositionBB { get; }
    }

    public struct ClusterPosition {
        public float ThetaMean;
        public float RMean;
    }

    public class CNVBookmarkRegion {
        public string chr;
        public int start;
        public int stop;
        public float value;
        public float confidence;
    }
}
