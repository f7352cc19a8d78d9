/*
 * Runs the test utilities as a test author would and prints what each gives: it activates the
 * OmpMock, then reads the column mode before, within and after the scope that
 * TemMode.SwitchToHmTemMode returns, then builds a test image and reads its size, one pixel and
 * its instrument model, and last writes a file named by a TemporaryFilesHelper and reads its
 * length.
 */
using System;
using System.IO;
using Rendario.Applications.Common.Omp.Interface;
using Rendario.Applications.Common.TestUtils;

namespace Example
{
    /// <summary>
    /// Uses the test utilities as a test author would, and prints what it got.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            using (var ompMock = new OmpMock())
            {
                ompMock.ActivateOmpMock();
                Console.WriteLine($"Column mode before: {OmpFactory.Instrument.Column.Mode.ColumnOperatingMode}");
                using (TemMode.SwitchToHmTemMode())
                {
                    var mode = OmpFactory.Instrument.Column.Mode;
                    Console.WriteLine($"Column mode inside: {mode.ColumnOperatingMode}, {mode.ObjectiveLensMode}, probe {mode.ProbeMode}");
                }

                // Read once the mode scope has been disposed, so it shows the mode as it is after
                // that scope ends.
                Console.WriteLine($"Column mode after: {OmpFactory.Instrument.Column.Mode.ColumnOperatingMode}");
            }

            var image = MicroscopeImageTestHelper.CreateMicroscopeImage(64, 32);
            Console.WriteLine($"Image: {image.RawImage.Size.Width} x {image.RawImage.Size.Height}, pixel (10, 5) = {image.RawImage.GetPixel(10, 5)}, instrument {image.MicroscopeData.Instrument.InstrumentModel}");

            using (var temporaryFiles = new TemporaryFilesHelper())
            {
                var fileName = temporaryFiles.GetTempFileName("txt");
                File.WriteAllText(fileName, "example");
                // The length is read inside the using block, while the helper has not yet been
                // disposed.
                Console.WriteLine($"Temporary file: {fileName}, {new FileInfo(fileName).Length} bytes");
            }
        }
    }
}
