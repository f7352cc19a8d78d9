// Stand-in for the product's metadata library (Rendario.Common.Metadata): plain holders of what is set.
// Its enums start at 1, so that a value nobody set is none of their members.
using System;
using System.Collections.Generic;
using System.Drawing;
using Rendario.Applications.Common.Types;
using Rendario.SharedObjects;
using Rendario.Types;

namespace Rendario.Common.Metadata
{
    public enum DarkGainCorrection
    {
        Dark = 1
    }

    public enum Shutter
    {
        Closed = 1
    }

    public enum ScanningDetectorType
    {
        Exotic = 1
    }

    public enum ShutterState
    {
        Overscan = 1
    }

    public enum ColumnOperatingTemSubMode
    {
        Imaging = 1
    }

    public enum HighMagnificationSubMode
    {
        DIFF = 1
    }

    public enum EntranceApertureType
    {
        Big = 1
    }

    public enum Holder
    {
        SideEntry = 1
    }

    public enum SampleLoader
    {
        Inserted = 1
    }

    public enum VacuumMode
    {
        UltraHighVacuum = 1
    }

    /// <summary>
    /// The metadata of one image; every part is there from the start.
    /// </summary>
    public class MicroscopeData
    {
        public CoreData Core { get; } = new CoreData();

        public InstrumentData Instrument { get; } = new InstrumentData();

        public AcquisitionData Acquisition { get; } = new AcquisitionData();

        public GunData Gun { get; } = new GunData();

        public OpticsData Optics { get; } = new OpticsData();

        public SampleData Sample { get; } = new SampleData();

        public StageData Stage { get; } = new StageData();

        public VacuumData Vacuum { get; } = new VacuumData();
    }

    public class CoreData
    {
        public Guid Guid { get; set; }

        public string ApplicationSoftware { get; set; }

        public string ApplicationSoftwareVersion { get; set; }
    }

    public class InstrumentData
    {
        public string AcquisitionSoftware { get; set; }

        public string AcquisitionSoftwareVersion { get; set; }

        public string InstrumentID { get; set; }

        public string InstrumentModel { get; set; }

        public string ComputerName { get; set; }
    }

    public class AcquisitionData
    {
        public DateTime AcquisitionDateTime { get; set; }

        public CameraData Camera { get; } = new CameraData();

        public ScanningDetectorData ScanningDetector { get; } = new ScanningDetectorData();

        public ScanSettingsData ScanSettings { get; } = new ScanSettingsData();

        public List<AnalyticalDetector> AnalyticalDetectors { get; } = new List<AnalyticalDetector>();
    }

    public class CameraData
    {
        public Point Binning { get; set; }

        public CameraLocation CameraLocation { get; set; }

        public Rectangle ReadoutArea { get; set; }

        public DarkGainCorrection DarkGainCorrection { get; set; }

        public double ExposureTime { get; set; }

        public bool Inserted { get; set; }

        public string Name { get; set; }

        public double PreExposurePauseTime { get; set; }

        public bool PreExposureSupported { get; set; }

        public double PreExposureTime { get; set; }

        public Shutter Shutter { get; set; }
    }

    public class ScanningDetectorData
    {
        public ScanningDetectorType DetectorType { get; set; }

        public double Gain { get; set; }

        public bool Inserted { get; set; }

        public string Name { get; set; }

        public double Offset { get; set; }
    }

    public class ScanSettingsData
    {
        public double DwellTime { get; set; }

        public Rectangle ReducedArea { get; set; }

        public Size Resolution { get; set; }

        public Rectangle ScanArea { get; set; }

        public double ScanRotation { get; set; }
    }

    public class AnalyticalDetector
    {
        public double AzimuthAngle { get; set; }

        public Point Binning { get; set; }

        public double CollectionAngle { get; set; }

        public string DetectorName { get; set; }

        public string DetectorType { get; set; }

        public double Dispersion { get; set; }

        public double ElectronicsNoise { get; set; }

        public double ElevationAngle { get; set; }

        public bool Enabled { get; set; }

        public double InputCountRate { get; set; }

        public bool Inserted { get; set; }

        public double LiveTime { get; set; }

        public double MixContribution { get; set; }

        public double OffsetEnergy { get; set; }

        public double OutputCountRate { get; set; }

        public double PulseProcessTime { get; set; }

        public double RealTime { get; set; }

        public ShutterState ShutterState { get; set; }
    }

    public class GunData
    {
        public double AccelerationVoltage { get; set; }

        public double ExtractorVoltage { get; set; }

        public double Filament { get; set; }

        public double GunLens { get; set; }

        public SourceType Sourcetype { get; set; }

        public double WehneltBias { get; set; }
    }

    public class OpticsData
    {
        public double BeamDiameter { get; set; }

        public PointD BeamShift { get; set; }

        public PointD BeamTilt { get; set; }

        public double Cameralength { get; set; }

        public ColumnOperatingMode ColumnOperatingMode { get; set; }

        public ColumnOperatingTemSubMode ColumnOperatingTemSubMode { get; set; }

        public PointD CondenserStigmator { get; set; }

        public double Defocus { get; set; }

        public double Focus { get; set; }

        public PointD GunStigmator { get; set; }

        public IlluminationMode IlluminationMode { get; set; }

        public IlluminationProbeSubMode IlluminationProbeSubMode { get; set; }

        public PointD ImageShift { get; set; }

        public double Intensity { get; set; }

        public ObjectiveLensMode ObjectiveLensMode { get; set; }

        public PointD ObjectiveStigmator { get; set; }

        public ProbeMode ProbeMode { get; set; }

        public ProjectorMode ProjectorMode { get; set; }

        public int SpotIndex { get; set; }

        public double StemDefocus { get; set; }

        public double StemFieldOfView { get; set; }

        public double StemMagnification { get; set; }

        public TemMagnification TemMagnification { get; set; }

        public EnergyFilter EnergyFilter { get; set; }
    }

    public class TemMagnification
    {
        public TemMagnification(double value, HighMagnificationSubMode subMode)
        {
            Value = value;
            SubMode = subMode;
        }

        public double Value { get; }

        public HighMagnificationSubMode SubMode { get; }
    }

    public class EnergyFilter
    {
        public double AccelerationVoltageOffset { get; set; }

        public double DriftTubeVoltage { get; set; }

        public bool EnergySelectionSlitInserted { get; set; }

        public double EnergySelectionSlitWidth { get; set; }

        public double EnergyShift { get; set; }

        public double EntranceApertureDiameter { get; set; }

        public EntranceApertureType EntranceApertureType { get; set; }
    }

    public class SampleData
    {
        public string Description { get; set; }

        public string ID { get; set; }
    }

    public class StageData
    {
        public Holder Holder { get; set; }

        public StagePosition Position { get; set; }

        public SampleLoader SampleLoader { get; set; }
    }

    public class VacuumData
    {
        public double ProjectionChamberPressure { get; set; }

        public double SamplePressure { get; set; }

        public VacuumMode VacuumMode { get; set; }
    }
}
