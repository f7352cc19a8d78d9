/*
 * Builds fixed test fixtures: CreateMicroscopeData fills a new MicroscopeData with literal values
 * in every section it sets, and CreateMicroscopeImage allocates a 16-bit monochrome RawImage,
 * fills it through RIPL, wraps it in a MicroscopeImage, and attaches that metadata and a spatial
 * scale. Both methods are static and keep no state, so each call returns new objects that the
 * caller owns. The image method depends on the data method for its metadata, so changing a value
 * in CreateMicroscopeData also changes every image built here.
 */
namespace Rendario.Applications.Common.TestUtils
{
    using System;
    using System.Drawing;

    using global::Rendario.Applications.Common.Types;
    using global::Rendario.Common.Metadata;
    using global::Rendario.Common.Types;
    using global::Rendario.Imaging;
    using global::Rendario.SharedObjects;
    using global::Rendario.Types;

    /// <summary>
    /// Holds only static factory methods; nothing is cached between calls, so tests may change the
    /// returned objects without affecting later calls.
    /// </summary>
    public class MicroscopeImageTestHelper
    {
        #region Public Methods

        /// <summary>
        /// Every value set here is a literal, so two calls give metadata with equal contents. The
        /// analytical detector is appended to the data's detector list rather than assigned to it.
        /// </summary>
        public static MicroscopeData CreateMicroscopeData()
        {
            MicroscopeData microscopeData = new MicroscopeData();
            // Guid.Empty and the fixed acquisition date keep the identifier and date identical across
            // calls, so two instances built here can be compared field by field.
            microscopeData.Core.Guid = Guid.Empty;
            microscopeData.Core.ApplicationSoftware = "test";
            microscopeData.Core.ApplicationSoftwareVersion = "1.2.3.4";

            // Instrument
            microscopeData.Instrument.AcquisitionSoftware = "TIA";
            microscopeData.Instrument.AcquisitionSoftwareVersion = "0.1";
            microscopeData.Instrument.InstrumentID = "Test";
            microscopeData.Instrument.InstrumentModel = "Titan";
            microscopeData.Instrument.ComputerName = "testhost01";

            // Acquisition
            microscopeData.Acquisition.AcquisitionDateTime = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Local);

            // Camera
            microscopeData.Acquisition.Camera.Binning = new Point(2, 2);
            microscopeData.Acquisition.Camera.CameraLocation = CameraLocation.Bottom;
            // This 1024 by 1024 readout area equals CreateMicroscopeImage's default size. If an
            // image is built with another width or height, this metadata is not updated to match.
            microscopeData.Acquisition.Camera.ReadoutArea = new Rectangle(0, 0, 1024, 1024);
            microscopeData.Acquisition.Camera.DarkGainCorrection = DarkGainCorrection.Dark;
            microscopeData.Acquisition.Camera.ExposureTime = 1.0;
            microscopeData.Acquisition.Camera.Inserted = true;
            microscopeData.Acquisition.Camera.Name = "BM-Eagle";
            microscopeData.Acquisition.Camera.PreExposurePauseTime = 0.01;
            microscopeData.Acquisition.Camera.PreExposureSupported = true;
            microscopeData.Acquisition.Camera.PreExposureTime = 0.02;
            microscopeData.Acquisition.Camera.Shutter = Shutter.Closed;

            // Scanning detector
            microscopeData.Acquisition.ScanningDetector.DetectorType = ScanningDetectorType.Exotic;
            microscopeData.Acquisition.ScanningDetector.Gain = 0.5;
            microscopeData.Acquisition.ScanningDetector.Inserted = true;
            microscopeData.Acquisition.ScanningDetector.Name = "HAADF";
            microscopeData.Acquisition.ScanningDetector.Offset = 0.1;

            // Scan settings
            microscopeData.Acquisition.ScanSettings.DwellTime = 1.0e-6;
            // ReducedArea and ScanArea are both 512 by 512 at the origin, while Resolution is 2048
            // by 2048. Nothing here keeps these three values consistent with each other.
            microscopeData.Acquisition.ScanSettings.ReducedArea = new Rectangle(0, 0, 512, 512);
            microscopeData.Acquisition.ScanSettings.Resolution = new Size(2048, 2048);
            microscopeData.Acquisition.ScanSettings.ScanArea = new Rectangle(0, 0, 512, 512);
            microscopeData.Acquisition.ScanSettings.ScanRotation = 0.3;

            // Analytical detectors
            AnalyticalDetector detector = new AnalyticalDetector
                                              {
                                                  AzimuthAngle = 0.1,
                                                  Binning = new Point(4, 4),
                                                  CollectionAngle = 0.1,
                                                  DetectorName = "EDX",
                                                  DetectorType = "DetectorType",
                                                  Dispersion = 1.0e-6,
                                                  ElectronicsNoise = 1.0e-6,
                                                  ElevationAngle = 0.1,
                                                  Enabled = true,
                                                  InputCountRate = 1000,
                                                  Inserted = true,
                                                  LiveTime = 1.0e-6,
                                                  MixContribution = 1.0,
                                                  OffsetEnergy = 0.1,
                                                  OutputCountRate = 1000,
                                                  PulseProcessTime = 1.0e-8,
                                                  RealTime = 1.0e-6,
                                                  ShutterState = ShutterState.Overscan
                                              };
            microscopeData.Acquisition.AnalyticalDetectors.Add(detector);

