// Stand-in for the microscope's instrument API (Rendario.Applications.Common.Omp.Interface): a device API, not rebuilt.
// Its enums start at 1, so that a value nobody set is none of their members; RendarioSourceType and the empty StageAxisMask keep their numbering.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rendario.Applications.Common.Omp.Interface.Interface;
using Rendario.Applications.Common.Omp.Interface.OEM;
using Rendario.Applications.Common.Types;
using Rendario.Common.Metadata;
using Rendario.Imaging;
using Rendario.SharedObjects;
using SourceSmokeControllerDriver;

namespace Rendario.Applications.Common.Omp.Interface
{
    /// <summary>
    /// Holds the instrument that the code reaches: whatever was last handed to SetInstrument.
    /// </summary>
    public static class OmpFactory
    {
        public static IInstrument Instrument { get; private set; }

        public static void SetInstrument(IInstrument instrument)
        {
            Instrument = instrument;
        }
    }

    public enum ValveState
    {
        Closed = 1,
        Open,
        Opened
    }

    public enum HighVoltageState
    {
        Off = 1,
        On
    }

    public enum InstrumentMode
    {
        Tem = 1,
        STEM
    }

    public enum ProjectionMode
    {
        Imaging = 1,
        Diffraction,
        LowMagnification,
        STEM
    }

    public enum OpticalMode
    {
        Diffraction = 1,
        Nano
    }

    public enum IlluminationMode
    {
        Probe = 1,
        STEM
    }

    public enum DetectorInsertionState
    {
        Retracted = 1,
        Inserted
    }

    public enum DetectorType
    {
        SingleChannel = 1,
        Stem
    }

    public enum Detector
    {
        DF = 1,
        Virtual_BF,
        Virtual_LAADF_Inner,
        Virtual_LAADF_Back,
        Virtual_HAADF,
        Virtual_HAADF_Inner,
        STEM2Plus,
        STEM3Bf,
        STEMBFS,
        STEM4DfInner,
        STEM5DfOuter,
        STEMDFS
    }

    public enum ApertureMechanismId
    {
        C1 = 1,
        C2,
        CL,
        OL,
        SA,
        SAPD
    }

    public enum ApertureMechanismType
    {
        Aperture = 1,
        Bidirectional,
        Unidirectional
    }

    public enum ApertureMechanismState
    {
        Out = 1
    }

    public enum ShutteringMode
    {
        AfterSpecimen = 1,
        Electronic
    }

    public enum MicroscopeType
    {
        Titan = 1
    }

    public enum StageState
    {
        Ready = 1
    }

    public enum StageAxisMask
    {
    }

    public enum BioQuantumCameraDetectorType
    {
        GIF = 1
    }

    public interface IInstrument
    {
        IColumn Column { get; }

        IVacuum Vacuum { get; }

        IDetectors Detectors { get; }

        IAcquisition Acquisition { get; }

        IConfiguration Configuration { get; }

        IScreen Screen { get; }

        IScan Scan { get; }

        ICmosProtector CmosProtector { get; }

        IMetadataConverterHelper MetadataConverterHelper { get; }

        IAutoloader Autoloader { get; }

        bool IsDisposed { get; }

        InstrumentMode Mode { get; set; }
    }

    public interface IColumn
    {
        IStage Stage { get; }

        IOptics Optics { get; }

        ISource Source { get; }

        ColumnMode Mode { get; set; }

        IList<IApertureMechanism> ApertureMechanisms { get; }
    }

    public interface IStage
    {
        IPiezoStage PiezoStage { get; }

        StageState State { get; }

        void Move(StagePosition position, bool checkPosition, StageAxisMask axes);
    }

    public interface IPiezoStage
    {
    }

    public interface IOptics
    {
        IIllumination Illumination { get; }

        IProjection Projection { get; }

        IEnergyFilter Energyfilter { get; }

        IProbeCorrector ProbeCorrector { get; }

        bool AutoNormalizeEnabled { get; set; }
    }

    public interface IIllumination
    {
        int SpotSizeIndex { get; set; }

