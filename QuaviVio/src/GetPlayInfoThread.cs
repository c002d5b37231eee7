/*
 * Polls a Radio for its current program every two seconds on whichever thread runs getPlayInfo,
 * until Canecel sets the shared cancel flag; both sides touch that flag only under a lock on this
 * instance.
 */
using System;
using System.Windows.Controls;
using System.Threading;
using Newtonsoft.Json;

namespace QuaviVio {
    class GetPlayInfoThread {
        private bool cancel = false;
        private Object radio;

        public GetPlayInfoThread(Object o) {
            radio = o;
        }

        public void Canecel() {
            lock (this) {
                cancel = true;
            }
        }

        public void getPlayInfo() {
            while (true) {
                lock (this) {
                    if (cancel) {
                        break;
                    }
                }
                (radio as Radio).getCurrentProgram();
                // The flag is checked only at the top of each pass, so a cancel takes effect after
                // the current call and its sleep.
                Thread.Sleep(2000);
            }
        }

    }
}
