/*
 * Writes text content to files on disk. File saves content under a given folder and name.
 * FileForOpenLater saves to numbered demo files in a fixed temp folder and remembers each path it
 * wrote, and OpenFiles launches a fixed editor executable with all remembered paths. Missing
 * folders are created, and write failures are silently ignored.
 */
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

namespace PostitCore
{
    public class Dump
    {
        /// <summary>
        /// Shared counter that advances on every FileForOpenLater call, even when the write fails:
        /// the first call uses demo0.json, the next demo1.json.
        /// </summary>
        public static int nextFile = 0;

        public static string File(string content, string name, string folder)
        {
            string path = Path.Combine(folder, name);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            try
            {
                using (StreamWriter sw = new StreamWriter(path))
                {
                    sw.Write(content);
                    sw.Flush();
                    sw.Close();
                }
            }
            catch { }
            // The path is returned even if the write failed, so the file may not exist.
            return path;
        }

        /// <summary>
        /// Holds only paths whose write succeeded; nothing clears it.
        /// </summary>
        static List<string> Files = new List<string>();
        public static string FileForOpenLater(string content)
        {
            string name = string.Format("demo{0}.json", nextFile++);
            string folder = @"c:\temp";
            string path = Path.Combine(folder, name);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            try
            {
                using (StreamWriter sw = new StreamWriter(path))
                {
                    sw.Write(content);
                    sw.Flush();
                    sw.Close();
                }
                Files.Add(path);
            }
            catch { }
            return path;
        }
        public static void OpenFiles()
        {
            Process Proc = new Process();
            Proc.StartInfo.FileName = @"C:\Program Files (x86)\Microsoft Visual Studio\2019\Enterprise\Common7\IDE\devenv.exe";

            string args = "";
            // Each path is quoted and the paths are joined by commas, so two files give
            // "c:\temp\demo0.json","c:\temp\demo1.json".
            foreach(var f in Files)
            {
                if(args != "")
                {
                    args += ",";
                }
                args += "\"" + f + "\"";
            }
            Proc.StartInfo.Arguments = args;
            Proc.Start();
        }
    }
}