        double Intensity { get; set; }

        double IlluminatedAreaDiameter { get; set; }

        SizeF BeamShift { get; set; }

        SizeF BeamAlignmentShift { get; set; }

        bool IsIntensityZoomEnabled { get; set; }

        ProbeMode ProbeMode { get; set; }

        double BeamConvergence { get; set; }

        double StemMagnification { get; set; }

        bool IsIntensityDefocusAvailable { get; }

        double IntensityDefocus { get; set; }

        IlluminationMode IlluminationMode { get; }
    }

    public interface IProjection
    {
        IProjectionAlignments Alignments { get; }

        ProjectionMode Mode { get; set; }

        OpticalMode OpticalMode { get; }

        int CameraLengthIndex { get; set; }

        int MagnificationIndex { get; set; }

        double Magnification { get; set; }
    }

    public interface IProjectionAlignments
    {
    }

    public interface IEnergyFilter
    {
        string Name { get; }

        int Mode { get; set; }

        double PrismEnergyShift { get; set; }

        double AdjustVoltage { get; set; }

        double DriftTubeVoltage { get; set; }

        double HighTensionOffset { get; set; }

        double SlitWidth { get; set; }

        RangeData<double> GetPrismEnergyShiftRange();

        RangeData<double> GetHighTensionOffsetRange();

        RangeData<double> GetSlitWidthRange();
    }

    public interface IVacuum
    {
        ValveState ColumnValvesState { get; }

        void OpenColumnValves();

        void CloseColumnValves();
    }

    public interface ISource
    {
        IFieldEmissionSource FieldEmissionSource { get; }

        HighVoltageState HVState { get; }

        SourceType Type { get; }
    }

    public interface IFieldEmissionSource
    {
        GunLens GetGunLens();
    }

    public interface IDetectors
    {
        IEnumerable<IEdxDetector> EdxDetectors { get; }
    }

    public interface IAcquisition
    {
        IFluCamDetector FindFluCam();

        RawImage AcquireCcdImage(IFluCamDetector detector, IFlucamAcqParams acqParams);

        RawImageResult AcquireCcdImage(ICameraSetting cameraSetting);
    }

    public interface IConfiguration
    {
        bool StemAvailable { get; }

        MicroscopeType ProductFamily { get; }
    }

    public interface IScreen
    {
    }

    public interface IScan
    {
    }

    public interface ICmosProtector
    {
    }

    public interface IProbeCorrector
    {
    }

    public interface IMetadataConverterHelper
    {
    }

    public interface IDetector
    {
        string Name { get; }

        bool IsRetractable { get; }

        DetectorInsertionState InsertionState { get; }
    }

    public interface IEdxDetector : IDetector
    {
        void Retract();
    }

    public interface ISuperXDetector : IEdxDetector
    {
        double[] ShapingTimes { get; }
    }

    public interface IStemDetector : IDetector
    {
        DetectorType Type { get; }

        Detector Id { get; }

        RangeData<double> GetGainRange();

        RangeData<double> GetOffsetRange();
    }

    public interface ICameraDetector : IDetector
    {
        ICameraProperties Properties { get; }

        CameraLocation Location { get; }

        double InsertionDelay { get; }

        ICameraAcqParams GetDefaultAcqParams();
    }

    public interface ICameraProperties
    {
        bool DoseSensitive { get; }

        bool Insertable { get; }
    }

    public interface ICetaCameraDetector : ICameraDetector
    {
    }

    public interface IBioQuantumCameraDetector : ICameraDetector
    {
        BioQuantumCameraDetectorType CameraType { get; }
    }

    public interface IFalconECCameraDetector : ICameraDetector
    {
        bool SupportsVaridistantFractionation { get; }
    }

    public interface IFluCamDetector
    {
        IFlucamAcqParams GetDefaultFluCamAcqParams();
    }

    public interface IFluCamCameraDetector : IFluCamDetector, IDetector
    {
    }

    public interface IAperture
    {
        string Name { get; }