            // Gun
            microscopeData.Gun.AccelerationVoltage = 200000;
            microscopeData.Gun.ExtractorVoltage = 4000;
            microscopeData.Gun.Filament = 2300;
            microscopeData.Gun.GunLens = 100;
            microscopeData.Gun.Sourcetype = SourceType.SchottkyEmitter;
            microscopeData.Gun.WehneltBias = 0.1;

            // Optics
            microscopeData.Optics.BeamDiameter = 0.1;
            microscopeData.Optics.BeamShift = new PointD(0.1, 0.2);
            microscopeData.Optics.BeamTilt = new PointD(0.01, 0.02);
            microscopeData.Optics.Cameralength = 0.145;
            microscopeData.Optics.ColumnOperatingMode = ColumnOperatingMode.Tem;
            microscopeData.Optics.ColumnOperatingTemSubMode = ColumnOperatingTemSubMode.Imaging;
            microscopeData.Optics.CondenserStigmator = new PointD(0.02, 0.03);
            microscopeData.Optics.Defocus = 1.0e-7;
            microscopeData.Optics.Focus = 1.0e-6;
            microscopeData.Optics.GunStigmator = new PointD(0.001, 0.003);
            microscopeData.Optics.IlluminationMode = IlluminationMode.SPEC;
            microscopeData.Optics.IlluminationProbeSubMode = IlluminationProbeSubMode.DIFF;
            microscopeData.Optics.ImageShift = new PointD(0.001, 0.001);
            microscopeData.Optics.Intensity = 0.1;
            microscopeData.Optics.ObjectiveLensMode = ObjectiveLensMode.Lowmag;
            microscopeData.Optics.ObjectiveStigmator = new PointD(0.01, 0.02);
            microscopeData.Optics.ProbeMode = ProbeMode.Micro;
            microscopeData.Optics.ProjectorMode = ProjectorMode.INDIFF;
            microscopeData.Optics.SpotIndex = 2;
            microscopeData.Optics.StemDefocus = 1.0e-9;
            microscopeData.Optics.StemFieldOfView = 0.1;
            microscopeData.Optics.StemMagnification = 1.0;
            // Stored as a TemMagnification object built from the value 6000 and a submode, rather
            // than as a plain number.
            microscopeData.Optics.TemMagnification = new TemMagnification(6000, HighMagnificationSubMode.DIFF);

            // Energy filter
            microscopeData.Optics.EnergyFilter = new EnergyFilter
                                                     {
                                                         AccelerationVoltageOffset = 0.001,
                                                         DriftTubeVoltage = 0.002,
                                                         EnergySelectionSlitInserted = true,
                                                         EnergySelectionSlitWidth = 0.003,
                                                         EnergyShift = 0.004,
                                                         EntranceApertureDiameter = 0.005,
                                                         EntranceApertureType = EntranceApertureType.Big
                                                     };

            // Sample
            microscopeData.Sample.Description = "Sample description";
            microscopeData.Sample.ID = "Sample ID";

            // Stage
            microscopeData.Stage.Holder = Holder.SideEntry;
            // The five constructor arguments are distinct values, 0.01 to 0.05, so a test can tell
            // if they are swapped.
            microscopeData.Stage.Position = new StagePosition(0.01, 0.02, 0.03, 0.04, 0.05);
            microscopeData.Stage.SampleLoader = SampleLoader.Inserted;

            // Vacuum
            microscopeData.Vacuum.ProjectionChamberPressure = 1.0e-10;
            microscopeData.Vacuum.SamplePressure = 2.0e-10;
            microscopeData.Vacuum.VacuumMode = VacuumMode.UltraHighVacuum;

            // A new instance is returned on every call, so no two callers share it.
            return microscopeData;
        }

        /// <summary>
        /// The defaults give a 1024 by 1024 image. Width and height are passed unchecked to Size,
        /// so RawImage decides what happens with zero or negative values.
        /// </summary>
        public static MicroscopeImage CreateMicroscopeImage(int width = 1024, int height = 1024)
        {
            Size size = new Size(width, height);
            // ReadWrite access is requested because SetTo writes into the pixel buffer on the next
            // lines.
            RawImage image = new RawImage(size, RawImage.Encoding.Monochrome, 16, RawImage.Access.ReadWrite);
            // The using block disposes the RIPL instance as soon as the fill is done. The image
            // does not depend on it afterwards.
            using (RIPL ripl = new RIPL())
            {
                // Passes the constant 100 to SetTo, so the pixels hold a known value instead of
                // whatever the new buffer contained.
                ripl.Basic.SetTo(image, 100);
            }

            MicroscopeImage microscopeImage = new MicroscopeImage(image);
            // Calls CreateMicroscopeData, so each image gets its own metadata object with the
            // fixed values above.
            microscopeImage.MicroscopeData = CreateMicroscopeData();

            // Set image spatial scale
            microscopeImage.SpatialScale = new SpatialScale(
                new PhysicalPoint(new PhysicalValue(1.0e-6, Unit.Meter), new PhysicalValue(1.0e-6, Unit.Meter)),
                new PhysicalPoint(new PhysicalValue(0, Unit.Meter), new PhysicalValue(0, Unit.Meter)));

            return microscopeImage;
        }

        #endregion Public Methods
    }
}
