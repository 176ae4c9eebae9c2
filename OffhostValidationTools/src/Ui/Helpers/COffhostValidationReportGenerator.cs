/*
 * Turns the validation XML text into an HTML report and writes it to a temp folder. GenerateReport
 * appends a report name and creation time to the document element, then loads the XSLT file named
 * in settings from the entry assembly's folder and applies it through the base class helpers.
 * SaveReportToTemp writes the header images and then the HTML into the same folder and returns the
 * HTML path. ImagesReportHelper owns the bitmaps while they are saved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Xml;

using OffhostValidationTools.Properties;
using Cyleno.Backup.Common;
using Cyleno.Backup.Core.Components.Reports;

namespace OffhostValidationTools.Ui.Helpers
{
    internal sealed class COffhostValidationReportGenerator : CBaseReportGenerator
    {
        #region -= Public methods =-

        /// <summary>
        /// Generates the report.
        /// </summary>
        /// <param name="xmlText">The XML text.</param>        
        public static string GenerateReport(string xmlText)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlText);

            // The time uses only the short time form of DateTime.Now plus the local time zone's
            // display name, so the text carries no date.
            var createTime = string.Format(
                "Report generated at {0} for time zone {1}",
                DateTime.Now.ToShortTimeString(), TimeZoneInfo.Local.DisplayName);

            CXmlHelper.AddChildNode(xmlDoc.DocumentElement, "ReportName", "[TBD]Offhost Validation Report");
            CXmlHelper.AddChildNode(xmlDoc.DocumentElement, "CreateTime", createTime);

            var path = GetXsltFilePath();
            var transformer = LoadTransform(path);
            return TransformReport(xmlDoc, transformer);
        }

        /// <summary>
        /// Saves the report to temporary directory (TEMP or INTERNET_CACHE).
        /// </summary>
        /// <param name="htmlReport">The HTML report.</param>
        /// <returns></returns>
        public static string SaveReportToTemp(string htmlReport)
        {
            // TEMP is used only when it names an existing directory; otherwise the Internet cache
            // folder is used.
            string tempDir = Directory.Exists(Environment.GetEnvironmentVariable("TEMP"))
                ? Environment.GetEnvironmentVariable("TEMP")
                : Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);

            if (tempDir == null)
            {
                throw new NullReferenceException();
            }
            
            // Image failures are logged inside SaveImagesToTemp and do not stop the HTML from
            // being written.
            SaveImagesToTemp(tempDir);

            // A new Guid in each file name gives every call its own report file in the shared
            // folder.
            string reportPath = Path.Combine(tempDir, string.Format("Offhost Validation Report {0}.html", Guid.NewGuid()));
            File.WriteAllText(reportPath, htmlReport);

            return reportPath;
        }                                             

        #endregion

        #region -= Private methods =-

        /// <summary>
        /// Saves the images to Temp directory.
        /// </summary>
        /// <param name="dirName">The directory where we copy images to.</param>
        private static void SaveImagesToTemp(string dirName)
        {
            try
            {
                using (var images = new ImagesReportHelper())
                {
                    images.SaveImages(dirName);
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        // Private Methods
        private static string GetXsltFilePath()
        {
            // The XSLT is looked up beside the entry assembly, not in the current directory; with
            // the default setting this is report.xslt in that folder.
            string asmDirPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

            return Path.Combine(asmDirPath, Settings.Default.XltFileName);
        }

        #endregion
    }

    /// <summary>
    /// Helps to save images required by report.
    /// </summary>
    internal sealed class ImagesReportHelper : IDisposable
    {
        /// <summary>
        /// _imagesNames and _images are parallel arrays: the file name at index i is written from
        /// the bitmap at index i, so both lists must change together.
        /// </summary>
        private readonly string[] _imagesNames;
        private readonly CDisposableList _disposableObjects;
        private readonly Bitmap[] _images;

        public ImagesReportHelper()
        {
            // XML names
            _imagesNames = new[]
            {
                "header_back.png",
                "header_left.png",                    
                "header_left_logo_merged.png",
                "header_logo.png",
                "header_right.png"
            };

            _images = new[]
            {
                Resources.header_back,
                Resources.header_left,                    
                Resources.header_left_logo_merged,
                Resources.header_logo,
                Resources.header_right
            };

            // Every bitmap is registered with the disposable list, so Dispose releases all of them
            // once saving ends.
            _disposableObjects = new CDisposableList(_images.Length);
            _disposableObjects.AddRange(_images);
        }

        /// <summary>
        /// Saves the images to specific folder.
        /// </summary>
        /// <param name="dirPath">The folder name.</param>
        public void SaveImages(string dirPath)
        {
            for (int i = 0; i < _imagesNames.Length; i++)
            {
                string fileName = Path.Combine(dirPath, _imagesNames[i]);

                // An existing file of the same name is deleted before saving, so reports written
                // to one folder share and overwrite a single set of images.
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }

                _images[i].Save(fileName);
            }
        }

        public void Dispose()
        {
            _disposableObjects.Dispose();
        }
    }
}
