/*
 * Drives a USB HID sweep device. Open sends the current sweep settings as a 32-byte feature
 * report, with retries, then starts a background thread that reads 64-byte input reports
 * asynchronously. The read callback copies each report into a locked queue and sets _readEvent.
 * The thread waits on the close, read-error and read events, drains the queue and stitches report
 * payloads into a sweep buffer, raising a sweep event once MyReadingsPerSweep readings are
 * collected. If no event arrives within WatchDogTimeout, the thread resends the configuration. All
 * command builders share a two-bit sequence counter kept in the flags byte.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using RalnoVan.Model.Windows;

namespace RalnoVan.Model.Devices {
    public abstract class WiSpyV3 : UsbDevice {
        // Enumeration of commands.
        public enum CommandId : byte {
            /// <summary>
            /// Each value is the command byte placed at offset 1 of a 32-byte feature report, right
            /// after the report ID.
            /// </summary>
            SetConfig    = 0x10,
            GetConfig    = 0x11,
            XcvrFreq     = 0x15,
            ReadReg      = 0x20,
            WriteReg     = 0x30,
            ReadPll      = 0x40,
            BootMode     = 0x42,
            StopPll      = 0x45,
            WritePll     = 0x50,
            ClearCal     = 0x60,
            SetCal       = 0x67,
            GetCal       = 0x68,
            StopSweep    = 0x85,
            StartSweep   = 0x89
        }
       
        // Enumeration of device specific report IDs.
        protected enum ReportId : byte {
            /// <summary>
            /// Byte 0 of every command packet the builders below produce.
            /// </summary>
            Command = 0x53
        }

        // Class that holds the read state.
        protected sealed class ReadState {
            /// <summary>
            /// Passed as the BeginRead state object, so each completion callback can find the
            /// stream and reissue the read into the same 64-byte buffer.
            /// </summary>
            private readonly FileStream _stream;
            private readonly byte[] _buffer;
            private int _bytesRead;

            public ReadState(FileStream stream, int bufferSize) {
                _stream = stream;
                _buffer = new byte[bufferSize];
                this.BytesRead = 0;
            }

            public FileStream Stream {
                get {
                    return _stream;
                }
            }

            public byte[] Buffer {
                get {
                    return _buffer;
                }
            }

            public int BytesRead {
                get {
                    return _bytesRead;
                }

                set {
                    _bytesRead = value;
                }
            }
        }

        /// <summary>
        /// Serves both as the data thread's WaitAny timeout, after which the configuration is
        /// resent, and as the Join limit in Close.
        /// </summary>
        protected const int WatchDogTimeout = 1000; // one second

        #region Fields
        
        protected static int _instanceNumber;
        protected Thread _dataThread;
        protected readonly ManualResetEvent _closeEvent;
        protected readonly ManualResetEvent _readEvent;
        protected readonly ManualResetEvent _readErrorEvent;
        protected readonly WaitHandle[] _events;
        protected SweepSettingsV3 _mySweepSettings;
        /// <summary>
        /// A two-bit counter, 0..3, shared by every command builder. It goes into bits 5-6 of the
        /// flags byte and advances on each packet built, whether or not the send succeeds.
        /// </summary>
        protected int _sequence;
        /// <summary>
        /// Filled by the I/O completion callback and drained by the data thread; both sides lock on
        /// the queue itself.
        /// </summary>
        private readonly Queue<byte[]> _dataReadQueue;
        /// <summary>
        /// Next write offset into _sweepBuffer; ProcessPackets also uses it to decide which packet
        /// index it accepts.
        /// </summary>
        protected int _packetPos;
        protected int _readingsPerSweep;
        protected byte[] _sweepBuffer;

        #endregion

        public WiSpyV3(string name) : base(name) {
            _closeEvent = new ManualResetEvent(false);
            _readErrorEvent = new ManualResetEvent(false);
            _readEvent = new ManualResetEvent(false);
            // The order fixes the indices WaitAny returns in ReadDataThreadFunc: 0 is close, 1 is
            // read error, 2 is data queued. When several events are set, WaitAny reports the
            // lowest index, so a close request wins over pending data.
            _events = new WaitHandle[] { _closeEvent, _readErrorEvent, _readEvent };
            _dataReadQueue = new Queue<byte[]>();
        }

        #region Properties

        public override ISweepSettings MySweepSettings {
            set {
                // The as cast turns both null and any other settings type into null, so either one
                // is rejected with ApplicationException.
                SweepSettingsV3 settings = value as SweepSettingsV3;

                if (settings == null) {
                    throw new ApplicationException("Invalid Sweep Setting Type");
                }

                _mySweepSettings = settings;
            }

            get {
                return _mySweepSettings;
            }
        }
        #endregion

        #region Public Methods

        #region Overriden public member functions
        public override void Open() {
            base.Open();

            // Configure the device library.
            int counter = 0;
            // This is the first attempt, followed by up to five retries 500 ms apart. counter++ <
            // 5 holds for counter 0 through 4, so SetConfiguration runs at most six times before
            // Open throws.
            bool rc = SetConfiguration(_mySweepSettings);
            while (counter++ < 5 && !rc) {
                Thread.Sleep(500);
                rc = SetConfiguration(_mySweepSettings);
            }

            if (!rc) {
                throw new ApplicationException("Failed to set device configuration.");
            }
            // A close event left set by an earlier Close would otherwise make the new thread exit
            // on its first wait.
            _closeEvent.Reset();

            // As a background thread, it does not keep the process alive if Close is never called.
            _dataThread = new Thread(ReadDataThreadFunc) { IsBackground = true, Priority = ThreadPriority.Highest };
            _dataThread.Start();

            Hid.HIDP_CAPS cap = GetDeviceCapabilities(Handle);
        }

        public override void Close() {
            // Signal the data thread to stop.
            _closeEvent.Set();

            // Waits one WatchDogTimeout for the thread to see the close event before aborting it.
            // Clearing the field lets a repeated Close skip this block.
            if (_dataThread != null) {
                // Wait for the thread to stop.
                if (! _dataThread.Join(WatchDogTimeout)) {
                    _dataThread.Abort();
                }
                _dataThread = null;
            }

            base.Close();
        }

        #endregion Overriden public member functions

        #endregion
        #region Protected Methods
        protected void ReadDataThreadFunc() {
            // Sizes are taken when the thread starts: the sweep buffer holds one byte per reading,
            // and assembly restarts at reading 0.
            _readingsPerSweep = (int)_mySweepSettings.MyReadingsPerSweep;
            _sweepBuffer = new byte[(int)MySweepSettings.MyReadingsPerSweep];
            _packetPos = 0;

            // Create the device specific HID read file stream. 
            FileStream stream = new FileStream(Handle, FileAccess.Read, 4096, true);

            ReadState readState = new ReadState(stream, 64);
            _readErrorEvent.Reset();
            // The stream was opened for asynchronous I/O (the last constructor argument), so this
            // call returns at once and ReadDataCallback runs on completion. The callback reissues
            // the read itself, keeping one read outstanding while this loop waits.
            stream.BeginRead(readState.Buffer, 0, readState.Buffer.Length, ReadDataCallback, readState);

            bool running = true;
            while (running) {
                int rc = WaitHandle.WaitAny(_events, WatchDogTimeout , false);
                
                switch (rc) {
                    case 0:
                        // Close event received.
                        running = false;
                        break;
                    case 1:
                        // Read error
                        try {
                            // After a failed read, the thread pauses 250 ms and clears the error
                            // event before restarting, so a later failure can signal again. If
                            // BeginRead itself throws, the loop ends.
                            Thread.Sleep(250);
                            _readErrorEvent.Reset();
                            stream.BeginRead(readState.Buffer, 0, readState.Buffer.Length, ReadDataCallback, readState);
                        } catch {
                            running = false;
                        }
                        break;
                    case 2:
                        // Read
                        ProcessPackets();
                        break;
                    case WaitHandle.WaitTimeout:
                        // No event arrived for a whole WatchDogTimeout, so the configuration is
                        // sent again. A failed send is simply repeated after the next quiet
                        // interval.
                        bool success = SetConfiguration(_mySweepSettings);
                        break;
                }
            }

            // Any read still outstanding is left to ReadDataCallback, which treats
            // ObjectDisposedException and OperationCanceledException as a close request rather
            // than a read error.
            stream.Dispose();
        }

        protected void ReadDataCallback(IAsyncResult state) {
            ReadState readState = (ReadState)state.AsyncState;

            try {
                // EndRead returns the byte count of the completed report. A zero count queues
                // nothing, but the read is still reissued.
                readState.BytesRead = readState.Stream.EndRead(state);
                if (readState.BytesRead > 0) {
                    QueueMessageRead(readState);
                }
                readState.Stream.BeginRead(readState.Buffer, 0, readState.Buffer.Length, ReadDataCallback, readState);
            } catch (OperationCanceledException) {
                // Cancellation or a disposed stream ends reading: no new read is issued, and the
                // close event stops the data thread.
                _closeEvent.Set();
            } catch (ObjectDisposedException) {
                _closeEvent.Set();
            } catch (Exception e) {
                Console.WriteLine("ReadDataCallback - Exception {0} {1}", e.Message, e.StackTrace);
                // Any other failure is printed and signalled as a read error; the data thread
                // restarts the read after 250 ms.
                _readErrorEvent.Set();
            }
        }

        protected void QueuePacket(byte[] packetBuffer, int bytesRead) {
            // The ReadState buffer is reused by the next BeginRead right after this returns, so
            // the bytesRead bytes are copied into a new array.
            byte[] buffer = new byte[bytesRead];
            Array.Copy(packetBuffer, buffer, bytesRead);

            lock (_dataReadQueue) {
                _dataReadQueue.Enqueue(buffer);
                // Setting the event inside the lock pairs with the reset inside the lock in
                // ProcessPackets. A packet enqueued just after a drain therefore leaves the event
                // set.
                _readEvent.Set();
            }
        }

        protected void QueueMessageRead(ReadState readState) {
            QueuePacket(readState.Buffer, readState.BytesRead);
        }

        protected void ProcessPackets() {
            List<byte[]> packetList = new List<byte[]>();

            // The queue is emptied under the lock and processed outside it, so sweep assembly
            // never holds up the read callback.
            lock (_dataReadQueue) {
                while (_dataReadQueue.Count > 0) {
                    packetList.Add(_dataReadQueue.Dequeue());
                }
                _readEvent.Reset();
            }

            foreach (byte[] buffer in packetList) {
                // Packets use little-endian representation. Least significant byte is sent first.
                int packet = GetPacketIndex(buffer);
                // Each report carries its reading offset in bytes 1-2 and readings from byte 3 on.
                // A report at or below _packetPos is written at its offset, so a repeated or
                // earlier offset rewinds and overwrites; a report that skips ahead resets
                // _packetPos to 0 and is dropped. Example with 64-byte reports (61 readings each)
                // and 128 readings per sweep: offsets 0, 61 and 122 copy 61, 61 and 6 bytes, which
                // reaches 128 and raises the sweep.
                if (packet <= _packetPos) {
                    _packetPos = packet;
                    int count = (int)MySweepSettings.MyReadingsPerSweep - _packetPos;
                    // Clamps the copy to the readings still missing and to the payload this report
                    // actually holds.
                    if (count > buffer.Length - 3) {
                        count = buffer.Length - 3;
                    }

                    Array.Copy(buffer, 3, _sweepBuffer, _packetPos, count);
                    _packetPos += count;

                    if (_packetPos >= (long)MySweepSettings.MyReadingsPerSweep) {
                        // A fresh array is allocated afterwards, so later packets do not write
                        // into the array just handed to SweepData.
                        InvokeSweepReadEvent(new SweepData(_sweepBuffer));
                        _packetPos = 0;
                        _sweepBuffer = new byte[(int)MySweepSettings.MyReadingsPerSweep];
                    }
                } else {
                    _packetPos = 0;
                }
            }
        }

        protected int GetPacketIndex(byte[] buffer) {
            // Bytes 1 and 2 form a little-endian 16-bit index; for example, 0x3D, 0x00 gives 61.
            return buffer[1] | (buffer[2] << 8);
        }

        protected byte[] SetConfigCommand(byte[] payload) {
            // Prepare message payload
            byte[] packetBuffer = new byte[32];
            // Bits 0-4 hold the payload length, so values above 31 wrap through the mask; bits 5-6
            // hold the sequence. For example, a 12-byte payload with sequence 2 gives 0x0C | 0x40
            // = 0x4C.
            byte flags = (byte)((payload.Length & 0x1F) | ((_sequence & 0x3) << 5));
            _sequence = (_sequence + 1) % 4;
            packetBuffer[0] = (byte)ReportId.Command;
            packetBuffer[1] = (byte)CommandId.SetConfig;
            packetBuffer[2] = flags;
            // The payload starts at offset 3 and may take at most 29 bytes; a longer one makes
            // Array.Copy throw ArgumentException.
            Array.Copy(payload, 0, packetBuffer, 3, payload.Length);

            return packetBuffer;
        }

        /// <summary>
        /// Set the device configuration
        /// </summary>
        /// <returns>
        /// True on success, false upon failure.
        /// </returns>
        protected bool SetConfiguration(SweepSettingsV3 sweepSettings) {
            // SetConfigCommand always returns a 32-byte array, so the result is whatever
            // SetFeature reports.
            bool rc = false;
            // Prepare message payload
            byte[] packetBuffer = SetConfigCommand( sweepSettings.ToBytes );

            // Send message
            if (packetBuffer != null && packetBuffer.Length==32)
                rc = SetFeature(ref packetBuffer);

            return rc;
        }

        /// <summary>
        /// Send a single byte command
        /// </summary>
        /// <returns>
        /// True on success, false upon failure.
        /// </returns>
        public bool SendSingleCommand(CommandId command) {
            // Prepare message payload
            byte[] packetBuffer = new byte[32];
            // The length bits are zero because the command carries no payload; bytes 3-31 stay
            // zero.
            byte flags = (byte)((_sequence & 0x3) << 5);
            _sequence = (_sequence + 1) % 4;
            packetBuffer[0] = (byte)ReportId.Command;
            packetBuffer[1] = (byte)command;
            packetBuffer[2] = flags;

            // Send message
            bool rc = SetFeature(ref packetBuffer);

            return rc;
        }

        /// <summary>
        /// Set the factory calibration
        /// </summary>
        /// <param name="calPoints">
        /// The calibration points (high level only) in the form [point, [0=lev,1=offset]]
        /// point is [0..maxSweepV2]
        /// lev is [0..255]
        /// offset is [0..2^24]
        /// </param>
        /// <returns>
        /// True on success, false upon failure.
        /// </returns>
        public bool SetCalibration(UInt32[,] calPoints) {
            // Prepare message payload
            byte[] packetBuffer = new byte[32];
            int index = 0;
            // calPoints.Length counts every element of the two-column array, so Length / 2 is the
            // number of points. The first four points send only their level byte, and each further
            // point sends its level plus a three-byte offset, giving length bits of 4 + (points -
            // 4) * 4. Example with 6 points: the length bits are 12, byte 3 holds 2, bytes 4-7
            // hold the first four levels, and bytes 8-15 hold the other two points.
            byte flags = (byte)((4 + (calPoints.Length / 2 - 4) * 4) & 0x1F | ((_sequence & 0x3) << 5));
            _sequence = (_sequence + 1) % 4;
            packetBuffer[index++] = (byte)ReportId.Command;
            packetBuffer[index++] = (byte)CommandId.SetCal;
            packetBuffer[index++] = flags;
            int calCount = calPoints.Length / 2;
            // At least four points are needed, or the level loop indexes past the array. Ten
            // points fill bytes 0 through 31 exactly; more make the writes throw
            // IndexOutOfRangeException.
            packetBuffer[index++] = (byte)(calCount - 4);
            for (int i = 0; i < 4; i++) {
                packetBuffer[index++] = (byte)calPoints[i, 0];
            }
            for (int i = 4; i < calCount; i++) {
                packetBuffer[index++] = (byte)calPoints[i, 0];
                // Only the low 24 bits of each offset are sent, least significant byte first.
                packetBuffer[index++] = (byte)((calPoints[i, 1] >> 0) & 0xFF);
                packetBuffer[index++] = (byte)((calPoints[i, 1] >> 8) & 0xFF);
                packetBuffer[index++] = (byte)((calPoints[i, 1] >> 16) & 0xFF);
            }

            // Send message
            bool rc = SetFeature(ref packetBuffer);

            return rc;
        }

        /// <summary>
        /// Set the transceiver frequency
        /// </summary>
        /// <param name="freq">
        /// The frequency for the transceiver in the form [freq] where freq is 0 .. 0x7FFFFFFF
        /// </param>
        /// <returns>
        /// True on success, false upon failure.
        /// </returns>
        public bool SetTransceiverFreq(UInt32 freq) {
            // Prepare message payload
            byte[] packetBuffer = new byte[32];
            int index = 0;
            // The length is 4 for the four frequency bytes, written least significant first at
            // offsets 3-6; for example, 0x12345678 is sent as 78 56 34 12.
            byte flags = (byte)(4 | ((_sequence & 0x3) << 5));
            _sequence = (_sequence + 1) % 4;
            packetBuffer[index++] = (byte)ReportId.Command;
            packetBuffer[index++] = (byte)CommandId.XcvrFreq;
            packetBuffer[index++] = flags;
            packetBuffer[index++] = (byte)((freq >> 0) & 0xFF);
            packetBuffer[index++] = (byte)((freq >> 8) & 0xFF);
            packetBuffer[index++] = (byte)((freq >> 16) & 0xFF);
            packetBuffer[index++] = (byte)((freq >> 24) & 0xFF);

            // Send message
            bool rc = SetFeature(ref packetBuffer);

            return rc;
        }
        #endregion Protected Methods
    }
}
