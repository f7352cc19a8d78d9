// Stand-in for the microscope's shared column objects (Rendario.SharedObjects): a device API, not rebuilt.
namespace Rendario.SharedObjects
{
    public enum ColumnOperatingMode
    {
        Full,
        Tem,
        Stem
    }

    public enum ObjectiveLensMode
    {
        On,
        Lowmag,
        HighMagnification
    }

    public enum ProjectorMode
    {
        Imaging,
        Tem,
        Stem,
        INDIFF
    }

    public enum ProbeMode
    {
        Parallel,
        Convergent,
        Micro,
        NANOPROBE
    }

    public enum IlluminationMode
    {
        Probe,
        SPEC
    }

    public enum IlluminationProbeSubMode
    {
        DIFF
    }

    /// <summary>
    /// The column's mode as one value; a struct, so a copy kept before a change stays as it was.
    /// </summary>
    public struct ColumnMode
    {
        public ColumnOperatingMode ColumnOperatingMode { get; set; }

        public ObjectiveLensMode ObjectiveLensMode { get; set; }

        public ProjectorMode ProjectorMode { get; set; }

        public ProbeMode ProbeMode { get; set; }

        public IlluminationMode IlluminationMode { get; set; }

        public IlluminationProbeSubMode? IlluminationProbeSubMode { get; set; }

        public bool Eftem { get; set; }
    }
}
