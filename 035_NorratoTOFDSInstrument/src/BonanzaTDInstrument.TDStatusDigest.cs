/*
 * Adds status handling and disposal to the instrument's status digest. Each status event is merged
 * under a lock into a shared key/value store. From that event it also keeps the latest queue
 * status, state clock and overall status, then raises the digest's own update notification. It
 * also declares the private enumerations for global configurable items and localized message
 * identifiers.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Norrato.TOFDS.Instrument
{
    using BonanzaTD;
    using GlobalObject;
    using SpectralData;
    using TracerUtils;

    public partial class BonanzaTDInstrument
    {
        #region status class

        public partial class TDStatusDigest : IStatusDigest, IDisposable
        {
            #region TDStatusDigest helpers

            private enum CatType { Temperature, Pressure, MFC };

            #endregion

            #region TDStatusDigest methods

            /// <summary>
            /// Merges one status event into the digest. Readers of m_storeStatus must lock the same
            /// object to see a consistent snapshot.
            /// </summary>
            private void OnStatusUpdateEvent(object sender, StatusUpdateEventArgs args)
            {
                string key = null;

                Tracer.FunctionPrologue();

                try
                {
                    Monitor.Enter(m_storeStatus);
                    {
                        foreach (string k in args.StatusMap.Keys)
                        {
                            key = k;
                            // Upsert: keys in the event overwrite or add entries, and keys not in
                            // this event keep their previous values.
                            if (m_storeStatus.ContainsKey(key))
                            {
                                m_storeStatus[key] = args.StatusMap[key];
                            }
                            else
                            {
                                m_storeStatus.Add(key, args.StatusMap[key]);

                            }
                        }


                        // Update the Queue status if it exists
                        if (args.StatusMap.ContainsKey("QueueStatus") && args.StatusMap["QueueStatus"] != null)
                        {
                            // Only a present, non-null QueueStatus replaces the stored text;
                            // otherwise the last known queue status is kept.
                            m_queueStatus = args.StatusMap["QueueStatus"].ToString();
                        }

                        // update the running clocks
                        if (args.StatusMap.ContainsKey("StateClock") && args.StatusMap["StateClock"] != null)
                            m_fElapsed = (float)(args.StatusMap["StateClock"]);

                        // Set after the store and clock updates, so if an earlier step throws (for
                        // example the StateClock value is not a boxed float and the unboxing cast
                        // fails), the overall status and the notification are skipped for this
                        // event.
                        m_dpaStatus = args.Status;

                        // Raised while the lock is still held, with null event arguments, so
                        // subscribers run inside the lock.
                        raise_StatusUpdate(this, null);
                    }
                }
                catch (Exception e2)
                {
                    Tracer.Exception(e2);
                }
                finally
                {
                    // The finally block releases the lock whether or not the merge or the
                    // notification threw.
                    Monitor.Exit(m_storeStatus);
                }

                Tracer.FunctionEpilogue();
            }

            /// <summary>
            /// Dispose(true) from the public Dispose routes to Release(), and the non-disposing
            /// path routes to ReleaseResources().
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    Release();
                }
                else
                {
                    ReleaseResources();
                }
            }

            public void Dispose()
            {
                Dispose(true);
                // Cleanup has already run, so the finalizer is not needed.
                GC.SuppressFinalize(this);
            }

            #endregion
        }

        #endregion // public TDStatusDigest class

        /// <summary>
        /// Values are implicit and sequential from 0, so inserting a member renumbers every member
        /// after it.
        /// </summary>
        private enum GlobalConfigurableItems
        {
            CompanyName = 0,
            DesorptionWarningInterval,
            MaintenanceInterval,
            DesorptionWarningDismissed,
            DesorptionWarningNext,
        }

        /// <summary>
        /// Sequential from 0 like the enum above; adding a member anywhere but the end shifts the
        /// value of every later identifier.
        /// </summary>
        private enum MsgIds
        {
            StatusCaption = 0,
            ModeConfigPageCaption,
            MenuTrapCondition,
            MenuViewStatusBar,
            MenuViewSchematic,
            MenuViewDiagnostics,
            MenuViewDirectControl,
            MenuFlashFirmware,
            MenuSystemInfo,
            MenuModeEditor,
            MenuTagScribe,
            MenuCancel,
            VErrTubeOutOfRange,
            VErrChannelOutOfRange,
            VErrRecollectOutOfRange,
            VErrNumParamOutOfRange,
            VErrNumParamTooSmall,
            VErrNumParamTooBig,
            VErrNumParamNotNumeric,
            VErrBoolParamNotBoolean,
            VErrAlphaParamOutOfRange,
            VErrDiscreteParamNotInList,
            VErrInvalidVolatileData,
            VErrSampleHeader,
            SchematicTitle,
            NotIdleDirectControl,
            ModeNotCompatible,
            UpdateFirmware,
            UpdateFirmwareVersion,
            LostCalibration,
            LostCalibrationInstrument,
            NotIdleTagScribe,
            ConfigChanged,
            MaintenanceWarningCaption,
            MaintenanceWarningBody,
            RemainingTimeStatus,
            ElapsedTimeStatus,
            IdleStatus,
            GCReady,
            DirectControlStatus,
            MenuLogExtractor,
        }
    }
}   // namespace Norrato.TOFDS.Instrument
