/*
 * Wraps a thread-pool timer that calls the given VObject delegate with a null state after Due
 * milliseconds and then every Period milliseconds.
 */
using System;

namespace ZalneMex {
    public class SafeTimer : IDisposable
    {
        private System.Threading.Timer MyTimer;
	
        public SafeTimer(VObject Del, int Due, int Period) {
            MyTimer = new System.Threading.Timer(Del.Invoke, null, Due, Period);
        }
	
        public void Change(int Due, int Period) {
            if (MyTimer != null) {
                // Any failure here, such as a disposed timer, drops the timer, so later Change
                // calls do nothing.
                try {
                    MyTimer.Change(Due, Period);
                } catch {
                    MyTimer = null;
                }
            }
        }
		
        public void Dispose() {
            if (MyTimer != null) {
                MyTimer.Dispose();
                MyTimer = null;
            }
        }
    }
}
