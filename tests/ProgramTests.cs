using System.Diagnostics;
using System.IO;
using System.Reflection;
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
                Assembly.Load("MdbTest").GetType("MdbTest.Program")
                    .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { args });
                listener.Flush();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            return writer.ToString();
        }

        [Fact]
        public void WithoutPasswordAsksForOne()
        {
            Assert.Contains("MDB Compact : input password", RunMain());
        }
    }
}
