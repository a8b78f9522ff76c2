/*
 * Compacts every .mdb file under a fixed folder tree using the JET engine through late-bound COM
 * calls. Main reads a database password and an optional "on" flag, builds a connection-string
 * prefix and passes it to CompactDB. CompactDB compacts each file into a sibling temp file and
 * then swaps it in for the original. A failure on one file is traced and skipped, while errors
 * outside the loop set exit code 1.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Threading;



namespace MdbTest {
    class Program {
        /// <summary>
        /// Set by Main when the second argument is "on"; CompactDB then traces the source and temp
        /// paths.
        /// </summary>
        public static bool bLog = false;
        
        static void Main( string[] args )
        {
            try
            {
                if (args.Length > 0)
                {
                    string sPassword = args[0];

                    if (args.Length > 1)
                    {
                        if (args[1] == "on") bLog = true;
                    }

                    // The prefix ends with "data source=", so CompactDB appends each file path
                    // straight onto it for both source and destination.
                    string sConn = string.Format("Provider=Microsoft.JET.OLEDB.4.0;Jet OLEDB:Database Password={0};data source=", sPassword);
                    DateTime start = DateTime.Now;
                    Trace.WriteLine("MDB Compact Start");

                    CompactDB(sConn);

                    DateTime end = DateTime.Now;
                    Trace.WriteLine("MDB Compact End, Time:" + (end - start).ToString());

                }
                else
                {
                    Trace.WriteLine("MDB Compact : input password");
                }

                
            }
            catch (Exception e)
            {
                Trace.WriteLine("MDB Compact Error : " + e.Message);
                Environment.ExitCode = 1;
            }
        }


        public static void CompactDB( string sConn)
        {
            object oEngine = null;

            string folderpath = @"c:\RSData";
            const string searchPattern = @"*.mdb";
            const string sExt = @".mdb";

            // The EndsWith check drops files the pattern also matches with longer extensions, such
            // as "a.mdbx".
            var files = Directory.GetFiles(folderpath, searchPattern, SearchOption.AllDirectories)
                .Where(s => s.EndsWith(sExt, StringComparison.OrdinalIgnoreCase)).ToArray();

            foreach (var f in files)
            {
                try
                {
                    // For "c:\RSData\a.mdb" this gives "c:\RSData\a.mdbTemp", which does not end
                    // in ".mdb".
                    string sOutput = f + "Temp";
                    oEngine = Activator.CreateInstance(System.Type.GetType("JRO.JetEngine, JRO") ?? System.Type.GetTypeFromProgID("JRO.JetEngine"));
                    object[] args={ sConn + f,  sConn + sOutput } ;

                    if (bLog) { Trace.WriteLine(f);  Trace.WriteLine(sOutput); }

                    // Clears a temp file left from an earlier run; File.Delete does nothing if it
                    // is absent.
                    System.IO.File.Delete(sOutput);        // 기존 파일 지움
                    oEngine.GetType().InvokeMember("CompactDatabase",

                        System.Reflection.BindingFlags.InvokeMethod, null, oEngine,

                        args);

                    // The original is removed only after compacting succeeded, so a failure leaves
                    // it untouched.
                    System.IO.File.Delete(f);           // 압축 전 파일 지움
                    System.IO.File.Move(sOutput, f);    // 이름변경

                }
                catch (Exception e)
                {
                    Trace.WriteLine("MDB Compact Error : " + f + " : " + e.GetBaseException().Message);
                }
                finally
                {
                    // Releases the engine after each file, whether or not compacting succeeded.
                    if (oEngine != null && System.Runtime.InteropServices.Marshal.IsComObject(oEngine))
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(oEngine);
                    oEngine = null;
                    Thread.Sleep(1);
                }

            }

        }

    }
}
