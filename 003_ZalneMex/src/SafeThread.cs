using System.Threading;

namespace ZalneMex
{
    /// <summary>Threading helper</summary>
    public class SafeThread
    {
        /// <summary>Start a new thread</summary>
        /// <param name="Del">Lambda function to call</param>
        /// <returns>Thread</returns>
        public static Thread Start(VEmpty Del)
        {
            //Start the thread
            ThreadStart ThrStart = new ThreadStart(Del);
            // The thread is left as a foreground thread, so a long-running delegate keeps the
            // process alive until it returns.
            Thread ThrThread = new Thread(ThrStart);
            ThrThread.Start();
            return ThrThread;
        }

        /// <summary>Start a new thread</summary>
        /// <param name="Del">Lambda function to call</param>
        /// <param name="Value">Value to pass</param>
        /// <returns>Thread</returns>
        public static Thread Start(VObject Del, object Value)
        {
            //Start the thread
            ParameterizedThreadStart ThrStart = new ParameterizedThreadStart(Del);
            Thread ThrThread = new Thread(ThrStart);
            // The value is handed to the delegate as its only argument on the new thread.
            ThrThread.Start(Value);
            return ThrThread;
        }

        /// <summary>Start a new thread</summary>
        /// <param name="Del">Lambda function to call</param>
        /// <param name="Value">Value to pass</param>
        /// <returns>Thread</returns>
        public static Thread StartSTA(VObject Del, object Value)
        {
            //Start the thread
            ParameterizedThreadStart ThrStart = new ParameterizedThreadStart(Del);
            Thread ThrThread = new Thread(ThrStart);
            // The apartment must be set before Start; the result of the attempt is ignored, so the
            // thread starts even if STA could not be set.
            ThrThread.TrySetApartmentState(ApartmentState.STA);
            ThrThread.Start(Value);
            return ThrThread;
        }

        /// <summary>Pause for milliseconds</summary>
        /// <param name="Milliseconds">Milliseconds</param>
        public static void Sleep(int Milliseconds)
        {
            // Blocks the calling thread; calling this on the UI thread freezes drawing for the
            // whole wait.
            Thread.Sleep(Milliseconds);
        }
    }
}
