using System;
using System.Diagnostics;
using System.IO;

namespace PostitCommon
{
    /// <summary>
    /// A simple log file handler
    /// </summary>
    public class Log
    {

        /// <summary>
        /// Empty means unset, and Write and WriteShort throw until a path is assigned.
        /// </summary>
        public static string LogFile = "";  // the name of the log file to store the messages.
        public static bool DebugState = false;


        public static void Debug(string Message)
        {
            // Debug messages are dropped silently unless DebugState is true, so they cost nothing
            // in normal runs.
            if(DebugState)
            {
                Write("<Verbose> " + Message);
            }
        }
        /// <summary>
        /// Write a message out to the LogFile
        /// </summary>
        /// <param name="Message">The message to write out</param>
        public static void Write(string Message)
        {
            if (!string.IsNullOrEmpty(LogFile))
            {
                FileInfo fi = new FileInfo(LogFile);
                // StreamWriter cannot create missing folders, so the parent directory is made
                // first.
                if (!fi.Directory.Exists)
                {
                    fi.Directory.Create();  //create the folder too.
                }

                // Append mode, and opening per call means no handle stays open between messages.
                using (StreamWriter sw = new StreamWriter(LogFile, true))
                {
                    sw.WriteLine(DateTime.Now.ToShortDateString() + "\t" + DateTime.Now.ToShortTimeString() + "\t" + Environment.UserDomainName + "\\" + Environment.UserName + "\t" + Message);
                    sw.Flush();
                    sw.Close();
                }

            }
            else
            {
                throw new ArgumentNullException("Must define the log file name before using it!");
            }
        }

        /// <summary>
        /// Write a message out to the LogFile wihtout out the time of day and username
        /// </summary>
        /// <param name="Message">The message to write out</param>
        public static void WriteShort(string Message)
        {
            if (!string.IsNullOrEmpty(LogFile))
            {
                FileInfo fi = new FileInfo(LogFile);
                if (!fi.Directory.Exists)
                {
                    fi.Directory.Create();  //create the folder too.
                }

                using (StreamWriter sw = new StreamWriter(LogFile, true))
                {


                    sw.WriteLine(Message);
                    sw.Flush();
                    sw.Close();
                }

            }
            else
            {
                throw new ArgumentNullException("Must define the log file name before using it!");
            }
        }


        public static void Show()
        {
            Process Proc = new Process();
            Proc.StartInfo.FileName = "Notepad";
            Proc.StartInfo.Arguments = LogFile;
            Proc.StartInfo.ErrorDialog = false;
            // Returns without waiting for Notepad to close.
            Proc.Start();
        }

    }
}
