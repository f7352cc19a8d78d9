// Stand-in for the microscope's shared column objects (Rendario.SharedObjects): a device API, not rebuilt.
// Its enums start at 1, so that a value nobody set is none of their members.
namespace Rendario.SharedObjects
{
    public enum ColumnOperatingMode
    {
        Full = 1,
        Tem,
        Stem
    }

    public enum ObjectiveLensMode
    {
        On = 1,
        Lowmag,
        HighMagnification
    }

    public enum ProjectorMode
    {
        Imaging = 1,
        Tem,
        Stem,
        INDIFF
    }

    public enum ProbeMode
    {
        Parallel = 1,
        Convergent,
        Micro,
        NANOPROBE
    }

    public enum IlluminationMode
    {
        Probe = 1,
        SPEC
    }

    public enum IlluminationProbeSubMode
    {
        DIFF = 1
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