        double Diameter { get; }
    }

    public interface IApertureMechanism
    {
        ApertureMechanismId Id { get; }

        ApertureMechanismType Type { get; }

        IList<IAperture> Apertures { get; }

        IAperture SelectedAperture { get; }

        bool IsRetractable { get; }

        ApertureMechanismState State { get; }
    }

    public interface IResolution
    {
        int X { get; set; }

        int Y { get; set; }
    }

    public interface ICameraAcqParams
    {
        ICameraShutteringParams Shuttering { get; }

        ICameraReadoutParams Readout { get; }

        ICameraExposureParams Exposure { get; }
    }

    public interface ICameraReadoutParams
    {
        Rectangle MaxArea { get; }

        Rectangle Area { get; set; }

        IResolution Binning { get; }

        IList<IResolution> SupportedBinnings { get; }
    }

    public interface ICameraShutteringParams
    {
        ShutteringMode ShutteringMode { get; set; }
    }

    public interface ICameraExposureParams
    {
        double ExposureTime { get; set; }
    }

    public interface IFractionatingParams
    {
        IFractionationType FractionationType { get; }
    }

    public interface IFractionationType
    {
        bool Enabled { get; }
    }

    public interface IFalconAcqParams : ICameraAcqParams, IFractionatingParams
    {
    }

    public interface ICetaAcqParams : ICameraAcqParams
    {
    }

    public interface IBioQuantumAcqParams : ICameraAcqParams
    {
    }

    public interface ICameraSetting
    {
    }

    public class Resolution : IResolution
    {
        public Resolution(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }

        public int Y { get; set; }
    }

    public class RangeData<T>
    {
        public RangeData(T min, T max)
        {
            Min = min;
            Max = max;
        }

        public T Min { get; }

        public T Max { get; }
    }

    public class GunLens
    {
        public GunLens(int value, RendarioSourceType sourceType)
        {
            Value = value;
            SourceType = sourceType;
        }

        public int Value { get; }

        public RendarioSourceType SourceType { get; }
    }

    /// <summary>
    /// A camera detector paired with the acquisition parameters to take an image with.
    /// </summary>
    public class CameraSetting : ICameraSetting
    {
        public CameraSetting(ICameraDetector cameraDetector, ICameraAcqParams acqParams)
        {
            CameraDetector = cameraDetector;
            AcqParams = acqParams;
        }

        public ICameraDetector CameraDetector { get; }

        public ICameraAcqParams AcqParams { get; }
    }

    public class RawImageResult
    {
        public RawImageResult(RawImage rawImage, ICameraSetting cameraSetting, MicroscopeData metadata, IMetadataConverterHelper metadataConverterHelper)
        {
            RawImage = rawImage;
            CameraSetting = cameraSetting;
            Metadata = metadata;
            MetadataConverterHelper = metadataConverterHelper;
        }

        public RawImage RawImage { get; set; }

        public ICameraSetting CameraSetting { get; }

        public MicroscopeData Metadata { get; }

        public IMetadataConverterHelper MetadataConverterHelper { get; }
    }
}

namespace Rendario.Applications.Common.Omp.Interface.Interface
{
    public interface IFlucamAcqParams
    {
        int CorrectionMode { get; set; }

        IResolution Binning { get; set; }

        double ExposureTime { get; set; }

        double Gain { get; set; }
    }
}

namespace Rendario.Applications.Common.Omp.Interface.HelperClasses
{
    public static class SuperXSupport
    {
        /// <summary>
        /// Picks, in order, those of the EDX detectors that are SuperX detectors.
        /// </summary>
        public static IList<ISuperXDetector> SuperXDetectors(IDetectors detectors)
        {
            return detectors.EdxDetectors.OfType<ISuperXDetector>().ToList();
        }
    }
}

namespace Rendario.Applications.Common.Omp.Interface.OEM
{
    public interface IAutoloader
    {
    }
}

namespace SourceSmokeControllerDriver
{
    public enum RendarioSourceType
    {
        ColdFEG
    }
}
