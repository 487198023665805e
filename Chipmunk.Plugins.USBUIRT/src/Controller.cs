/*
 * Wraps one USB-UIRT device. The constructor opens it and routes received codes to Received, and
 * Transmit hands codes straight to the driver. LearnAsync runs one blocking LearnIR call on a
 * background thread, reporting progress through Learning and the end through LearnCompleted, which
 * is raised on that worker thread rather than the caller's. Cancel and accept-burst reach a
 * running learn only through its abort slot. Dispose cancels any learn before closing the device.
 */
namespace Chipmunk.Plugins.USBUIRT {
    using System;
    using System.Threading;
    using UUIRTDrv;

    /// <summary>
    /// Drives the USB-UIRT through its driver: transmits codes, raises the codes it receives and
    /// learns codes on a worker thread.
    /// </summary>
    public class Controller : IDisposable {
        public delegate void ReceivedEventHandler(object sender, ReceivedEventArgs e);
        public delegate void LearningEventHandler(object sender, LearningEventArgs e);
        public delegate void LearnCompletedEventHandler(object sender, LearnCompletedEventArgs e);

        public event ReceivedEventHandler Received;
        public event LearningEventHandler Learning;
        public event LearnCompletedEventHandler LearnCompleted;

        /// <summary>
        /// Dispose sets this to null, and the other members read it without a check, so they must
        /// not be called after disposing.
        /// </summary>
        private UUIRTDevice device;
        /// <summary>
        /// The abort flag of the learn in progress; each learn has its own.
        /// </summary>
        private int[] learnAbort;

        public Controller()
        {
            device = UUIRTDevice.Open();
            device.SetReceiveCallback(new ReceiveCallback(OnReceive));
        }

        public static Int32 DriverVersion
        {
            get { return UUIRTDevice.DriverVersion; }
        }

        public Int32 ProtocolVersion
        {
            get { return device.ProtocolVersion; }
        }

        public Int32 FirmwareVersion
        {
            get { return device.FirmwareVersion; }
        }

        public DateTime FirmwareDate
        {
            get { return device.FirmwareDate; }
        }

        public Boolean BlinkOnReceive
        {
            get { return (device.Config & UUIRTDevice.ConfigLedRx) != 0; }
            // Read-modify-write of the whole config word, so only the receive-LED bit changes and
            // every other bit is kept.
            set { device.Config = value ? device.Config | UUIRTDevice.ConfigLedRx : device.Config & ~UUIRTDevice.ConfigLedRx; }
        }

        public Boolean BlinkOnTransmit
        {
            get { return (device.Config & UUIRTDevice.ConfigLedTx) != 0; }
            set { device.Config = value ? device.Config | UUIRTDevice.ConfigLedTx : device.Config & ~UUIRTDevice.ConfigLedTx; }
        }

        public void Transmit(String code, CodeFormat format, Int32 repeatCount, TimeSpan inactivityWaitTime)
        {
            // The cast truncates, so a wait of 1.7 ms reaches the driver as 1.
            device.TransmitIR(code, (Int32)format, repeatCount, (Int32)inactivityWaitTime.TotalMilliseconds);
        }

        public void LearnAsync(CodeFormat format, LearnCodeModifier modifier, Object userState)
        {
            // A fresh slot for each learn, captured by its thread, so a later LearnAsync redirects
            // cancel and accept to the new learn and leaves the older one's slot untouched.
            Int32[] abort = new Int32[1];
            learnAbort = abort;
            // Format and modifier are OR-ed into the single flags value the driver takes.
            Thread thread = new Thread(delegate() { Learn((Int32)format | (Int32)modifier, abort, userState); });
            thread.IsBackground = true;
            thread.Start();
        }

        public void LearnAsyncCancel()
        {
            Int32[] abort = learnAbort;
            // Exchange overwrites whatever is there, including a pending accept-burst, so cancel
            // always wins.
            if (abort != null) Interlocked.Exchange(ref abort[0], UUIRTDevice.LearnAbort);
        }

        public void LearnAsyncAcceptBurst()
        {
            Int32[] abort = learnAbort;
            // Stores accept-burst only while the slot is still 0, so it never undoes an earlier
            // cancel.
            if (abort != null) Interlocked.CompareExchange(ref abort[0], UUIRTDevice.LearnAcceptBurst, 0);
        }

        public void Dispose()
        {
            LearnAsyncCancel();
            if (device != null)
            {
                device.Close();
                device = null;
            }
        }

        private void Learn(Int32 format, Int32[] abort, Object userState)
        {
            String code = null;
            Exception error = null;
            try
            {
                // Passing ref abort[0] gives the driver the array slot itself, the one
                // LearnAsyncCancel and LearnAsyncAcceptBurst write to.
                code = device.LearnIR(format, delegate(int progress, int quality, int frequency)
                {
                    // The handler is copied first, so an unsubscribe between the null check and
                    // the call cannot null it.
                    LearningEventHandler handler = Learning;
                    if (handler != null) handler(this, new LearningEventArgs(progress, quality, frequency, userState));
                }, ref abort[0]);
            }
            catch (Exception ex)
            {
                error = ex;
            }
            LearnCompletedEventHandler completed = LearnCompleted;
            // The second argument is true only when LearnIR returned null without throwing. A
            // thrown exception is passed as the error instead, with that flag false.
            if (completed != null) completed(this, new LearnCompletedEventArgs(error, error == null && code == null, code, userState));
        }

        private void OnReceive(String code)
        {
            ReceivedEventHandler handler = Received;
            if (handler != null) handler(this, new ReceivedEventArgs(code));
        }
    }
}
