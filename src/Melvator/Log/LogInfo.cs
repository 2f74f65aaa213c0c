/*
 * Plain holder pairing a log channel name with a message string.
 */
namespace Melvator.Log {
    public class LogInfo {
        public LogInfo() {
        }

        public string Channel {
            get;
            set;
        }

        public string Message {
            get;
            set;
        }
    }
}
