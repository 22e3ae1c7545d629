using System;
using System.IO;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.KeywordManager.Tests.Support
{
    /// <summary>The platform's store on a fresh copy of the test data file, for in-process tests.</summary>
    public sealed class Store : IDisposable
    {
        /// <summary>
        /// A new name per instance, so stores never share a data file.
        /// </summary>
        private readonly string m_file = Path.Combine(Path.GetTempPath(), "store-" + Guid.NewGuid().ToString("N") + ".xml");

        public Store()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "serve"))) root = Path.GetDirectoryName(root);
            File.Copy(Path.Combine(root, "tests", "data", "App_Data", "KeywordManager.xml"), m_file);
            // These settings are static, so the most recently constructed Store decides the data
            // file for the whole process.
            DataStore.FilePath = m_file;
            ServerApplication.BinDirectory = AppDomain.CurrentDomain.BaseDirectory;
            ServerApplication.AgencyName = "Acme";
        }

        /// <summary>Reads the data file afresh, as the next request after a restart would.</summary>
        public void Reload()
        {
            // Assigning the same path again is the only thing Reload does.
            DataStore.FilePath = m_file;
        }

        public void Dispose()
        {
            File.Delete(m_file);
        }
    }
}
