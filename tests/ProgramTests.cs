/*
 * Tests MdbTest.Program by calling its Main through reflection and capturing what it writes to
 * Trace. One test builds a folder tree of Jet and non-Jet files with an old write time and runs
 * Main inside it. It then checks the trace messages, which files were rewritten, and that no *Temp
 * files remain.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using Xunit;

namespace MdbTest.Tests
{
    // Every test of Program stays in this class: they change Trace listeners and the current directory.
    public class ProgramTests
    {
        static string RunMain( params string[] args )
        {
            var writer = new StringWriter();
            var listener = new TextWriterTraceListener(writer);
            Trace.Listeners.Add(listener);
            try
            {
                // Main is private and static, so BindingFlags.NonPublic is needed; args is wrapped
                // in an object array so it becomes Main's single string[] parameter.
                Assembly.Load("MdbTest").GetType("MdbTest.Program")
                    .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { args });
                // The listener is flushed before the writer is read, so that buffered output is
                // not lost.
                listener.Flush();
            }
            finally
            {
                // Trace.Listeners is shared by the whole process; removing the listener keeps
                // later runs from writing into this writer.
                Trace.Listeners.Remove(listener);
            }
            return writer.ToString();
        }

        [Fact]
        public void WithoutPasswordAsksForOne()
        {
            Assert.Contains("MDB Compact : input password", RunMain());
        }

        [Fact]
        public void CompactsEveryJetFileInPlace()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Path.Combine returns a rooted second argument alone, as on Windows; where backslash
            // is not a separator, c:\RSData is one folder name under dir.
            string data = Path.Combine(dir, @"c:\RSData");
            Directory.CreateDirectory(Path.Combine(data, "sub"));
            // Bytes 4 to 18 spell "Standard Jet DB", the header that JetEngine.CompactDatabase
            // checks; the 40 zero bytes of bad.mdb fail that check.
            byte[] jet = Encoding.ASCII.GetBytes("\0\u0001\0\0Standard Jet DB\0tables");
            var old = new DateTime(2001, 1, 1);
            Action<string, byte[]> put = (name, bytes) =>
            {
                File.WriteAllBytes(Path.Combine(data, name), bytes);
                File.SetLastWriteTime(Path.Combine(data, name), old);
            };
            put("a.mdb", jet);
            put("sub/b.mdb", jet);
            put("a.mdbTemp", jet);
            put("bad.mdb", new byte[40]);
            string previous = Environment.CurrentDirectory;
            Environment.CurrentDirectory = dir;
            try
            {
                string trace = RunMain("secret", "on");
                Assert.Contains("a.mdbTemp", trace);
                Assert.Matches(@"MDB Compact Error : \S*bad\.mdb : ", trace);
                Assert.Contains("MDB Compact End", trace);
            }
            finally
            {
                Environment.CurrentDirectory = previous;
            }
            foreach (var name in new[] { "a.mdb", "sub/b.mdb" })
            {
                // A later write time shows that the file was replaced; equal bytes show that the
                // copy kept its content.
                Assert.True(File.GetLastWriteTime(Path.Combine(data, name)) > old, name);
                Assert.Equal(jet, File.ReadAllBytes(Path.Combine(data, name)));
            }
            Assert.Equal(old, File.GetLastWriteTime(Path.Combine(data, "bad.mdb")));
            Assert.Empty(Directory.GetFiles(data, "*Temp", SearchOption.AllDirectories));
            Directory.Delete(dir, true);
        }
    }
}
