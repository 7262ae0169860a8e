/*
 * Writes an exception's details to a numbered XML file in a folder on the user's desktop named
 * after the application's product. CreateReport builds a new document in a shared static field,
 * and the AddAttribute and AddChildElement helpers create their nodes from that field. The file
 * path comes from scanning the folder's existing XML files for the highest report number and
 * adding one.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Firefly.CrashReporting
{
    internal static class ErrorReport
    {
        const string _crashReportName = "CrashReport";
        static DirectoryInfo _errorDirectory;
        static XmlDocument _crashReport;
        static string NextReportPath
        {
            get 
            {
                // Example: if CrashReport3.xml is the highest existing report, this gives
                // "CrashReport4", and ChangeExtension then makes it "CrashReport4.xml".
                string reportName = string.Format("{0}{1}", _crashReportName ,
                                    NextReportNumber(ErrorDirectory));
                reportName = Path.ChangeExtension(reportName, "xml");
                return Path.Combine(ErrorDirectory.FullName, reportName);
            }
        }

        public static void CreateReport(Exception exception)
        {
            // Each call replaces the previous document, and the helpers below rely on this field
            // being set first.
            _crashReport = new XmlDocument();
            XmlElement element = _crashReport.CreateElement("Exception");
            _crashReport.AppendChild(element);
            AddAttribute(element, "Type", exception.GetType().ToString());
            AddAttribute(element, "Message", exception.Message);

            AddChildElement(element, "Source", exception.Source);
            AddChildElement(element, "Class", exception.TargetSite.DeclaringType.FullName);
            AddChildElement(element, "Method", exception.TargetSite.Name);
            // AddChildElement strips the space, so this node is named StackTrace.
            AddChildElement(element,"Stack Trace",exception.StackTrace);

            _crashReport.Save(NextReportPath);
        }

        static void AddAttribute(XmlElement element, string name, string value)
        {
            element.Attributes.Append(_crashReport.CreateAttribute(name));
            // The indexer finds the attribute just appended by its name.
            element.Attributes[name].Value = value;
        }

        static void AddChildElement(XmlElement element, string name, string value)
        {
            // Remove any spaces to create the node name
            name = name.Replace(" ", string.Empty);
            element.AppendChild(_crashReport.CreateElement(name));
            // The indexer returns the first child with this name, so each name is added once per
            // report.
            element[name].InnerText = value;
        }

        static int NextReportNumber(DirectoryInfo errorDirectory)
        {
            int nextReportNumber = 1;
            foreach (FileInfo fileInfo in errorDirectory.GetFiles("*.xml"))
            {
                // Only the prefix and extension are removed, so other XML files leave non-numeric
                // text and fail the parse below.
                string existingReportNumber = fileInfo.Name.Replace(_crashReportName, string.Empty);
                existingReportNumber = existingReportNumber.Replace(".xml", string.Empty);

                double reportNumberTest = 0;
                if (double.TryParse(existingReportNumber, out reportNumberTest))
                {
                    // A parsed value such as "2.6" is rounded to 3.
                    Int32 reportNumber = Convert.ToInt32(reportNumberTest);
                    // This keeps the highest number plus one, and with no numbered files the
                    // result stays 1.
                    if (nextReportNumber <= reportNumber)
                    {
                        nextReportNumber = reportNumber + 1;
                    }
                }
            }
            return nextReportNumber;
        }

        public static DirectoryInfo ErrorDirectory
        {
            get
            {
                // The path is built once and cached, but existence is checked on every access, so
                // a deleted folder is created again.
                if (_errorDirectory == null)
                {
                    string desktopDir =
                        Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

                    string errDir = Path.Combine(desktopDir, string.Format("{0} CrashReports", Application.ProductName));
                  
                    _errorDirectory = new DirectoryInfo(errDir);
                }
                if (!_errorDirectory.Exists)
                {
                    _errorDirectory.Create();
                    _errorDirectory.Refresh();
                }

                // This resets flags such as read-only or hidden on every access.
                _errorDirectory.Attributes = FileAttributes.Normal;
                return _errorDirectory;
            }
        }
    }
}
