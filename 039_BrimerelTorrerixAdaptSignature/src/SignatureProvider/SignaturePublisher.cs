/*
 * Sends serialised signatures to subscribers through `AdaptSignature.OnSignatureUpdates`, and can
 * also write them as JSON files under an instruments folder in the common application-data
 * directory. Disk writes happen only when the instance was created with local publishing enabled.
 * Per-root-module signatures each get their own file in a per-module, per-day folder. Declarations
 * are written as a single file directly in the `Signatures` folder. Failures to notify subscribers
 * or to write files are logged and do not propagate to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using log4net;
using Brimerel.Torrerix.Adapt.Signature.Library.Models;

namespace Brimerel.Torrerix.Adapt.Signature.SignatureProvider
{
    internal class SignaturePublisher : ISignaturePublisher, IDisposable
    {
        #region Constant & Fields

        private static readonly string s_InstrumentsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Mivotor\Torrerix\Instruments");
        private static readonly ILog s_Log = LogManager.GetLogger("Adapt.Signature");
        private bool m_DisposedValue;
        private readonly bool m_PublishLocally;
        /// <summary>
        /// The client is disposed in `Dispose` and is not called elsewhere in this class.
        /// </summary>
        private readonly HttpClient m_Client = new HttpClient(new HttpClientHandler { UseDefaultCredentials = true });
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        internal SignaturePublisher(bool publishLocally)
        {
            m_PublishLocally = publishLocally;
        }

        #endregion

        #region Public Methods

        void ISignaturePublisher.PublishSignaturePackets(List<SerializedSignatureWithId> signatures, AdaptSignature adaptSignature)
        {
            s_Log.Info(string.Format("Publishing {0} signatures to {1}", signatures.Count, adaptSignature));
            try
            {
                var signatureEventArgs = new SerializedSignatureEventArgs { SerializedSignaturePacketsWithId = signatures };
                // An exception from a subscriber is logged here, so it does not reach
                // `SignatureManager`.
                adaptSignature.OnSignatureUpdates(signatureEventArgs);
            }
            catch (Exception exception)
            {
                s_Log.Error(exception);
            }
        }

        void ISignaturePublisher.PublishSignaturesToDisk(IDictionary<Tuple<string, string>, string> instrumentSignatures)
        {
            // A null or empty dictionary, or local publishing turned off, writes nothing.
            if (!m_PublishLocally || instrumentSignatures == null || !instrumentSignatures.Any()) return;
            s_Log.Info(string.Format("Publishing {0} signatures to Disk", instrumentSignatures.Count));
            foreach (var instrumentSignature in instrumentSignatures)
            {
                if (string.IsNullOrWhiteSpace(instrumentSignature.Value))
                    continue;

                // The key is (instrument name, root module name), and both become part of the
                // folder name, so an entry with either part blank is skipped.
                if (string.IsNullOrWhiteSpace(instrumentSignature.Key.Item1))
                {
                    // Should never be reached
                    s_Log.Error("Should never be reached.");
                    continue;
                }
                if (string.IsNullOrWhiteSpace(instrumentSignature.Key.Item2))
                {
                    // Should never be reached
                    s_Log.Error("Should never be reached.");
                    continue;
                }

                s_Log.Info("Publishing a new Signature to Disk");
                // For instrument "A" and root module "B", the file is
                // `Signatures\A-B\<yyyy-MM-dd>\Signature-<HH.mm.ss.fff>.json`. Two writes in the
                // same millisecond for the same module use the same path, and `File.WriteAllText`
                // replaces the existing file.
                var fileName = $"Signature-{DateTime.Now:HH.mm.ss.fff}";
                var directoryLocation =
                    $"Signatures\\{instrumentSignature.Key.Item1}-{instrumentSignature.Key.Item2}\\{DateTime.Now:yyyy-MM-dd}";
                WriteToDisk(instrumentSignature.Value, fileName, directoryLocation);
            }
        }

        void ISignaturePublisher.PublishDeclarationToDisk(string declarationSignature)
        {
            if (!m_PublishLocally || string.IsNullOrWhiteSpace(declarationSignature)) return;

            s_Log.Info("Publishing new Declaration signature to Disk");
            // All declarations share the one `Signatures` folder, so the date is part of the file
            // name instead of a sub-folder.
            var fileName = $"Declaration-{DateTime.Now:yyyy-MM-dd}-{DateTime.Now:HH.mm.ss.fff}";
            var directoryLocation = "Signatures";
            WriteToDisk(declarationSignature, fileName, directoryLocation);
        }
        #endregion

        // Write signature to disk
        private static void WriteToDisk(string signature, string fileName, string directoryLocation)
        {
            if (string.IsNullOrWhiteSpace(signature))
            {
                s_Log.Error("WriteToDisk argument signature is not set." );
                return;
            }

            if (string.IsNullOrWhiteSpace(fileName))
            {
                s_Log.Error("WriteToDisk argument fileName is not set.");
                return;
            }

            if (string.IsNullOrWhiteSpace(directoryLocation))
            {
                s_Log.Error("WriteToDisk argument directoryLocation is not set.");
                return;
            }

            // `Directory.CreateDirectory` also creates any missing parent folders and does nothing
            // if the folder already exists. I/O errors are logged, not thrown.
            try
            {
                // create directory
                var signatureFolder = Directory.CreateDirectory(Path.Combine(s_InstrumentsPath, directoryLocation));

                // Create file and write signature
                var signaturePath = Path.Combine(signatureFolder.FullName, fileName + ".json");
                File.WriteAllText(signaturePath, signature);
                s_Log.Info("Successfully Published a new Signature to Disk");
            }
            catch (Exception exception)
            {
                s_Log.Error(exception);
            }
        }

        #region Dispose Methods
        /// <summary>
        /// Standard dispose pattern. The flag keeps `m_Client` from being disposed twice.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_DisposedValue)
            {
                if (disposing)
                {
                    m_Client.Dispose();
                }
                m_DisposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
